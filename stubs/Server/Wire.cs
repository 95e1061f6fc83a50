// The game server stand-in, not the real game server. This file: the frames (3-byte LE body
// length, flag byte 0, 2-byte LE message number, protobuf body), the sign and the TCP links.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using message;
using ProtoBuf;
using ProtoBuf.Meta;

namespace ServerStandIn
{
    static class Wire
    {
        public const int HeaderSize = 6;

        public static byte[] Frame(int cmd, object body)
        {
            var ms = new MemoryStream();
            ms.SetLength(HeaderSize);
            ms.Position = HeaderSize;
            if (body != null) RuntimeTypeModel.Default.Serialize(ms, body);
            byte[] b = ms.ToArray();
            int len = b.Length - HeaderSize;
            b[0] = (byte)len; b[1] = (byte)(len >> 8); b[2] = (byte)(len >> 16);
            b[3] = 0;
            b[4] = (byte)cmd; b[5] = (byte)(cmd >> 8);
            return b;
        }

        /// <summary>Reads one frame; false at the end of the stream.</summary>
        public static bool Read(Stream s, out int cmd, out byte[] body)
        {
            cmd = 0; body = null;
            var head = new byte[HeaderSize];
            if (!ReadFull(s, head)) return false;
            int len = head[0] | (head[1] << 8) | (head[2] << 16);
            cmd = head[4] | (head[5] << 8);
            body = new byte[len];
            return ReadFull(s, body);
        }

        static bool ReadFull(Stream s, byte[] buf)
        {
            int got = 0;
            while (got < buf.Length)
            {
                int n = s.Read(buf, got, buf.Length - got);
                if (n <= 0) return false;
                got += n;
            }
            return true;
        }

        public static T Parse<T>(byte[] body)
        {
            return Serializer.Deserialize<T>(new MemoryStream(body));
        }

        /// <summary>Lowercase hex MD5 of the ASCII text, as GameUtil.EnycptData.</summary>
        public static string Md5(string text)
        {
            return Convert.ToHexStringLower(MD5.HashData(Encoding.ASCII.GetBytes(text)));
        }

        public static string Name(int cmd)
        {
            if (cmd == (int)press.ProtoIndexes.M_UserInput_Tos) return "M_UserInput_Tos";
            return Enum.IsDefined(typeof(MessageType), cmd) ? ((MessageType)cmd).ToString() : cmd.ToString();
        }
    }

    /// <summary>One TCP connection: framed sends from any thread, and Close.</summary>
    class Link
    {
        public readonly string Tag;
        public readonly TcpClient Client;
        public readonly NetworkStream Stream;
        readonly object sendLock = new object();
        public bool Closed { get; private set; }

        public Link(string tag, TcpClient client)
        {
            Client = client;
            client.NoDelay = true;
            Stream = client.GetStream();
            Tag = tag + " " + client.Client.RemoteEndPoint;
        }

        /// <summary>Listens on the port; each connection becomes a Link in links, served by serve on its
        /// own thread, then closed and taken out. Stop the listener to stop accepting.</summary>
        public static TcpListener Listen(string tag, int port, List<Link> links, Action<Link> serve)
        {
            var listener = new TcpListener(IPAddress.Parse(Settings.Host), port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient c;
                    try { c = listener.AcceptTcpClient(); }
                    catch (Exception) { return; } // stopped
                    var link = new Link(tag, c);
                    lock (links) links.Add(link);
                    Program.Log(link.Tag + " connected");
                    new Thread(() =>
                    {
                        serve(link);
                        link.Close();
                        lock (links) links.Remove(link);
                        Program.Log(link.Tag + " closed");
                    }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        /// <summary>Sends one frame; quiet frames (the sync stream, ping answers) are not logged.</summary>
        public void Send(int cmd, object body, bool quiet = false)
        {
            if (!quiet) Program.Log(Tag + " -> " + Wire.Name(cmd));
            try
            {
                byte[] f = Wire.Frame(cmd, body);
                lock (sendLock) Stream.Write(f, 0, f.Length);
            }
            catch (Exception)
            {
                Close();
            }
        }

        public void Close()
        {
            if (Closed) return;
            Closed = true;
            try { Client.Close(); } catch (Exception) { }
        }
    }
}
