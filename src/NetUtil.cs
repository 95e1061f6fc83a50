/*
 * Packet header parsing, a minute/second/millisecond time string and an integer average.
 */
using UnityEngine;

public class NetUtil
{
    /// <summary>
    /// Reads a 6-byte little-endian header: bytes 0 to 2 a length, byte 3 flags, bytes 4 and 5 the
    /// command, so 0x01 0x02 gives 513; everything after is copied into body.
    /// </summary>
    public static void ParseHeader(byte[] bts, out int cmd, out byte[] body)
    {
        int len = (((int)bts[0]) + (((int)bts[1]) << 8) + (((int)bts[2]) << 16));
        int flags = (int)bts[3];
        cmd = (int)(bts[4] + (bts[5] << 8));
        body = new byte[bts.Length - 6];
        for (int i = 6; i < bts.Length; ++i)
        {
            body[i - 6] = bts[i];
        }
    }

    public static string CurrentTime
    {
        get
        {
            return System.DateTime.Now.Minute + "/" + System.DateTime.Now.Second + "/" + System.DateTime.Now.Millisecond;
        }
    }

    public static int GetAverage(int[] datalist)
    {
        int data = 0;
        foreach (int x in datalist)
        {
            data += x;
        }

        return data / datalist.Length;
    }

}
