// Stand-in for Steamworks.NET's Callback<T> and the user-stats callback structs: a plain stand-in. Posted callbacks
// wait in a queue until the next SteamAPI.RunCallbacks, which hands each to the handlers created for its type.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks {
    public struct UserStatsReceived_t {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public sealed class Callback<T> where T : struct {
        public delegate void DispatchDelegate(T param);
        readonly DispatchDelegate handler;

        Callback(DispatchDelegate func) { handler = func; }

        public static Callback<T> Create(DispatchDelegate func) {
            var callback = new Callback<T>(func);
            CallbackDispatcher.Register(typeof(T), data => callback.handler((T)data));
            return callback;
        }
    }

    internal static class CallbackDispatcher {
        static readonly List<KeyValuePair<Type, Action<object>>> handlers = new List<KeyValuePair<Type, Action<object>>>();
        static readonly List<object> pending = new List<object>();

        internal static void Register(Type type, Action<object> handler) { handlers.Add(new KeyValuePair<Type, Action<object>>(type, handler)); }
        internal static void Post(object data) { pending.Add(data); }
        internal static void Clear() { handlers.Clear(); pending.Clear(); }

        // Delivers what was posted before this call; what the handlers post waits for the next run.
        internal static void Run() {
            object[] batch = pending.ToArray();
            pending.Clear();
            foreach (object data in batch) {
                foreach (var h in handlers.ToArray()) {
                    if (h.Key != data.GetType()) continue;
                    try { h.Value(data); } catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
