/// <summary>
/// One message of the player's inbox.
/// </summary>
public class Inbox
{
    public string ID;
    public string Title;
    public string Content;
    public string Time;
    public bool IsRead;
}
