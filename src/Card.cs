using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Control card
/// </summary>
public class Card : MonoBehaviour
{
    /// <summary>
    /// Value of Card
    /// </summary>
    public Image ValueImage;
    /// <summary>
    /// Small Type of Card
    /// </summary>
    public Image UpperTypeImage;
    /// <summary>
    /// Main Type of Card
    /// </summary>
    public Image MainTypeImage;
    /// <summary>
    /// Background of Card
    /// </summary>
    public Image BackgroundImage;

    public int Id { get; set; }

    public int Value { get; set; }
    public CardType Type { get; set; }

    #region Methods

    /// <summary>
    /// Routes a tap on this card to the active table game; in any scene other than TLMN or Phom the
    /// tap does nothing.
    /// </summary>
    public void OnSelect()
    {
        string scene = SceneManager.GetActiveScene().name;

        if (scene.Equals(GameScene.TLMNScene.ToString()))
        {
            TLMNRoomController.Instance.player.PickCard(this);
        }
        if (scene.Equals(GameScene.PhomScene.ToString()))
        {
            // SendMessage with DontRequireReceiver means a player slot without a PickCard method
            // ignores the tap instead of logging an error.
            PhomRoomController.Instance.PlayerSlot.gameObject.SendMessage("PickCard", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    #endregion
}
