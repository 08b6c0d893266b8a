using UnityEngine;

/// <summary>
/// The result badges of a Phỏm game, indexed as PhomSlot shows them.
/// </summary>
public class EndGameSprites : MonoBehaviour
{
    public Sprite[] Sprites;

    public Sprite Get(int _index)
    {
        return Sprites[_index];
    }
}
