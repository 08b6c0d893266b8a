/*
 * Keeps on/off settings in PlayerPrefs as 1 or 0, each under its own key. Sound is public as
 * SOUND, and Invited is reached through the INVITED property of the single instance.
 */
using UnityEngine;

/// <summary>
/// The player's saved settings: sound and accepting invitations.
/// </summary>
public class SettingHelper
{
    public class Setting
    {
        private string key;
        private bool enable;

        public Setting(string _key)
        {
            key = _key;
            Load();
        }

        public bool ENABLE
        {
            get { return enable; }
            set
            {
                enable = value;
                // Each assignment writes straight through to PlayerPrefs.
                PlayerPrefs.SetInt(key, value ? 1 : 0);
            }
        }

        public void Load()
        {
            // A key that was never saved reads as 1, so both settings start on.
            enable = PlayerPrefs.GetInt(key, 1) == 1;
        }
    }

    public static Setting SOUND = new Setting("Sound");
    private static Setting invited = new Setting("Invited");
    private static SettingHelper instance = new SettingHelper();

    public static SettingHelper Instance
    {
        get { return instance; }
    }

    public bool INVITED
    {
        get { return invited.ENABLE; }
        set { invited.ENABLE = value; }
    }

    /// <summary>
    /// Reads the saved values again.
    /// </summary>
    public void Init()
    {
        SOUND.Load();
        invited.Load();
    }
}
