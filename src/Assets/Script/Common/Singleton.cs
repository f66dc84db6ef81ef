/// <summary>
/// Gives each subclass T one shared instance, built with new T() on the first read of Instance and
/// returned on every later read.
/// </summary>
public abstract class Singleton<T> where T : Singleton<T>, new()
{
    private static T _instance;

    public static T Instance
    {
        get { return _instance ?? (_instance = new T()); }
    }

    protected Singleton()
    {
    }
}
