using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the host's part that a Unity scene, its physics and the player would: builds the scene's
/// objects with the game's own classes, steps the frames, presses keys and sends the collisions.
/// Sprites and audio clips are blank placeholders that carry a name.
/// </summary>
public class Scene
{
    /// <summary>
    /// Seconds per simulated frame; Wait turns a duration into a whole number of frames of this
    /// length.
    /// </summary>
    public const float frameTime = 1 / 60f;

    public readonly Camera camera;
    public readonly Image logo;
    public readonly Text anyKey;
    public readonly Text scoreOrange;
    public readonly Text scoreBlue;
    public readonly Image winScreen;
    public readonly GameObject ball;
    public readonly WaveGround waveground;

    public Scene()
    {
        // Must run before any GameObject is made, because each GameObject constructor adds itself
        // to the engine's static scene. Without it, a second Scene would share objects, coroutines
        // and held keys with the first.
        Engine.Reset();
        camera = Add<Camera>("Main Camera");
        // Set before any frame runs, since Camera.main looks the camera up by this tag.
        camera.gameObject.tag = "MainCamera";
        camera.gameObject.AddComponent<CameraMovement>();

        var menu = Add<UIMainMenu>("Main Menu");
        // Set writes private fields by name. A name the target type lacks makes GetField return
        // null, and the call then throws NullReferenceException.
        Set(menu, "logo", logo = Logo("Logo"));
        Set(menu, "logotype", Logo("Logotype"));
        Set(menu, "anyKey", anyKey = AddUI<Text>("Any Key"));
        anyKey.color = new Color(0.6f, 0.6f, 0.6f, 1);

        var scoreBoard = AddUI<UIScoreBoard>("Score Board");
        Set(scoreBoard, "scoreOrange", scoreOrange = AddUI<Text>("Score Orange"));
        Set(scoreBoard, "scoreBlue", scoreBlue = AddUI<Text>("Score Blue"));

        winScreen = AddUI<Image>("Win Screen");
        // Starts inactive, so Show prints "banner hidden" until the game activates it.
        winScreen.gameObject.SetActive(false);

        var gameplay = Add<GameplayManager>("Gameplay");
        // Character and Ground return prefabs already taken out of the scene, so no frame updates
        // them and Characters and Grounds do not count them.
        gameplay.charTemplate = Character();
        gameplay.groundTemplate = Ground();
        gameplay.ball = ball = Ball();
        gameplay.winScreen = winScreen;
        gameplay.winBlue = Blank<Sprite>("winBlue");
        gameplay.winOrange = Blank<Sprite>("winOrange");
        gameplay.waveground = waveground = Add<WaveGround>("Wave Ground");
        // The filter starts with no mesh; Show treats that as zero vertices.
        waveground.gameObject.AddComponent<MeshFilter>();

        var sfx = Add<AudioSource>("SFX").gameObject.AddComponent<SFXManager>();
        // One blank clip per SFX value, named after it, in declaration order. So clips[(int)sfx]
        // in SFXManager.Play is the clip of that name, and the printed sound line shows that name.
        Set(sfx, "clips", Enum.GetNames(typeof(SFX)).Select(Blank<AudioClip>).ToArray());
    }

    private static T Add<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

    private static T AddUI<T>(string name) where T : Component, new()
    {
        var go = new GameObject(name);
        // Adding a RectTransform replaces the plain Transform the GameObject constructor gave, so
        // the object still has exactly one transform.
        go.AddComponent<RectTransform>();
        return go.AddComponent<T>();
    }

