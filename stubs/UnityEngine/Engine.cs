// Stand-in for the Unity engine (not Unity itself): the player loop, coroutines, end-of-frame Destroy, scene
// loading, Time and PlayerPrefs. Engine is the stand-in's own door for the start and the tests: it registers
// scenes by index and name, runs frames on a given time step and sets serialized fields as a scene load does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<Object> destroyQueue = new();
        static readonly List<(string name, Action build)> scenes = new();
        static readonly List<Routine> routines = new();
        internal static bool loading;
        static int frame, pendingScene = -1;
        static (int scene, AsyncOperation operation)? asyncLoad;
        internal static int activeScene = -1;

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public int frame;
        }

        // The live objects of the loaded scenes, prefabs left out.
        public static IEnumerable<GameObject> Objects => objects.Where(g => g && g.inScene).ToList();

        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        // An object outside every scene, as a prefab asset is: it is only instantiated.
        public static GameObject Prefab(string name) => new(name) { prefab = true };

        // Sets a serialized field, as loading a scene does before Awake.
        public static T Set<T>(this T target, string field, object value) where T : Object
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
            return target;
        }

        // Forgets every object, scene, routine and PlayerPrefs entry, as a new run of the app.
        public static void Reset()
        {
            objects.ForEach(g => g.destroyed = true);
            objects.Clear();
            scenes.Clear();
            routines.Clear();
            destroyQueue.Clear();
            PlayerPrefs.DeleteAll();
            (pendingScene, asyncLoad, activeScene, Time.time) = (-1, null, -1, 0);
        }

        public static void Step(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var behaviours = Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var behaviour in behaviours.Where(b => b.awoken && !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (var behaviour in behaviours.Where(b => b.started && b))
                Call(behaviour, "Update");
            if (asyncLoad is var (scene, operation))
            {
                // Progress rises by a fixed 0.45 per frame, not with real loading as in Unity:
                // after LoadSceneAsync it is 0.45 after the first Step and 0.9 after the second,
                // and the end of that second frame builds the scene and sets isDone.
                operation.progress = Math.Min(operation.progress + .45f, .9f);
                if (operation.progress >= .9f)
                    pendingScene = scene;
            }
            foreach (var routine in routines.ToList())
            {
                if (!routine.owner || !routine.owner.gameObject.activeInHierarchy)
                    routines.Remove(routine);
                else if (routine.frame < frame && !(routine.steps.Current is YieldInstruction wait && wait.keepWaiting))
                {
                    routines.Remove(routine);
                    Resume(routine);
                }
            }
            EndOfFrame();
        }

        // Runs frames of deltaTime until the given time has passed.
        public static void Run(float seconds, float deltaTime = 1 / 60f)
        {
            for (var end = Time.time + seconds; Time.time < end;)
                Step(deltaTime);
        }

        static void EndOfFrame()
        {
            foreach (var obj in destroyQueue.ToList())
                Kill(obj);
            destroyQueue.Clear();
            if (pendingScene < 0)
                return;
            var scene = pendingScene;
            pendingScene = -1;
            foreach (var root in objects.Where(g => g.transform.parent == null && !g.persistent).ToList())
                Kill(root);
            loading = true;
            try
            {
                scenes[scene].build();
            }
            finally
            {
                loading = false;
            }
            activeScene = scene;
            foreach (var root in objects.Where(g => g.transform.parent == null).ToList())
                root.AwakeTree();
            if (asyncLoad?.operation is { } operation)
                (operation.progress, operation.isDone, asyncLoad) = (1, true, null);
        }

        static void Kill(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                foreach (var child in gameObject.transform.children.ToList())
                    Kill(child.gameObject);
                gameObject.components.ForEach(c => c.destroyed = true);
                gameObject.transform.parent?.children.Remove(gameObject.transform);
                objects.Remove(gameObject);
            }
            else if (obj is Component component)
                component.gameObject.components.Remove(component);
            obj.destroyed = true;
        }

        internal static void Resume(Routine routine)
        {
            try
            {
                if (!routine.steps.MoveNext())
                    return;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return;
            }
            routine.frame = frame;
            routines.Add(routine);
        }

        // Unity logs what a script throws and goes on.
        internal static void Call(MonoBehaviour behaviour, string method)
        {
            try
            {
                behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);
        internal static string SceneName(int index) => index < 0 ? null : scenes[index].name;

        internal static AsyncOperation Load(int scene, bool async)
        {
            if (!async)
            {
                pendingScene = scene;
                return null;
            }
            var operation = new AsyncOperation();
            asyncLoad = (scene, operation);
            return operation;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public class YieldInstruction
    {
        internal virtual bool keepWaiting => false;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        readonly float until;
        public WaitForSeconds(float seconds) => until = Time.time + seconds;
        internal override bool keepWaiting => Time.time < until;
    }

    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        internal override bool keepWaiting => !isDone;
    }

    // Strings kept for the run.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> strings = new();
        public static string GetString(string key) => strings.GetValueOrDefault(key, "");
        public static void SetString(string key, string value) => strings[key] = value;
        public static void DeleteAll() => strings.Clear();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    // Scenes are the ones registered with Engine.AddScene; a load happens at the end of the frame.
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.Load(sceneBuildIndex, false);
        /// <summary>
        /// A name that is not registered gives index -1, which leaves nothing pending, so the call
        /// does nothing and logs nothing, whereas Unity logs an error that the scene can't be
        /// loaded.
        /// </summary>
        public static void LoadScene(string sceneName) => LoadScene(Engine.SceneIndex(sceneName));
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Engine.Load(sceneBuildIndex, true);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(Engine.SceneIndex(sceneName));
        /// <summary>
        /// Before any load, this gives buildIndex -1 and a null name, unlike Unity, where a running
        /// player always has an active scene.
        /// </summary>
        public static Scene GetActiveScene() => new() { buildIndex = Engine.activeScene, name = Engine.SceneName(Engine.activeScene) };
    }
}
