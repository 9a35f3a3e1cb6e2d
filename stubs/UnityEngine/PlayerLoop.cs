// Stand-in for the Unity player's frame loop: Start, Update, coroutines, LateUpdate, OnGUI, end-of-frame destroys.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public const float FrameTime = 1f / 60f;

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, float due)> pendingDestroys = new List<(Object, float)>();

        public static bool QuitRequested { get; internal set; }

        // While a scene loads, objects are active but their scripts wake only when it ends.
        public static bool Loading { get; private set; }

        public static void BeginLoading() { Loading = true; }

        // Wakes every script on an active object (Awake, then OnEnable), in the order given, as a scene load does.
        public static void EndLoading(Func<MonoBehaviour, int> order)
        {
            Loading = false;
            var scripts = gameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var mb in scripts.OrderBy(order).ToList())
            {
                if (mb.destroyed || !mb.gameObject.activeInHierarchy || mb.awoken) continue;
                mb.Wake();
                if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) mb.Message("OnEnable");
            }
        }

        internal static void Register(GameObject go) { gameObjects.Add(go); }
        internal static void Unregister(GameObject go) { gameObjects.Remove(go); }
        internal static void Track(MonoBehaviour mb) { if (!behaviours.Contains(mb)) behaviours.Add(mb); }
        internal static void Untrack(MonoBehaviour mb) { behaviours.Remove(mb); }
        internal static void ScheduleDestroy(Object obj, float due) { pendingDestroys.Add((obj, due)); }

        public static IEnumerable<GameObject> AllGameObjects() { return gameObjects.ToList(); }

        static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        public static void RunFrame()
        {
            long frameStart = clock.ElapsedTicks;
            Time.Advance(FrameTime);

            var snapshot = behaviours.ToList();
            foreach (var mb in snapshot)
                if (!mb.started && Runs(mb)) { mb.started = true; mb.Message("Start"); }
            foreach (var mb in snapshot)
                if (mb.started && Runs(mb)) mb.Message("Update");
            foreach (var c in snapshot.SelectMany(mb => mb.routines).ToList())
                if (!c.WaitsForEndOfFrame && c.Ready) c.Step();
            foreach (var mb in snapshot)
                if (mb.started && Runs(mb)) mb.Message("LateUpdate");
            GUI.Drawn.Clear();
            foreach (var mb in snapshot)
                if (mb.started && Runs(mb)) mb.Message("OnGUI");
            foreach (var c in behaviours.SelectMany(mb => mb.routines).ToList())
                if (c.WaitsForEndOfFrame && c.Ready) c.Step();

            foreach (var d in pendingDestroys.Where(d => d.due <= Time.time).ToList())
            {
                pendingDestroys.Remove(d);
                if (d.obj) d.obj.DestroyNow();
            }
            Input.EndFrame();

            // While a web request is in flight the frame lasts its real 1/60 s, so a wait covers the request's life too.
            long frameTicks = (long)(FrameTime * System.Diagnostics.Stopwatch.Frequency);
            while (WWW.AnyInFlight && clock.ElapsedTicks - frameStart < frameTicks) System.Threading.Thread.Sleep(1);
        }

        // Sends an application message (OnApplicationQuit, OnApplicationPause, OnApplicationFocus) to every script.
        public static void Broadcast(string message, object arg)
        {
            foreach (var mb in behaviours.ToList())
                if (!mb.destroyed) Messages.Invoke(mb, message, arg, arg != null);
        }

        // Empties the world, so a new scene starts from nothing.
        public static void Reset()
        {
            foreach (var go in gameObjects.ToList()) go.destroyed = true;
            gameObjects.Clear();
            behaviours.Clear();
            pendingDestroys.Clear();
            QuitRequested = false;
            Loading = false;
            Time.Reset();
            Input.EndFrame();
        }
    }
}
