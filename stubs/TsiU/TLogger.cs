// Stand-in for TsiU (third-party AI toolkit): its logger, which hands each line to the listeners.
using System.Collections.Generic;

namespace TsiU
{
    public interface TILoggerListener
    {
        void log(string msg, TLogger.LOGGER_CHANNEL channel);
    }

    public class TLogger : TSingleton<TLogger>
    {
        public enum LOGGER_CHANNEL
        {
            INFO,
            WARNING,
            ERROR,
        }

        readonly List<TILoggerListener> _listeners = new List<TILoggerListener>();

        /// <summary>Forgets the listeners.</summary>
        public void Uninit()
        {
            lock (_listeners)
                _listeners.Clear();
        }

        public void AddLogListener(TILoggerListener listener)
        {
            lock (_listeners)
                _listeners.Add(listener);
        }

        public static void INFO(string msg)
        {
            instance.Log(msg, LOGGER_CHANNEL.INFO);
        }

        public static void ERROR(string msg)
        {
            instance.Log(msg, LOGGER_CHANNEL.ERROR);
        }

        void Log(string msg, LOGGER_CHANNEL channel)
        {
            TILoggerListener[] listeners;
            lock (_listeners)
                listeners = _listeners.ToArray();
            foreach (TILoggerListener l in listeners)
                l.log(msg, channel);
        }
    }
}
