/*
 * Singleton that reports app pause to StaticAnalytics.LeftApplication and resume to
 * ReturnedApplication, which drive session timing.
 */
using UnityEngine;
using Belnoren;

public class Analytics : MonoBehaviour
{
    public static Analytics instance;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {

    }

    void OnApplicationPause(bool _pauseStatus)
    {
        if (_pauseStatus)
        {
            StaticAnalytics.LeftApplication();
        }
        else
        {
            StaticAnalytics.ReturnedApplication();
        }
    }
}
