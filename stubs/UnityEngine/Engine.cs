// Stand-in for the Unity engine's player loop (not Unity itself): the host steps the frames,
// presses the keys and sends the collisions that the engine and its physics would.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public static class Engine
{
    internal static readonly List<GameObject> scene = new List<GameObject>();
    private static readonly List<Routine> routines = new List<Routine>();
    private static int frameCount;

    private class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator body;
        public int frame;
        public float wait;
    }

    /// <summary>
    /// Empties the scene, as loading a new one does.
    /// </summary>
    public static void Reset()
    {
        scene.Clear();
        routines.Clear();
        Input.Clear();
    }

    /// <summary>
    /// Takes an object out of the scene's loop to serve as a prefab.
    /// </summary>
    public static GameObject MakePrefab(GameObject template)
    {
        Remove(template);
        return template;
    }

    /// <summary>
    /// One frame: every pending Awake, then Start before a script's first Update, then Update,
    /// then the coroutines in the order they were started.
    /// </summary>
    public static void Step(float deltaTime)
    {
        frameCount++;
        Time.deltaTime = deltaTime;
        Input.NextFrame();
        foreach (var script in Scripts().Where(s => !s.awoken))
        {
            script.awoken = true;
            script.Call("Awake");
        }
        foreach (var script in Scripts().Where(s => s.awoken && !s.started && s.enabled))
        {
            script.started = true;
            script.Call("Start");
        }
        foreach (var script in Scripts().Where(s => s.started))
        {
            if (IsRunning(script))
                script.Call("Update");
        }
        foreach (var routine in routines.ToArray())
        {
            if (routines.Contains(routine) && routine.frame < frameCount && (routine.wait -= deltaTime) <= 0)
                Advance(routine);
        }
    }

    internal static bool IsRunning(MonoBehaviour script)
    {
        return script.enabled && script.gameObject.activeSelf && scene.Contains(script.gameObject);
    }

    private static List<MonoBehaviour> Scripts()
    {
        return scene.Where(go => go.activeSelf).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
    }

    internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
    {
        var routine = new Routine { owner = owner, body = body };
        routines.Add(routine);
        Advance(routine);
    }

    internal static void StopCoroutine(IEnumerator body) => routines.RemoveAll(r => r.body == body);

    internal static void StopCoroutines(GameObject owner) => routines.RemoveAll(r => r.owner.gameObject == owner);

    private static void Advance(Routine routine)
    {
        if (!routine.body.MoveNext())
        {
            routines.Remove(routine);
            return;
        }
        routine.frame = frameCount;
        routine.wait = routine.body.Current is WaitForSeconds delay ? delay.seconds : 0;
    }

    internal static void Remove(GameObject obj)
    {
        scene.Remove(obj);
        StopCoroutines(obj);
        foreach (Transform child in obj.transform.children)
            Remove(child.gameObject);
    }
}

public class WaitForSeconds
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public static class Time
{
    public static float deltaTime { get; internal set; }
}

public static class Input
{
    private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
    private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
    private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

    public static bool anyKey => held.Count > 0;

    public static bool GetKey(KeyCode key) => held.Contains(key);

    /// <summary>
    /// True in the first frame after the key went down only.
    /// </summary>
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);

    public static void Press(KeyCode key)
    {
        if (held.Add(key))
            pressed.Add(key);
    }

    public static void Release(KeyCode key) => held.Remove(key);

    internal static void NextFrame()
    {
        down.Clear();
        down.UnionWith(pressed);
        pressed.Clear();
    }

    internal static void Clear()
    {
        held.Clear();
        pressed.Clear();
        down.Clear();
    }
}
