// Part of the UnityWebRequest stand-in: the hidden DontDestroyOnLoad object whose Update completes, on the
// main thread, every request whose background transfer has ended; and WebRequests, for the host and tests
// to wait for transfers so that the next Engine.Frame() completes them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    internal sealed class WebRequestPump : MonoBehaviour
    {
        static WebRequestPump s_Live;
        readonly List<UnityWebRequest> m_Pending = new List<UnityWebRequest>();

        /// <summary>Made on first use and again after a host reset destroyed it; requests of a destroyed
        /// pump are dropped with it.</summary>
        internal static void Add(UnityWebRequest request)
        {
            if (s_Live == null)
            {
                var go = new GameObject("WebRequestPump") { hideFlags = HideFlags.HideAndDontSave };
                DontDestroyOnLoad(go);
                s_Live = go.AddComponent<WebRequestPump>();
            }
            s_Live.m_Pending.Add(request);
        }

        internal static UnityWebRequest[] Pending => s_Live == null ? Array.Empty<UnityWebRequest>() : s_Live.m_Pending.ToArray();

        void Update()
        {
            foreach (var request in m_Pending.Where(r => r.m_Transfer.IsCompleted).ToArray())
            {
                m_Pending.Remove(request);
                try { request.Complete(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}

namespace UnityEngine.Hosting
{
    /// <summary>Web requests as the host and tests see them. A request completes in the first frame after its
    /// transfer ends; WaitForTransfers blocks until every transfer in flight has ended.</summary>
    public static class WebRequests
    {
        /// <summary>Requests sent and not yet completed.</summary>
        public static int Pending => WebRequestPump.Pending.Length;

        /// <summary>True when every transfer ended within the timeout; run one Engine.Frame() after it to
        /// complete them (and resume the coroutines waiting on them).</summary>
        public static bool WaitForTransfers(int millisecondsTimeout = 10000) =>
            Task.WaitAll(WebRequestPump.Pending.Select(r => (Task)r.m_Transfer).ToArray(), millisecondsTimeout);
    }
}
