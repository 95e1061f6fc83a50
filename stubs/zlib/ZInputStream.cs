// Stand-in for the zlib.net library (not zlib.net): inflating is handed on to System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace zlib
{
    public class ZInputStream
    {
        private readonly ZLibStream inflater;

        public ZInputStream(Stream input)
        {
            inflater = new ZLibStream(input, CompressionMode.Decompress);
        }

        /// <summary>
        /// The number of bytes read, 0 at the end of the stream.
        /// </summary>
        public int read(byte[] b, int off, int len)
        {
            return inflater.Read(b, off, len);
        }

        public void Close()
        {
            inflater.Dispose();
        }
    }
}
