// The game server stand-in, not the real game server. This file: the TCP gateway (REQ_GW_LOGIN,
// GW_HEARTBEAT) and its console switches for testing reconnects.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using message;

namespace ServerStandIn
{
    class Gateway
    {
        /// <summary>RetGWLoginToc.RetCode for a key that is no account's current gateway key.</summary>
        public const int BadKey = 1;

        readonly AccountStore accounts;
        readonly List<Link> links = new List<Link>();
        TcpListener listener;
        volatile bool muted;

        public Gateway(AccountStore accounts)
        {
            this.accounts = accounts;
        }

        public void Up()
        {
            lock (links)
            {
                if (listener == null) listener = Link.Listen("gw", Settings.GatewayPort, links, Serve);
            }
        }

        public void Down()
        {
            lock (links)
            {
                listener?.Stop();
                listener = null;
            }
            Drop();
        }

        public int Drop()
        {
            Link[] all;
            lock (links) { all = links.ToArray(); links.Clear(); }
            foreach (var l in all) l.Close();
            return all.Length;
        }

        /// <summary>gw drop | gw mute on|off | gw badkey on|off | gw down | gw up</summary>
        public string Command(string[] w)
        {
            string sub = w.Length > 1 ? w[1] : "";
            switch (sub)
            {
                case "drop": return "ok gw drop " + Drop() + " link(s)";
                case "down": Down(); return "ok gw down";
                case "up": Up(); return "ok gw up";
                case "mute":
                    muted = w.Length > 2 && w[2] == "on";
                    return "ok gw mute " + (muted ? "on" : "off");
                case "badkey":
                    accounts.BadGatewayKeys = w.Length > 2 && w[2] == "on";
                    return "ok gw badkey " + (accounts.BadGatewayKeys ? "on" : "off");
                default: return "error usage: gw drop | gw mute on|off | gw badkey on|off | gw down | gw up";
            }
        }

        void Serve(Link link)
        {
            try
            {
                while (Wire.Read(link.Stream, out int cmd, out byte[] body))
                {
                    if (cmd == (int)MessageType.REQ_GW_LOGIN)
                    {
                        var tos = Wire.Parse<ReqGWLoginTos>(body);
                        Account acc = accounts.ByGatewayKey(tos.Key);
                        Program.Log(link.Tag + " <- REQ_GW_LOGIN name=" + tos.Name + (acc != null ? " account " + acc.Name : " unknown key"));
                        link.Send(cmd, new RetGWLoginToc { RetCode = acc != null ? 0 : BadKey });
                    }
                    else if (cmd == (int)MessageType.GW_HEARTBEAT)
                    {
                        Program.Log(link.Tag + " <- GW_HEARTBEAT" + (muted ? " (muted, no answer)" : ""));
                        if (!muted) link.Send(cmd, new GWHeartBeat());
                    }
                    else
                    {
                        Program.Log(link.Tag + " <- " + Wire.Name(cmd) + " (ignored)");
                    }
                }
            }
            catch (Exception) { }
        }
    }
}
