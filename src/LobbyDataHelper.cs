using UnityEngine;

/// <summary>
/// The lobby's art per game: the game-name title, one sprite per GAMEID in id order.
/// </summary>
public class LobbyDataHelper : MonoBehaviour
{
    [SerializeField]
    private Sprite[] sprNameGames;

    public Sprite GetSpriteNameGame(GAMEID _id)
    {
        return sprNameGames[(int)_id - 1];
    }
}
