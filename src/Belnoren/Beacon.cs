/*
 * Keeps one Beacon alive across scene loads, creates or destroys a GameAnalytics object as consent
 * changes, and offers a static helper that fetches a URL's text with a timeout. Initialize runs
 * from Awake and again on every Update until it succeeds. Once it succeeds, ConsiderGameAnalytics
 * runs at once and is also handed to Legal.Register. ReadFirebaseWS picks where the coroutine
 * runs: the given MonoBehaviour, else the singleton, else a new CoroutineCaller.
 */
using Firebase.Extensions;
using GameAnalyticsSDK;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belnoren
{
    public class Beacon : MonoBehaviour
    {
        public static Beacon instance;

        public GameObject gameAnalyticsPrefab;
        public GameObject consentPrefab;

        [NonSerialized]
        public GameObject gameAnalytics;

        private bool initialized;
        void Awake()
        {
            Initialize();
        }
        private void Update()
        {
            Initialize();
        }
        /// <summary>
        /// _force re-runs setup even after it has succeeded. A duplicate that finds an existing
        /// instance destroys its own GameObject and stays uninitialized.
        /// </summary>
        private void Initialize(bool _force = false)
        {
            if (!initialized || _force)
            {
                if (instance != null)    //Casos posibles de instanciación duplicada
                    Destroy(gameObject);
                else
                {
                    DontDestroyOnLoad(gameObject);
                    instance = this;
                    ConsiderGameAnalytics();
                    Legal.Register(ConsiderGameAnalytics);
                    initialized = true;
                }
            }
        }

        private void OnDestroy()
        {
            // Only the instance that registered with Legal unregisters, so a destroyed duplicate
            // leaves the singleton's callback in place.
            if (initialized)
                Legal.Forget(ConsiderGameAnalytics);
        }

        void ConsiderGameAnalytics()
        {
            if (gameAnalyticsPrefab != null && Legal.consented)
            {
                gameAnalytics = Instantiate(gameAnalyticsPrefab);
                GameAnalytics.Initialize();
            }

            if (!Legal.consented && gameAnalytics != null)
                Destroy(gameAnalytics);
        }

        public void ShowConsent()
        {
            Instantiate(consentPrefab);
        }

        public static void ReadFirebaseWS(string _url, Action<string> _onSuccess, Action<bool> _onEnd, float _timeOut = 3f, MonoBehaviour _go = null)
        {
            if (_go != null)
                _go.StartCoroutine(M_ReadFirebaseWS(_url, _onSuccess, _onEnd, _timeOut));
            else if (instance != null)
                instance.StartCoroutine(M_ReadFirebaseWS(_url, _onSuccess, _onEnd, _timeOut));
            else
                CoroutineCaller.Create().StartCoroutine(M_ReadFirebaseWS(_url, _onSuccess, _onEnd, _timeOut));
        }

        public static IEnumerator M_ReadFirebaseWS(string _url, Action<string> _onSuccess, Action<bool> _onEnd, float _timeOut)
        {
            var www = new WWW(_url);
            float timer = 0;
            bool failed = false;
            while (!www.isDone)
            {
                // The timer sums scaled Time.deltaTime, so with the default 3f the request fails
                // on the first frame after about three seconds of game time. While timeScale is 0
                // it never times out.
                if (timer > _timeOut)
                {
                    failed = true;
                    break;
                }
                timer += Time.deltaTime;
                yield return null;
            }

            if (failed)
                www.Dispose();
            else if (www.error == null && !string.IsNullOrEmpty(www.text))
            {
                if (_onSuccess != null)
                    _onSuccess(www.text);
            }

            if (!failed)
                www.Dispose();

            // _onEnd gets true for any request that finished in time, including one with an error
            // or empty text that skipped _onSuccess.
            if (_onEnd != null)
                _onEnd(!failed);
        }
    }
}
