using UnityEngine;

/// <summary>
/// Tints laid over a Phỏm card (its child 7): discarded, eaten, or none.
/// </summary>
public class PhomColor
{
    public static readonly Color DiscardedCardColor = new Color(0, 0, 0, 0.3f);
    public static readonly Color EatenCardColor = new Color(1, 0.92f, 0.016f, 0.4f);
    public static readonly Color TransparentColor = new Color(0, 0, 0, 0);
}
