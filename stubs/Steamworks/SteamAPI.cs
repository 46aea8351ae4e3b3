// Stand-in for Steamworks.NET's SteamAPI, SteamClient, SteamUtils, Packsize, DllCheck and id types. A plain stand-in:
// no Steam client is here; it plays a client that is logged in, keeping stats and achievements in memory for the run.
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

namespace Steamworks {
    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    public enum EResult { k_EResultOK = 1, k_EResultInvalidParam = 8 }

    public struct AppId_t {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
    }

    // A game id for an app: the app id in the low bits, app type and mod id zero.
    public struct CGameID {
        public ulong m_GameID;
        public CGameID(AppId_t nAppID) { m_GameID = nAppID.m_AppId; }
        public static explicit operator ulong(CGameID id) { return id.m_GameID; }
    }

    public static class SteamAPI {
        internal static bool initialized;

        public static bool Init() { initialized = true; return true; }
        public static void RunCallbacks() { if (initialized) CallbackDispatcher.Run(); }
        public static void Shutdown() {
            initialized = false;
            CallbackDispatcher.Clear();
        }

        // not Steam: forgets everything (no session, no callbacks, no stats or achievements); runs at FrameLoop.Reset.
        public static void Reset() {
            Shutdown();
            SteamUserStats.ClearAll();
        }

        [ModuleInitializer]
        internal static void Hook() { FrameLoop.OnReset += Reset; }
    }

    public static class SteamClient {
        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction) { }
    }

    public static class SteamUtils {
        // The stand-in's client runs as Valve's public test app (480): the game's own id is not in src.
        public static AppId_t GetAppID() { return new AppId_t(480); }
    }

    // The native-library checks: there is no native library, so nothing can mismatch.
    public static class Packsize {
        public static bool Test() { return true; }
    }

    public static class DllCheck {
        public static bool Test() { return true; }
    }
}
