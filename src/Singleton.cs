/// <summary>
/// One lazily made instance per type; instance and Instance are the same object.
/// </summary>
public class Singleton<T> where T : class, new()
{
    private static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new T();
            }
            return _instance;
        }
    }

    public static T Instance
    {
        get { return instance; }
    }
}