    private static T Blank<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };

    /// <summary>
    /// Sets a private serialized field, as Unity's loader does.
    /// </summary>
    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    private static Image Logo(string name)
    {
        var image = AddUI<Image>(name);
        image.sprite = Blank<Sprite>(name);
        image.gameObject.AddComponent<Shadow>().effectColor = new Color(0, 0, 0, 0.5f);
        return image;
    }

    /// <summary>
    /// The sprite renderer and animator sit on a child named Sprite, and the particle system on a
    /// child named Splatter. Parenting puts them in the view's children, which is what Instantiate
    /// clones and GetComponentInChildren searches.
    /// </summary>
    private static CharacterView Character()
    {
        var view = Add<CharacterView>("Character");
        view.gameObject.AddComponent<Rigidbody2D>();
        view.gameObject.AddComponent<Collider2D>();
        view.charBlueSprite = Blank<Sprite>("charBlue");
        view.charOrangeSprite = Blank<Sprite>("charOrange");
        var sprite = Add<SpriteRenderer>("Sprite");
        sprite.gameObject.AddComponent<Animator>();
        sprite.transform.parent = view.transform;
        var splatter = Add<ParticleSystem>("Splatter");
        splatter.transform.parent = view.transform;
        Set(view, "splatterPS", splatter);
        Engine.MakePrefab(view.gameObject);
        return view;
    }

    private static GameObject Ground()
    {
        var ground = Add<Rigidbody2D>("Ground").gameObject;
        ground.tag = "Ground";
        ground.AddComponent<Collider2D>();
        // Two springs, told apart only by the order they were added; GetComponents returns them in
        // that order.
        ground.AddComponent<SpringJoint2D>();
        ground.AddComponent<SpringJoint2D>();
        return Engine.MakePrefab(ground);
    }

    private static GameObject Ball()
    {
        var ball = Add<Ball>("Ball");
        ball.ballBlue = Blank<Sprite>("ballBlue");
        ball.ballOrange = Blank<Sprite>("ballOrange");
        ball.gameObject.AddComponent<SpriteRenderer>().sprite = ball.ballBlue;
        ball.gameObject.AddComponent<Rigidbody2D>();
        ball.gameObject.AddComponent<Collider2D>();
        ball.transform.position = new Vector3(0, 4);
        return ball.gameObject;
    }

    public void Wait(float seconds)
    {
        // Rounds to whole frames: Wait(0.5f) is 30 frames, Wait(1.2f) is 72, and anything under
        // half a frame runs none.
        for (int frames = (int)Math.Round(seconds / frameTime); frames > 0; frames--)
            Engine.Step(frameTime);
    }

    /// <summary>
    /// The characters, counted from the left.
    /// </summary>
    public CharacterView[] Characters()
    {
        // FindObjectsOfType sees only objects in the engine's scene list, so the prefab is left
        // out; sorting by x makes 1 the leftmost character.
        return UnityEngine.Object.FindObjectsOfType<CharacterView>().OrderBy(c => c.transform.position.x).ToArray();
    }

    public Rigidbody2D[] Grounds()
    {
        // In scene order, not sorted by position.
        return UnityEngine.Object.FindObjectsOfType<Rigidbody2D>().Where(body => body.tag == "Ground").ToArray();
    }

    /// <summary>
    /// The physics' part: character n, from 1, touches the ground segment under it (contact point
    /// below the character) or the ball (contact point at the ball).
    /// </summary>
    public void Hit(int n, bool isBall, string message = "OnCollisionEnter2D")
    {
        CharacterView[] characters = Characters();
        if (n < 1 || n > characters.Length)
            throw new ArgumentException($"no character {n}");
        // For a ground contact, the target is the segment nearest in x, with the first in scene
        // order winning a tie, and the contact point is half a unit below the character's centre.
        // For a character at x -7.5 and segments every 0.5 from -10, that is the segment at -7.5.
        Vector3 at = characters[n - 1].transform.position;
        Collision2D collision = isBall
            ? new Collision2D(ball.GetComponent<Collider2D>(), ball.transform.position)
            : new Collision2D(Grounds().OrderBy(g => Math.Abs(g.transform.position.x - at.x)).First().GetComponent<Collider2D>(), new Vector2(at.x, at.y - 0.5f));
        // Goes to every script on the character that has a method of that name, such as
        // OnCollisionStay2D instead of the default.
        characters[n - 1].gameObject.SendMessage(message, collision);
    }

    public void Run(string line)
    {
        // Repeated spaces give no empty words. A blank line has no first word, so it hits case
        // null and does nothing.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case null:
                    break;
                case "press":
                    Input.Press(Key(words[1]));
                    break;
                case "release":
                    Input.Release(Key(words[1]));
                    break;
                case "wait":
                    Wait(Number(words[1]));
                    break;
                // A hit with the wrong word count, or with a target other than ground or ball,
                // falls to default and is reported as unknown.
                case "hit" when words.Length == 3 && (words[2] == "ground" || words[2] == "ball"):
                    Hit(int.Parse(words[1]), words[2] == "ball");
                    break;
                case "ball":
                    // z is left at 0.
                    ball.transform.position = new Vector3(Number(words[1]), Number(words[2]));
                    break;
                case "show":
                    Show();
                    break;
                default:
                    Console.WriteLine($"unknown command: {line}");
                    break;
            }
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
        {
            Console.WriteLine($"cannot do \"{line}\": {e.Message}");
        }
    }

    private static KeyCode Key(string name)
    {
        // Only exact names of the KeyCode enum are accepted. IsDefined with a string matches names
        // case-sensitively, so "a" or "1" is rejected.
        return Enum.IsDefined(typeof(KeyCode), name) ? Enum.Parse<KeyCode>(name) : throw new ArgumentException($"no key {name}");
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same under any system locale.
    /// </summary>
    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>
    /// Prints what the screen would show.
    /// </summary>
    public void Show()
    {
        Console.WriteLine($"camera {camera.transform.position}");
        Console.WriteLine($"menu: logo alpha {logo.color.a:0.00}, prompt alpha {anyKey.color.a:0.00}");
        Console.WriteLine($"score: orange {scoreOrange.text} blue {scoreBlue.text}");
        Console.WriteLine(winScreen.gameObject.activeSelf ? $"banner {winScreen.sprite.name}" : "banner hidden");
        Console.WriteLine($"ball {(ball.activeSelf ? "shown" : "hidden")} at {ball.transform.position}, {ball.GetComponent<SpriteRenderer>().sprite.name}");
        int n = 1;
        foreach (CharacterView character in Characters())
        {
            // The animator lives on the child Sprite object. GetValueOrDefault prints an empty
            // value for a parameter the game has not set yet.
            var animator = character.GetComponentInChildren<Animator>().parameters;
            var body = character.GetComponent<Rigidbody2D>();
            // The velocity is cast to Vector3 so it prints with Vector3's two-decimal ToString;
            // Vector2 has no such override.
            Console.WriteLine($"character {n++} at {character.transform.position}, {character.GetComponentInChildren<SpriteRenderer>().sprite.name}, grounded {animator.GetValueOrDefault("grounded")} "
                + $"charge {animator.GetValueOrDefault("charge")} ySpeed {animator.GetValueOrDefault("ySpeed"):0.00}, velocity {(Vector3)body.velocity}, gravity {body.gravityScale:0.00}");
        }
        Vector3[] vertices = waveground.GetComponent<MeshFilter>().mesh?.vertices ?? new Vector3[0];
        // Takes the even-indexed vertices and prints the y of the first four; with no mesh the
        // list is empty.
        var tops = vertices.Where((vertex, i) => i % 2 == 0).Take(4).Select(vertex => vertex.y.ToString("0.00"));
        Console.WriteLine($"ground: {Grounds().Length} segments, mesh {vertices.Length} vertices, tops {string.Join(" ", tops)}");
    }
}
