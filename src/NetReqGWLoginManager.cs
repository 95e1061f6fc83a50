/*
 * Keeps the connection settings and login state of a TCP link in static properties, and owns its
 * own NetTCPClient. The setters store Ip, Port, Key and flags, and Connect reads Ip and Port at
 * call time. Update must be polled: it runs queued received packets, then reports a lost link
 * through the callback given to ListenClose. Disconnect(true) marks the close as manual so that
 * report is suppressed.
 */
using System;
using System.Net.Sockets;
using GNetwork;
using Google.ProtocolBuffers;

public class NetReqGWLoginManager : TsiU.TSingleton<NetReqGWLoginManager>
{
    public delegate void ConnectedCB(bool isCompleted);
    /// <summary>
    /// Seconds ahead of the current time at which SetSendHeartTime schedules the next heartbeat.
    /// </summary>
    public static  readonly float HeartPackTime = 10;//发心跳包
    public static string Ip { get; private set; }
    public static int Port { get; private set; }

    public static string Key { get; private set; }

    public static bool IsReEnter { get; private set; }
    public static bool UIEnter { get; private set; }
    public static bool IsPauseApp { get; private set; }

    public static GWLoginState CurrentGWState { get; private set; }

    public void SetIp(string ip)
    {
        Ip = ip;
    }
    public void SetPort(int port)
    {
        Port = port;
    }
    public void SetKey(string key)
    {
        Key = key;
    }
    public void SetReEnter(bool reEnter)
    {
        IsReEnter = reEnter;
    }

    public void SetUIEnter(bool isEnt)
    {
        UIEnter = isEnt;
    }
    public void SetPauseApp(bool isEnt)
    {
        Debuger.Log("---->>>SetPauseApp *******  "+isEnt);
        IsPauseApp = isEnt;
    }

   
    public void SetGWState(GWLoginState state)
    {
        CurrentGWState = state;
    }
    /// <summary>
    /// Absolute time on the realtimeSinceStartup clock, written here by SetSendHeartTime.
    /// </summary>
    public float SendHeartTime;//发心跳包时间
    public float ReviceHeartTime;//收心跳包时间
    private GNetwork.NetTCPClient _netClient;
    NetPacketRecv packet;
    public NetReqGWLoginManager()
    {
        isManualCloseLink = false;
        _netClient = new GNetwork.NetTCPClient();
        IsReEnter = false;
        CurrentGWState = GWLoginState.CONNECT_NONE;
    }

    public GNetwork.NetTCPClient NetClient
    {
        get { return _netClient; }
        private set { _netClient = value; }
    }

    public bool Connect(ConnectedCB connectedCB)
    {
        string ip = Ip;
        int port = Port;
        // Reset on every connect so a manual flag left by an earlier Disconnect(true) does not
        // hide a later lost connection.
        isManualCloseLink = false;

        return _netClient.Connect(ip, port, connectedCB);
    }
    public void Update()
    {
        while ((packet = _netClient.NetPool.GetRecvPacket()) != null)
        {
            packet.exce();
            packet = null;
        }
        // Relies on GWLoginState ordering: any state at or above CONNECT counts as having been
        // connected, so losing the socket then reports a lost connection, unless Disconnect(true)
        // closed it.
        if (!_netClient.IsConnected && CurrentGWState >= GWLoginState.CONNECT && !isManualCloseLink)
        {
            // Fires on every Update while the socket stays down in a connected state, not just
            // once, until the state is set below CONNECT or Disconnect(true) runs.
            if (closeCallBack != null)
                closeCallBack();
        }
    }
    public void Send(int msgNo, object obj = null)
    {
        if (IsConnected)
        {
            _netClient.NetPool.AddSendPacket(msgNo, obj);
        }
        else
        {
            // The message is dropped; only this log line records it.
            Debuger.Log("--->>>Send   falilure************  ",LogColor.RED);
        }
    }
    public void Send(byte[] buffer)
    {
        _netClient.Send(buffer);
    }
    private bool isManualCloseLink;
    public void Disconnect(bool manual = false)
    {
        // Set before closing so the next Update already sees the manual flag and skips the
        // lost-connection callback.
        isManualCloseLink = manual;
        if (_netClient!=null)
        {
            _netClient.Close();
        }
    }
    public void Destory()
    {
        Debuger.Log("关闭GW 网络线程");
        _netClient.Free();
    }
    public bool IsConnected
    {
        get { return _netClient.IsConnected; }
    }

   /// <summary>
   /// 设置心跳包发送时间
   /// </summary>
    public void SetSendHeartTime()
    {
        // For example, when this is called at 42.5 s with HeartPackTime 10, SendHeartTime becomes
        // 52.5.
        SendHeartTime = UnityEngine.Time.realtimeSinceStartup + HeartPackTime;
    }
    System.Action closeCallBack;
    public void ListenClose(System.Action OnLostConnect)
    {
        // Replaces any earlier listener, so only one callback is kept.
        closeCallBack = OnLostConnect;
    }

    public void RegHandler<T>(int msgNo, GNetwork.MessageCallbackMappings.MessageHandler<T> handle)
    {
        _netClient.RegHandler<T>(msgNo, handle);
    }
    public void UnRegHandler<T>(int msgNo, GNetwork.MessageCallbackMappings.MessageHandler<T> handle)
    {
        _netClient.UnRegHandler<T>(msgNo, handle);
    }
    public void UnRegHandler(int msgNo)
    {
        _netClient.UnRegHandler(msgNo);
    }
}
