// Stands in for the SmartFox 2X client's requests (Sfs2X.Requests); each writes its line of the stand-in wire protocol.
using System.Text.Json;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public abstract class BaseRequest
    {
        internal abstract void Write(Utf8JsonWriter w);

        internal static void WriteRoomAndParams(Utf8JsonWriter w, Room room, ISFSObject parameters)
        {
            if (room != null)
                w.WriteNumber("room", room.Id);
            w.WritePropertyName("p");
            ((SFSObject)(parameters ?? new SFSObject())).Write(w);
        }
    }

    public class LoginRequest : BaseRequest
    {
        private readonly string userName, password, zoneName;

        public LoginRequest(string userName, string password, string zoneName)
        {
            this.userName = userName;
            this.password = password;
            this.zoneName = zoneName;
        }

        internal override void Write(Utf8JsonWriter w)
        {
            w.WriteString("t", "login");
            w.WriteString("user", userName);
            // The password goes out exactly as given. The SmartFox 2X client instead sends an MD5
            // hash of its session token joined with a non-empty password.
            w.WriteString("pass", password);
            w.WriteString("zone", zoneName);
        }
    }

    public class LogoutRequest : BaseRequest
    {
        internal override void Write(Utf8JsonWriter w)
        {
            w.WriteString("t", "logout");
        }
    }

    public class PingPongRequest : BaseRequest
    {
        internal override void Write(Utf8JsonWriter w)
        {
            w.WriteString("t", "ping");
        }
    }

    public class ExtensionRequest : BaseRequest
    {
        private readonly string extCmd;
        private readonly ISFSObject parameters;
        private readonly Room room;

        public ExtensionRequest(string extCmd, ISFSObject parameters) : this(extCmd, parameters, null)
        {
        }

        public ExtensionRequest(string extCmd, ISFSObject parameters, Room room)
        {
            this.extCmd = extCmd;
            this.parameters = parameters;
            this.room = room;
        }

        internal override void Write(Utf8JsonWriter w)
        {
            w.WriteString("t", "ext");
            w.WriteString("cmd", extCmd);
            WriteRoomAndParams(w, room, parameters);
        }
    }

    public class PublicMessageRequest : BaseRequest
    {
        private readonly string message;
        private readonly ISFSObject parameters;
        private readonly Room targetRoom;

        public PublicMessageRequest(string message, ISFSObject parameters, Room targetRoom)
        {
            this.message = message;
            this.parameters = parameters;
            this.targetRoom = targetRoom;
        }

        internal override void Write(Utf8JsonWriter w)
        {
            w.WriteString("t", "pub");
            w.WriteString("msg", message);
            WriteRoomAndParams(w, targetRoom, parameters);
        }
    }
}
