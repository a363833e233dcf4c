// The host's side of the engine stand-in, in place of Unity's player: load a scene, run frames of
// game time, feed touches and keys, and clear everything between tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;

namespace UnityHost
{
    public static class Host
    {
        public static IEnumerable<GameObject> Objects => Runtime.objects.ToList();

        // Builds a scene as Unity loads one: Awake and OnEnable run once every object is in place.
        public static void Load(Action build)
        {
            Runtime.loading = true;
            try
            {
                build();
            }
            finally
            {
                Runtime.loading = false;
            }
            Runtime.WakeAll(Runtime.objects);
        }

        // While a download or a background task is in flight, game time keeps pace with real time.
        public static void Frame()
        {
            for (int i = 0; i < 100 && ThreadPool.PendingWorkItemCount > 0; i++) Thread.Sleep(1);
            if (Runtime.pendingIO > 0) Thread.Sleep(16);
            Runtime.Frame();
        }

        public static void Run(float seconds)
        {
            int frames = Mathf.RoundToInt(seconds / Time.deltaTime);
            for (int i = 0; i < frames; i++) Frame();
        }

        // Runs frames until the condition holds, at most the given game time; true if it held.
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            for (float t = 0; t < seconds; t += Time.deltaTime)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        // The touch is seen on the next frame; a finger held down stays, Stationary, until it ends.
        public static void Touch(int finger, TouchPhase phase, Vector2 screenPoint) => Input.Feed(finger, phase, screenPoint);

        public static void Key(KeyCode key) => Input.FeedKey(key);

        // A new empty scene at game time 0, with its own data folder and the proxy setting re-read.
        public static void Clear(string dataPath = null, int seed = 0)
        {
            Runtime.Reset();
            Input.Reset();
            Time.Advance();
            UnityEngine.Random.InitState(seed);
            Application.persistentDataPath = dataPath;
            if (dataPath != null) Directory.CreateDirectory(dataPath);
            string proxy = Environment.GetEnvironmentVariable("http_proxy");
            WebRequest.DefaultWebProxy = proxy != null ? new WebProxy(proxy) : null;
        }
    }
}
