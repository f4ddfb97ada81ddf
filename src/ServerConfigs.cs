using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registry of remote settings: the providers that fetch them and the ServerVars that read them.
/// </summary>
public static class ServerConfigs
{
    /// <summary>
    /// A provider's value indexes the ServerVar arrays, so the providers come first, numbered from
    /// 0 in providers order. Any is for vars that take every provider.
    /// </summary>
    public enum ProviderType { Firebase = 0, Any }

    // Built before any var, since ServerVar constructors size their arrays by this list.
    public static List<ServerProvider> providers = new List<ServerProvider> { new ServerProvider_Firebase() };

    public static Dictionary<string, ServerVar> serverVars = new Dictionary<string, ServerVar>();

    /// <summary>
    /// Starts every provider's first fetch, then asks each one every frame whether a new fetch is
    /// due (its own interval decides).
    /// </summary>
    public static void Initialize()
    {
        foreach (ServerProvider p in providers)
        {
            p.Initialize();
        }
        CoroutineCaller.Create().StartCoroutine(Refetch());
    }

    static IEnumerator Refetch()
    {
        while (true)
        {
            yield return null;
            foreach (ServerProvider p in providers)
            {
                p.TryConnect();
            }
        }
    }

    /// <summary>
    /// A var made again with the same key takes the place of the earlier one, which keeps its
    /// cached value.
    /// </summary>
    public static void RegisterVar(ServerVar _var)
    {
        serverVars[_var.key] = _var;
    }

    public static ServerInt GetVar(string _key, int _default, ProviderType _type = ProviderType.Any)
    {
        ServerVar v;
        if (serverVars.TryGetValue(_key, out v) && v is ServerInt)
        {
            return v as ServerInt;
        }
        return new ServerInt(_key, _default, _type);
    }

    public static ServerFloat GetVar(string _key, float _default, ProviderType _type = ProviderType.Any)
    {
        ServerVar v;
        if (serverVars.TryGetValue(_key, out v) && v is ServerFloat)
        {
            return v as ServerFloat;
        }
        return new ServerFloat(_key, _default, _type);
    }

    public static ServerBool GetVar(string _key, bool _default, ProviderType _type = ProviderType.Any)
    {
        ServerVar v;
        if (serverVars.TryGetValue(_key, out v) && v is ServerBool)
        {
            return v as ServerBool;
        }
        return new ServerBool(_key, _default, _type);
    }

    /// <summary>
    /// A provider has handed its fetched values to the vars.
    /// </summary>
    public static void OnProcessed(ProviderType _provider)
    {
        Debug.Log("ServerConfigs: " + _provider + " values applied to " + serverVars.Count + " vars");
    }
}
