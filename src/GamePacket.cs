/*
 * Wraps a command name and its SmartFox SFSObject parameters. The typed Put and Get calls map
 * directly to the matching SFSObject methods, and ToString gives the command followed by the
 * parameters as JSON.
 */
using Sfs2X.Entities.Data;

/// <summary>
/// A SmartFox extension packet: the command and its typed parameters.
/// </summary>
public class GamePacket
{
    public string cmd;
    public SFSObject param;

    /// <summary>
    /// The packet starts with an empty parameter object, so Put can be called right away.
    /// </summary>
    public GamePacket(string _cmd)
    {
        cmd = _cmd;
        param = new SFSObject();
    }

    /// <summary>
    /// The given object itself is kept, so later Put calls also change the caller's object.
    /// </summary>
    public GamePacket(string _cmd, SFSObject _param)
    {
        cmd = _cmd;
        param = _param;
    }

    public void Put(string _key, int _value)
    {
        param.PutInt(_key, _value);
    }

    public void Put(string _key, long _value)
    {
        param.PutLong(_key, _value);
    }

    public void Put(string _key, string _value)
    {
        // Strings are stored as UTF strings, and GetString reads them back the same way.
        param.PutUtfString(_key, _value);
    }

    public void Put(string _key, int[] _value)
    {
        param.PutIntArray(_key, _value);
    }

    public int GetInt(string _key)
    {
        return param.GetInt(_key);
    }

    public long GetLong(string _key)
    {
        return param.GetLong(_key);
    }

    public string GetString(string _key)
    {
        return param.GetUtfString(_key);
    }

    public bool GetBool(string _key)
    {
        return param.GetBool(_key);
    }

    public int[] GetIntArray(string _key)
    {
        return param.GetIntArray(_key);
    }

    public bool ContainKey(string _key)
    {
        return param.ContainsKey(_key);
    }

    public override string ToString()
    {
        // For example, a packet with cmd "join" prints as "join", a space, and then the parameters
        // as JSON.
        return cmd + " " + param.ToJson();
    }
}
