// Stand-in for the mobile services plug-in's SA_Singleton: one shared instance per type, made on
// first use.
public abstract class SA_Singleton<T> where T : class, new()
{
    private static T _instance;

    public static T Instance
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
}
