// Stand-in for the Unity engine's built-in components (not Unity itself): plain holders that keep
// what the scripts set, so the host can show it. No physics, rendering or audio output.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Camera : Behaviour
{
    public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera");
}

public class Sprite : Object
{
}

public class SpriteRenderer : Component
{
    public Sprite sprite;
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public float gravityScale = 1;
    public RigidbodyConstraints2D constraints;
}

public class Collider2D : Behaviour
{
}

public class SpringJoint2D : Behaviour
{
    public bool autoConfigureDistance = true;
    public Vector2 anchor;
    public float distance;
    public Rigidbody2D connectedBody;
}

public struct ContactPoint2D
{
    public Vector2 point;
}

public class Collision2D
{
    public readonly Collider2D collider;
    public readonly ContactPoint2D[] contacts;

    public Collision2D(Collider2D collider, Vector2 point)
    {
        this.collider = collider;
        contacts = new[] { new ContactPoint2D { point = point } };
    }

    public GameObject gameObject => collider.gameObject;
}

public class ParticleSystem : Component
{
    public int emitted;

    public void Emit(int count) => emitted += Math.Max(count, 0);
}

public class Animator : Behaviour
{
    private Dictionary<string, object> values;

    /// <summary>
    /// Made on first use, so that clones of a prefab never share it.
    /// </summary>
    public Dictionary<string, object> parameters => values ??= new Dictionary<string, object>();

    public void SetBool(string name, bool value) => parameters[name] = value;

    public void SetFloat(string name, float value) => parameters[name] = value;
}

public class Mesh : Object
{
    public Vector3[] vertices;
    public int[] triangles;
    public Vector2[] uv;

    public void RecalculateNormals()
    {
    }
}

public class MeshFilter : Component
{
    public Mesh mesh;
}

public class AudioClip : Object
{
}

public class AudioSource : Behaviour
{
    public float pitch = 1;

    /// <summary>
    /// Stands in for the speaker: prints what would be heard.
    /// </summary>
    public void PlayOneShot(AudioClip clip, float volume)
    {
        Console.WriteLine($"sound {clip.name} volume {volume:0.00} pitch {pitch:0.00}");
    }
}
