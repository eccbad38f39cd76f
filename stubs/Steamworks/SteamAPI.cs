// Stand-in for Steamworks.NET's SteamAPI and its callback dispatcher (Callback<T>, CallResult<T>): an in-process Steam client.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        private static readonly Queue<Action> s_Pending = new Queue<Action>();
        internal static readonly List<object> s_Callbacks = new List<object>();
        internal static readonly List<object> s_CallResults = new List<object>();
        private static ulong s_LastCall;

        public static bool Init()
        {
            return true;
        }

        // Not launched through a Steam client here, and none is needed: the app keeps running.
        // Delivers what was posted before this call; what the handlers post waits for the next one.
        public static void RunCallbacks()
        {
            for (int n = s_Pending.Count; n > 0; n--)
            {
                s_Pending.Dequeue()();
            }
        }

        // Ends the client: lobbies, tickets, pending callbacks and registrations go.
        public static void Shutdown()
        {
            s_Pending.Clear();
            s_Callbacks.Clear();
            s_CallResults.Clear();
            SteamMatchmaking.s_Lobbies.Clear();
            SteamFriends.s_Names.Clear();
            SteamUser.s_Tickets.Clear();
            SteamUser.s_MicroTxnAuthorized = false;
        }

        internal static void Post<T>(T data)
        {
            s_Pending.Enqueue(() => Callback<T>.Dispatch(data));
        }

        internal static SteamAPICall_t PostCallResult<T>(T data)
        {
            SteamAPICall_t call = new SteamAPICall_t(++s_LastCall);
            s_Pending.Enqueue(() => CallResult<T>.Dispatch(call, data));
            return call;
        }
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private DispatchDelegate m_Func;

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> callback = new Callback<T> { m_Func = func };
            SteamAPI.s_Callbacks.Add(callback);
            return callback;
        }

        internal static void Dispatch(T data)
        {
            foreach (object o in SteamAPI.s_Callbacks.ToArray())
            {
                (o as Callback<T>)?.m_Func(data);
            }
        }
    }

    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate m_Func;
        private SteamAPICall_t m_hAPICall;

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            CallResult<T> result = new CallResult<T> { m_Func = func };
            SteamAPI.s_CallResults.Add(result);
            return result;
        }

        // Tracks one call at a time: a new Set replaces the call it waited for.
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null)
            {
                m_Func = func;
            }
            m_hAPICall = hAPICall;
        }

        internal static void Dispatch(SteamAPICall_t call, T data)
        {
            foreach (object o in SteamAPI.s_CallResults.ToArray())
            {
                if (o is CallResult<T> result && result.m_hAPICall.m_SteamAPICall == call.m_SteamAPICall)
                {
                    result.m_hAPICall = default(SteamAPICall_t);
                    result.m_Func?.Invoke(data, false);
                }
            }
        }
    }
}
