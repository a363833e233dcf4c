// Stand-in for the ad networks' SDKs (IRONSOURCE, SUPERAWESOME, KIDOZ, INMOBI) and the
// cross-promotion video player (CROSSPROMO): load, is-ready, show. A network has an ad once
// loaded, unless the environment variable ADS_NO_FILL lists its name (comma-separated); an ad
// plays for a few seconds of game time, then calls back.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ads
{
    public class AdNetwork
    {
        public const float PlaySeconds = 3f;

        static readonly Dictionary<string, AdNetwork> s_Networks = new Dictionary<string, AdNetwork>();
        static AdPlayer s_Player;

        public readonly string Name;
        public bool IsReady { get; private set; }

        AdNetwork(string name)
        {
            Name = name;
        }

        public static AdNetwork Get(string name)
        {
            AdNetwork network;
            if (!s_Networks.TryGetValue(name, out network))
            {
                network = new AdNetwork(name);
                s_Networks[name] = network;
            }
            return network;
        }

        public void Load()
        {
            string noFill = Environment.GetEnvironmentVariable("ADS_NO_FILL") ?? "";
            IsReady = Array.FindIndex(noFill.Split(','), n => n.Trim().Equals(Name, StringComparison.OrdinalIgnoreCase)) < 0;
        }

        /// <summary>Plays the loaded ad, then calls onFinished; does nothing without an ad.</summary>
        public void Show(Action onFinished)
        {
            if (!IsReady)
                return;
            // The SDKs count time on a hidden object of their own.
            if (s_Player == null)
                s_Player = new GameObject("Ads (stand-in)").AddComponent<AdPlayer>();
            s_Player.StartCoroutine(Play(onFinished));
        }

        IEnumerator Play(Action onFinished)
        {
            Debug.Log("Ad " + Name + " playing");
            yield return new WaitForSeconds(PlaySeconds);
            Debug.Log("Ad " + Name + " finished");
            if (onFinished != null)
                onFinished();
        }
    }

    /// <summary>Runs the playing ads' timers in game time.</summary>
    public class AdPlayer : MonoBehaviour
    {
    }
}
