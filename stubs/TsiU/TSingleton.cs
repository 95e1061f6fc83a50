// Stand-in for TsiU (third-party AI toolkit): the singleton base class the client derives from.
namespace TsiU
{
    /// <summary>One lazily made instance per T, the same through TSingleton&lt;T&gt;.instance and T.instance.</summary>
    public class TSingleton<T> where T : class, new()
    {
        static readonly object s_lock = new object();
        static T s_instance;

        public static T instance
        {
            get
            {
                if (s_instance == null)
                {
                    lock (s_lock)
                    {
                        if (s_instance == null)
                            s_instance = new T();
                    }
                }
                return s_instance;
            }
        }
    }
}
