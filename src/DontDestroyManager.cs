/*
 * Keeps the most recently awoken instance in a static field and keeps its object across scene
 * loads.
 */
using UnityEngine;

public class DontDestroyManager : MonoBehaviour
{
    public static DontDestroyManager instance;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }
}
