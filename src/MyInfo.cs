/*
 * Process-wide static record of the logged-in player. SFS fills SFS_ID after login and sends ID
 * and TOKEN in the login request. The lobby reads name, money, record, avatar and VIP points for
 * display, and overwrites CHIP, GOLD and VIPPOINT from server replies. There is no instance state,
 * so every scene sees the same values.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyInfo
{
    public static string ID = string.Empty;
    public static int SFS_ID = 0;
    public static string NAME = string.Empty;
    public static long CHIP = 0;
    public static long GOLD = 0;
    public static int VIPPOINT = 0;

    public static Sprite sprAvatar = null;
    public static string AvatarName = "https://avatars.example/default-avatar.jpg";

    public static string TOKEN = string.Empty;
    public static string EXPIRED = string.Empty;
    public static string FULLNAME = string.Empty;
    public static string PHONE = string.Empty;
    public static string EMAIL = string.Empty;
    public static string CMND = string.Empty;
    public static int WIN = 0;
    public static int LOSE = 0;
    public static int DRAW = 0;
    /// <summary>
    /// Starts at -1, outside the values set elsewhere, until a gender is assigned.
    /// </summary>
    public static int GENDER = -1;
    public static List<Inbox> INBOXES = new List<Inbox>();
    public static int UNREAD_INBOX = 0;
}
