using UnityEngine;

/// <summary>
/// The Phỏm table: receives the server's packets and drives the seats.
/// </summary>
public class PhomRoomController : MonoBehaviour
{
    /// <summary>
    /// World units per canvas unit.
    /// </summary>
    public static float CanvasScale = 1f;

    public static PhomRoomController Instance;

    public GameObject SingleCardBack;
    public PhomDeck Deck;
    public PhomPlayerSlot PlayerSlot;

    /// <summary>
    /// Seconds of a turn, in milliseconds.
    /// </summary>
    public int TurnTime;

    public bool IsAutoPickingCard { get; set; }

    public void AllowPickCard()
    {
        IsAutoPickingCard = false;
    }
}
