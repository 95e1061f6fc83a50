// The game server stand-in, not the real game server. This file: HTTP on 127.0.0.1 — /msg (framed
// protobuf replies) and /login (JSON) on the client's ServerPORT, /get_server_list.php on 9903.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using message;

namespace ServerStandIn
{
    class HttpFront
    {
        readonly AccountStore accounts;
        readonly HttpListener listener = new HttpListener();
        volatile string refuseReason; // null: the server list answers succ 1

        public HttpFront(AccountStore accounts)
        {
            this.accounts = accounts;
        }

        public void Start()
        {
            listener.Prefixes.Add("http://" + Settings.Host + ":" + Settings.HttpPort + "/");
            listener.Prefixes.Add("http://" + Settings.Host + ":" + Settings.ListPort + "/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext ctx = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>serverlist refuse REASON | serverlist ok</summary>
        public string Command(string[] w, string line)
        {
            if (w.Length >= 2 && w[1] == "ok")
            {
                refuseReason = null;
                return "ok serverlist ok";
            }
            if (w.Length >= 2 && w[1] == "refuse")
            {
                refuseReason = Program.Rest(line, w, 2);
                return "ok serverlist refuse " + refuseReason;
            }
            return "error usage: serverlist refuse REASON | serverlist ok";
        }

        void Handle(HttpListenerContext ctx)
        {
            try
            {
                var f = ReadForm(ctx.Request);
                string path = ctx.Request.Url.AbsolutePath;
                int port = ctx.Request.Url.Port;
                if (port == Settings.ListPort && path == "/get_server_list.php")
                {
                    string reason = refuseReason;
                    Program.Log("http <- " + path + " -> succ " + (reason == null ? "1" : "-1"));
                    Reply(ctx, "application/json", Json(reason == null ? new { succ = 1, reason = "" } : (object)new { succ = -1, reason = reason }));
                }
                else if (port == Settings.HttpPort && path == "/msg")
                {
                    Reply(ctx, "application/octet-stream", Msg(f));
                }
                else if (port == Settings.HttpPort && path == "/login")
                {
                    Reply(ctx, "application/json", Json(Login(f)));
                }
                else
                {
                    Program.Log("http <- " + path + " -> 404");
                    ctx.Response.StatusCode = 404;
                    ctx.Response.Close();
                }
            }
            catch (Exception e)
            {
                Program.Log("http error " + e.Message);
                try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch (Exception) { }
            }
        }

        static void Reply(HttpListenerContext ctx, string type, byte[] data)
        {
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }

        static byte[] Json(object o)
        {
            return JsonSerializer.SerializeToUtf8Bytes(o, new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }

        static byte[] Error(string what, int code)
        {
            Program.Log("http <- /msg " + what + " -> MSG_ERROR " + code);
            return Wire.Frame((int)ERROR_TYPE.MSG_ERROR, new RetErrorMsg { RetCode = code });
        }

        /// <summary>/msg: field c is the MessageType number; one frame back.</summary>
        byte[] Msg(Form f)
        {
            int.TryParse(f.Get("c"), out int c);
            string what = Wire.Name(c) + " a=" + f.Get("a");
            Account acc = accounts.Find(f.Get("a"));
            switch ((MessageType)c)
            {
                case MessageType.LOGIN:
                {
                    string sign = Wire.Md5(f.Get("c") + f.Get("a") + f.Get("ver") + f.Get("dev") + f.Get("device") + Settings.MD5Key);
                    if (sign != f.Get("sign")) return Error(what, Err.BadSign);
                    bool isNew = string.IsNullOrEmpty(f.Get("a"));
                    if (isNew) acc = accounts.Create();
                    else if (acc == null) return Error(what, Err.UnknownAccount);
                    else if (acc.Password != f.Get("p")) return Error(what, Err.BadPassword);
                    Program.Log("http <- /msg " + what + " -> LOGIN " + acc.Name + (isNew ? " (new)" : ""));
                    return Wire.Frame(c, new RetLoginMsg { Account = acc.Name, Password = acc.Password, IsNewbie = isNew });
                }
                case MessageType.QUERY_GW_ADDR:
                {
                    if (acc == null) return Error(what, Err.UnknownAccount);
                    var toc = new RetGWAddr { Address = Settings.Host + ":" + Settings.GatewayPort, Key = accounts.NewGatewayKey(acc) };
                    Program.Log("http <- /msg " + what + " -> QUERY_GW_ADDR " + toc.Address);
                    return Wire.Frame(c, toc);
                }
                case MessageType.M_VIEW_ROLE_LIST:
                {
                    if (acc == null) return Error(what, Err.UnknownAccount);
                    Program.Log("http <- /msg " + what + " -> M_VIEW_ROLE_LIST " + acc.Roles.Count + " roles");
                    return Wire.Frame(c, accounts.RoleList(acc));
                }
                case MessageType.M_VIEW_ROLE_STATISTIC:
                {
                    if (acc == null) return Error(what, Err.UnknownAccount);
                    ulong.TryParse(f.Get("roleid"), out ulong roleId);
                    Role role = acc.Roles.Find(r => r.RoleId == roleId);
                    if (role == null) return Error(what + " roleid=" + f.Get("roleid"), Err.UnknownRole);
                    Program.Log("http <- /msg " + what + " roleid=" + roleId + " -> M_VIEW_ROLE_STATISTIC");
                    return Wire.Frame(c, AccountStore.Statistic(role));
                }
                default:
                    return Error(what, Err.UnknownCommand);
            }
        }

        /// <summary>/login: JSON {Result, Account, Key, Address} or {ErrorCode, Reason}.</summary>
        object Login(Form f)
        {
            string a = f.Get("a");
            // The form carries "device" twice (the platform, then GameUtil.AddSystemInfo's device
            // id); the sign is made with the first.
            bool signOk = false;
            foreach (string device in f.All("device"))
                signOk |= Wire.Md5(a + f.Get("ver") + f.Get("dev") + device + Settings.MD5Key) == f.Get("sign");
            Account acc = accounts.Find(a);
            int err = !signOk ? Err.BadSign : acc == null ? Err.UnknownAccount : acc.Password != f.Get("p") ? Err.BadPassword : 0;
            if (err != 0)
            {
                string reason = err == Err.BadSign ? "bad sign" : err == Err.UnknownAccount ? "unknown account" : "bad password";
                Program.Log("http <- /login a=" + a + " -> ErrorCode " + err + " " + reason);
                return new { ErrorCode = err, Reason = reason };
            }
            var ok = new { Result = 0, Account = acc.Name, Key = accounts.NewMatchKey(acc), Address = Settings.Host + ":" + Settings.MatchPort };
            Program.Log("http <- /login a=" + a + " -> match " + ok.Address);
            return ok;
        }

        /// <summary>The form fields of the query and the body (url-encoded or multipart); a name may repeat.</summary>
        class Form
        {
            readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

            public void Add(string k, string v) { fields.Add(new KeyValuePair<string, string>(k, v)); }

            public string Get(string k)
            {
                foreach (var kv in fields) if (kv.Key == k) return kv.Value;
                return "";
            }

            public List<string> All(string k)
            {
                var l = new List<string>();
                foreach (var kv in fields) if (kv.Key == k) l.Add(kv.Value);
                if (l.Count == 0) l.Add("");
                return l;
            }
        }

        static Form ReadForm(HttpListenerRequest req)
        {
            var f = new Form();
            ParseEncoded(f, req.Url.Query.TrimStart('?'));
            if (!req.HasEntityBody) return f;
            string body;
            using (var r = new StreamReader(req.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
            string type = req.ContentType ?? "";
            int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && b >= 0)
            {
                string boundary = "--" + type.Substring(b + 9).Trim('"');
                foreach (string part in body.Split(boundary))
                {
                    int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                    int n = part.IndexOf("name=", StringComparison.Ordinal);
                    if (split < 0 || n < 0 || n > split) continue;
                    string name = part.Substring(n + 5, split - n - 5);
                    name = name.StartsWith('"') ? name.Substring(1, name.IndexOf('"', 1) - 1) : name.Split(';', '\r')[0].Trim();
                    string value = part.Substring(split + 4);
                    if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
                    f.Add(name, value);
                }
            }
            else
            {
                ParseEncoded(f, body);
            }
            return f;
        }

        static void ParseEncoded(Form f, string s)
        {
            foreach (string pair in s.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string k = eq < 0 ? pair : pair.Substring(0, eq);
                string v = eq < 0 ? "" : pair.Substring(eq + 1);
                f.Add(Uri.UnescapeDataString(k.Replace('+', ' ')), Uri.UnescapeDataString(v.Replace('+', ' ')));
            }
        }
    }
}
