// Stand-in for the Unity engine's object model (not Unity itself): game objects, their components
// and scripts, with no physics and no rendering. Engine.cs runs them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;

    /// <summary>
    /// Clones the original's object with its children and components into the scene; fields that
    /// pointed inside the original point at the clone's counterparts.
    /// </summary>
    public static T Instantiate<T>(T original) where T : Object
    {
        var map = new Dictionary<Object, Object>();
        (original as GameObject ?? (original as Component).gameObject).Clone(map);
        foreach (Object clone in map.Values)
        {
            for (var type = clone.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(clone) is Object value && map.TryGetValue(value, out Object counterpart))
                        field.SetValue(clone, counterpart);
                }
            }
        }
        return (T)map[original];
    }

    /// <summary>
    /// Removes the object, its children and their coroutines at once. Unity instead delays
    /// destruction until after the current update loop.
    /// </summary>
    public static void Destroy(GameObject obj) => Engine.Remove(obj);

    /// <summary>
    /// Includes components on inactive objects, unlike Unity, which leaves those out.
    /// </summary>
    public static T[] FindObjectsOfType<T>() where T : Component
    {
        return Engine.scene.SelectMany(go => go.components.OfType<T>()).ToArray();
    }
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public Transform transform;
    internal readonly List<Component> components = new List<Component>();

    public bool activeSelf { get; private set; } = true;

    public GameObject(string name)
    {
        this.name = name;
        AddComponent<Transform>();
        Engine.scene.Add(this);
    }

    public void SetActive(bool value)
    {
        activeSelf = value;
        if (!value)
            Engine.StopCoroutines(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        if (component is Transform newTransform)
        {
            components.Remove(transform);
            transform = newTransform;
        }
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() where T : Component
    {
        return components.OfType<T>().FirstOrDefault();
    }

    public T[] GetComponents<T>() where T : Component
    {
        return components.OfType<T>().ToArray();
    }

    /// <summary>
    /// Calls the method of that name on each script of this object, as the physics sends collisions.
    /// </summary>
    public void SendMessage(string methodName, object value)
    {
        // A name that no script has is silently ignored here. Unity's default SendMessage instead
        // logs an error when no receiver takes the message.
        foreach (var script in components.OfType<MonoBehaviour>().ToArray())
            script.Call(methodName, value);
    }

    internal GameObject Clone(Dictionary<Object, Object> map)
    {
        var copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
        copy.components.Clear();
        map[this] = copy;
        foreach (Component component in components)
            copy.components.Add(component.Copy(copy, map));
        copy.transform = (Transform)map[transform];
        copy.transform.children = new List<Transform>();
        foreach (Transform child in transform.children)
            child.gameObject.Clone(map).transform.parent = copy.transform;
        return copy;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;

    public T GetComponent<T>() where T : Component
    {
        return gameObject.GetComponent<T>();
    }

    public T GetComponentInChildren<T>() where T : Component
    {
        T found = GetComponent<T>();
        foreach (Transform child in transform.children)
            found ??= child.GetComponentInChildren<T>();
        return found;
    }

    internal Component Copy(GameObject owner, Dictionary<Object, Object> map)
    {
        var copy = (Component)MemberwiseClone();
        copy.gameObject = owner;
        map[this] = copy;
        return copy;
    }
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken;
    internal bool started;

    /// <summary>
    /// Runs the routine at once up to its first yield; the frame loop resumes it from then on.
    /// </summary>
    public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

    public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(routine);

    internal void Call(string methodName, params object[] args)
    {
        GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    }
}

public class Transform : Component
{
    public Vector3 position;
    public Vector3 localScale = Vector3.one;
    internal List<Transform> children = new List<Transform>();
    private Transform parentTransform;

    public Transform parent
    {
        get => parentTransform;
        set
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }
    }
}

public class RectTransform : Transform
{
}
