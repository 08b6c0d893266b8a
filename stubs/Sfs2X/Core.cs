// Stands in for the SmartFox 2X client's events (Sfs2X.Core): BaseEvent, the SFSEvent names, the listener delegate.
using System.Collections;

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        public BaseEvent(string type, Hashtable args)
        {
            Type = type;
            Params = args ?? new Hashtable();
        }

        public string Type { get; private set; }

        public IDictionary Params { get; private set; }
    }

    public static class SFSEvent
    {
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string LOGIN = "login";
        public const string LOGIN_ERROR = "loginError";
        public const string LOGOUT = "logout";
        public const string EXTENSION_RESPONSE = "extensionResponse";
        public const string PUBLIC_MESSAGE = "publicMessage";
        public const string ADMIN_MESSAGE = "adminMessage";
        public const string PING_PONG = "pingPong";
    }
}
