// Stands in for the game's REST API (/api/v1/...) and its image files (/files/...).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    public partial class Server
    {
        private class Account
        {
            public int Id;
            public string Password;
            public JsonObject Data;

            public string Token
            {
                get { return (string)Data["token"]["key"]; }
            }
        }

        private static readonly byte[] BlankPng = MakeBlankPng();

        private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        private readonly HashSet<int> arenaRegistered = new HashSet<int>();
        private HttpListener http;

        private void StartRest(int port)
        {
            for (int attempt = 0; ; attempt++)
            {
                int p = port != 0 ? port : FreePort();
                HttpListener listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try
                {
                    listener.Start();
                }
                catch (HttpListenerException) when (port == 0 && attempt < 5)
                {
                    continue;
                }
                http = listener;
                RestPort = p;
                break;
            }
            HttpListener current = http;
            Thread thread = new Thread(() =>
            {
                while (current.IsListening)
                {
                    HttpListenerContext ctx;
                    try
                    {
                        ctx = current.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    Task.Run(() => Serve(ctx));
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private void StopRest()
        {
            if (http != null)
                http.Close();
            http = null;
        }

        private void Serve(HttpListenerContext ctx)
        {
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                string body;
                using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                Dictionary<string, string> form = ParseForm(ctx.Request.Url.Query.TrimStart('?'));
                foreach (KeyValuePair<string, string> kv in ParseForm(body))
                    form[kv.Key] = kv.Value;
                byte[] bytes;
                string summary;
                if (path.StartsWith("/files/"))
                {
                    ctx.Response.ContentType = "image/png";
                    bytes = BlankPng;
                    summary = "png " + bytes.Length + " bytes";
                }
                else
                {
                    string json = ToJson(Answer(NormalizePath(path), form, ctx.Request.Headers["token"]));
                    ctx.Response.ContentType = "application/json; charset=utf-8";
                    bytes = Encoding.UTF8.GetBytes(json);
                    summary = json.Length > 200 ? json.Substring(0, 200) + "..." : json;
                }
                string line = "REST " + ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + " " + body.Replace("\n", " ") + " -> " + summary;
                lock (gate)
                    restLog.Add(line);
                Console.WriteLine(line);
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine("REST error " + e.Message);
                ctx.Response.Abort();
            }
        }

        private static Dictionary<string, string> ParseForm(string text)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                if (key.Length > 0)
                    form[key] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }

        private JsonNode Answer(string path, Dictionary<string, string> form, string token)
        {
            lock (gate)
            {
                switch (path)
                {
                    case "/api/v1/users/create":
                        return CreateAccount(Field(form, "username"), Field(form, "pwd"));
                    case "/api/v1/users/login":
                        return rest.TryGetValue(path, out JsonNode signIn) ? signIn.DeepClone() : SignIn(Field(form, "username"), Field(form, "pwd"));
                    case "/api/v1/users/update":
                        return UpdateAccount(token, form);
                    case "/api/v1/payment/cardcharging":
                        return new JsonObject { ["status"] = 0, ["msg"] = "Nạp thẻ không thành công. Thẻ không hợp lệ hoặc đã được sử dụng." };
                    case "/api/v1/payment/inapp":
                        return new JsonObject { ["status"] = 0, ["msg"] = "Giao dịch không thành công. Vui lòng thử lại sau." };
                    case "/api/v1/game/init":
                        JsonObject init = rest.TryGetValue(path, out JsonNode initNode) ? initNode.DeepClone().AsObject() : new JsonObject();
                        init["sfs"] = new JsonObject { ["ip"] = "127.0.0.1", ["port"] = SfsPort };
                        return init;
                    case "/api/v1/arena/data":
                        JsonNode arena = rest.TryGetValue(path, out JsonNode arenaNode) ? arenaNode.DeepClone() : new JsonObject();
                        Account player = ByToken(token);
                        if (player != null && arenaRegistered.Contains(player.Id))
                            arena["is_regis"] = 1;
                        return arena;
                    case "/api/v1/arena/regis":
                        return ArenaRegister(ByToken(token));
                    case "/api/v1/event/exchangecard":
                    case "/api/v1/event/exchangechip":
                        return Exchange(ByToken(token), path.EndsWith("card"), form);
                    case "/api/v1/users/removeinbox":
                        JsonArray inbox = rest.TryGetValue("/api/v1/users/inbox", out JsonNode inboxNode) ? inboxNode["data"] as JsonArray : null;
                        JsonNode message = inbox == null ? null : inbox.FirstOrDefault(m => m["id"] != null && m["id"].ToString() == Field(form, "remove_id"));
                        if (message == null)
                            return Error(404, "Thư không tồn tại");
                        inbox.Remove(message);
                        return new JsonObject { ["code"] = 200, ["message"] = "Đã xóa thư." };
                }
                if (rest.TryGetValue(path, out JsonNode node))
                    return node == null ? null : node.DeepClone();
                return Error(404, "Không tìm thấy " + path);
            }
        }

        private static string Field(Dictionary<string, string> form, string key)
        {
            return form.TryGetValue(key, out string value) ? value : string.Empty;
        }

        private static JsonObject Error(int code, string message)
        {
            return new JsonObject { ["code"] = code, ["message"] = message };
        }

        private JsonNode CreateAccount(string name, string password)
        {
            if (name.Length == 0 || password.Length == 0)
                return Error(400, "Chưa nhập tài khoản hoặc mật khẩu");
            if (accounts.ContainsKey(name))
                return Error(601, "Tên đăng nhập đã đăng ký");
            return NewAccount(name, password, null).Data.DeepClone();
        }

        private JsonNode SignIn(string name, string password)
        {
            if (!accounts.TryGetValue(name, out Account account) || account.Password != password)
                return Error(401, "Tên đăng nhập hoặc mật khẩu không đúng");
            SetNewToken(account);
            return account.Data.DeepClone();
        }

        private Account ByToken(string token)
        {
            return accounts.Values.FirstOrDefault(a => token != null && a.Token == token);
        }

        // The fee is the "chip_regis" of the scenario's arena data; it is taken from the account's chips.
        private JsonNode ArenaRegister(Account account)
        {
            if (account == null)
                return Error(401, "Phiên đăng nhập đã hết hạn, vui lòng đăng nhập lại");
            long fee = rest.TryGetValue("/api/v1/arena/data", out JsonNode arena) ? long.Parse(arena["chip_regis"].ToString()) : 0;
            JsonObject items = account.Data["items"].AsObject();
            long chip = long.Parse(items["chip"].ToString());
            if (chip < fee)
                return Error(403, "Không đủ CHIP đăng ký đấu trường.");
            items["chip"] = chip - fee;
            arenaRegistered.Add(account.Id);
            return new JsonObject { ["items"] = items.DeepClone() };
        }

        // Gold for a phone card (form provider, amount) or for chips (form gold) at the rates of the scenario's
        // /game/exchange; the gold is taken from the account and the chips added to it.
        private JsonNode Exchange(Account account, bool card, Dictionary<string, string> form)
        {
            if (account == null)
                return Error(401, "Phiên đăng nhập đã hết hạn, vui lòng đăng nhập lại");
            JsonArray rates = rest.TryGetValue("/api/v1/game/exchange", out JsonNode exchange) ? exchange[card ? "card" : "chip"] as JsonArray : null;
            string wanted = Field(form, card ? "amount" : "gold");
            JsonNode rate = rates == null ? null : rates.FirstOrDefault(r => r[card ? "value" : "gold"].ToString() == wanted);
            if (rate == null)
                return new JsonObject { ["status"] = 0, ["msg"] = "Gói đổi thưởng không tồn tại." };
            JsonObject items = account.Data["items"].AsObject();
            long gold = long.Parse(items["gold"].ToString()) - long.Parse(rate["gold"].ToString());
            if (gold < 0)
                return new JsonObject { ["status"] = 0, ["msg"] = "Số Gold không đủ." };
            items["gold"] = gold;
            if (!card)
                items["chip"] = long.Parse(items["chip"].ToString()) + long.Parse(rate["chip"].ToString());
            string msg = card ? "Đổi thẻ " + Field(form, "provider").ToUpperInvariant() + " " + Money(rate["value"]) + " thành công. Mã thẻ đã được gửi vào hộp thư."
                : "Bạn đã đổi thành công " + Money(rate["chip"]) + " chip.";
            return new JsonObject { ["status"] = 1, ["msg"] = msg, ["items"] = items.DeepClone() };
        }

        private static string Money(JsonNode value)
        {
            return long.Parse(value.ToString()).ToString("#,##0", System.Globalization.CultureInfo.InvariantCulture);
        }

        private JsonNode UpdateAccount(string token, Dictionary<string, string> form)
        {
            Account account = ByToken(token);
            if (account == null)
                return Error(401, "Phiên đăng nhập đã hết hạn, vui lòng đăng nhập lại");
            if (form.ContainsKey("pwd"))
            {
                if (Field(form, "old_pwd") != account.Password)
                    return Error(402, "Mật khẩu cũ không đúng");
                account.Password = form["pwd"];
            }
            foreach (string key in new[] { "fullname", "phone", "email", "cmnd" })
            {
                if (form.ContainsKey(key))
                    account.Data["info"][key] = form[key];
            }
            if (form.ContainsKey("avatar"))
                account.Data["avatar"] = form["avatar"];
            return account.Data.DeepClone();
        }

        // The scenario's "account" template, then the preset user's own fields over it.
        private Account NewAccount(string name, string password, JsonObject overrides)
        {
            int id = accounts.TryGetValue(name, out Account old) ? old.Id : 100001 + accounts.Count;
            JsonObject data = new JsonObject { ["id"] = id, ["username"] = name };
            Merge(data, scenario["account"] as JsonObject);
            Merge(data, overrides);
            data.Remove("pwd");
            if (!(data["info"] is JsonObject))
                data["info"] = new JsonObject();
            Account account = new Account { Id = id, Password = password, Data = data };
            if (old != null)
                data["token"] = old.Data["token"].DeepClone();
            else
                SetNewToken(account);
            accounts[name] = account;
            return account;
        }

        private static void Merge(JsonObject target, JsonObject source)
        {
            if (source == null)
                return;
            foreach (KeyValuePair<string, JsonNode> kv in source)
            {
                if (kv.Value is JsonObject sub && target[kv.Key] is JsonObject existing)
                    Merge(existing, sub);
                else
                    target[kv.Key] = kv.Value == null ? null : kv.Value.DeepClone();
            }
        }

        private static void SetNewToken(Account account)
        {
            account.Data["token"] = new JsonObject
            {
                ["key"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant(),
                ["expired_at"] = DateTime.Now.AddDays(30).ToString("yyyy-MM-dd HH:mm:ss"),
            };
        }

        // A 1x1 transparent RGBA PNG, built chunk by chunk.
        private static byte[] MakeBlankPng()
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            WriteChunk(png, "IHDR", new byte[] { 0, 0, 0, 1, 0, 0, 0, 1, 8, 6, 0, 0, 0 });
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
                z.Write(new byte[] { 0, 0, 0, 0, 0 });
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            byte[] typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            png.Write(BigEndian((uint)data.Length));
            png.Write(typed);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typed)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            png.Write(BigEndian(~crc));
        }

        private static byte[] BigEndian(uint v)
        {
            return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        }
    }
}
