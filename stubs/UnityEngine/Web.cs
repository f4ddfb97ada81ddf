// Stands in for Unity's web access (WWW) to the studio's backend: replies come from a table that Engine.Serve fills,
// on a later frame; an address with no reply fails as an unreachable host does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        readonly string url;
        bool disposed;

        public WWW(string url)
        {
            this.url = url;
            Console.Error.WriteLine("WWW: GET " + url);
            Engine.Post(Answer);
        }

        public bool isDone { get; private set; }
        public string error { get; private set; }
        public string text { get; private set; } = "";

        void Answer()
        {
            if (disposed) return;
            if (Networking.Backend.replies.TryGetValue(url, out var reply)) text = reply;
            else error = "Cannot resolve destination host";
            isDone = true;
        }

        public void Dispose() { disposed = true; }
    }
}

namespace UnityEngine.Networking
{
    // The backend's reply table, by address.
    internal static class Backend
    {
        internal static readonly Dictionary<string, string> replies = new Dictionary<string, string>();
    }
}
