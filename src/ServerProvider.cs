/// <summary>
/// A source of remote settings. ServerVars cache each provider's values under its Name().
/// </summary>
public abstract class ServerProvider
{
    public ServerConfigs.ProviderType provider;
    public bool initialized = false;
    /// <summary>
    /// Set after the first fetch has been applied.
    /// </summary>
    public bool getFirst = false;
    /// <summary>
    /// Time.time of the last fetch; the next one is due minutesInterval minutes later.
    /// </summary>
    public float lastTime;
    public ServerInt minutesInterval;

    public abstract void Initialize();
    /// <summary>
    /// Fetches again when the interval has passed; ServerConfigs calls it every frame.
    /// </summary>
    public abstract void TryConnect();
    /// <summary>
    /// Hands the fetched values to the registered ServerVars.
    /// </summary>
    public abstract void Process();
    public abstract string Name();
    public abstract bool Enabled();
    public abstract bool HasValue(string _key);
    public abstract int GetInt(string _key, int _default);
    public abstract bool GetBool(string _key, bool _default);
    public abstract string GetString(string _key, string _default);
    public abstract float GetFloat(string _key, float _default);
}
