/// <summary>
/// One message of the player's inbox.
/// </summary>
public class Inbox
{
}
