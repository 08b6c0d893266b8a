/*
 * Turns its own GameObject off when Hide is invoked by name.
 */
using UnityEngine;

public class ItemChipResultAnimation : MonoBehaviour
{
    void Hide()
    {
        gameObject.SetActive(false);
    }
}
