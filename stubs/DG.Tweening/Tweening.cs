// Small working replacement of DOTween (DG.Tweening), written from the scripts' calls: tweens a
// transform's position or scale, or shakes a camera, over the frames that the engine stand-in steps.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening;

public enum Ease
{
    Linear, OutCirc, OutBack, InBack
}

public static class ShortcutExtensions
{
    public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
    {
        return new Tweener(() => target.position, v => target.position = v, endValue, duration, null);
    }

    public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
    {
        return new Tweener(() => target.localScale, v => target.localScale = v, endValue, duration, null);
    }

    /// <summary>
    /// Shakes in the x-y plane around where the camera was, vibrato times over the duration, each
    /// new direction turning back within randomness degrees; ends where it started.
    /// </summary>
    public static Tweener DOShakePosition(this Camera target, float duration, float strength, int vibrato, float randomness, bool fadeOut)
    {
        var random = new System.Random();
        double angle = random.NextDouble() * 2 * Math.PI;
        int shake = -1;
        Func<float, Vector3> offset = t =>
        {
            if (t >= 1)
                return Vector3.zero;
            if ((int)(t * vibrato) != shake)
            {
                shake = (int)(t * vibrato);
                angle += Math.PI + (random.NextDouble() * 2 - 1) * randomness * Math.PI / 180;
            }
            float length = strength * (fadeOut ? 1 - t : 1);
            return new Vector3((float)Math.Cos(angle) * length, (float)Math.Sin(angle) * length);
        };
        Transform transform = target.transform;
        return new Tweener(() => transform.position, v => transform.position = v, Vector3.zero, duration, offset);
    }
}

public class Tweener
{
    private readonly Func<Vector3> getter;
    private readonly Action<Vector3> setter;
    private readonly float duration;
    private readonly Func<float, Vector3> offset;
    private Vector3? startValue;
    private Vector3 endValue;
    private Ease ease;
    private float delay;
    private float elapsed;

    internal Tweener(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, Func<float, Vector3> offset)
    {
        this.getter = getter;
        this.setter = setter;
        this.endValue = endValue;
        this.duration = duration;
        this.offset = offset;
        TweenRunner.Add(this);
    }

    public Tweener SetEase(Ease ease)
    {
        this.ease = ease;
        return this;
    }

    public Tweener SetDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    /// <summary>
    /// Sets the given value at once and tweens back to the value the target had.
    /// </summary>
    public Tweener From()
    {
        Vector3 fromValue = endValue;
        endValue = getter();
        setter(fromValue);
        return this;
    }

    /// <summary>
    /// Advances by one frame; the start value is taken when the delay ends. False once done.
    /// </summary>
    internal bool Step(float deltaTime)
    {
        if ((delay -= deltaTime) > 0)
            return true;
        Vector3 start = startValue ??= getter();
        elapsed += deltaTime;
        float t = Math.Min(elapsed / duration, 1);
        setter(offset != null ? start + offset(t) : start + (endValue - start) * Eased(t));
        return t < 1;
    }

    private float Eased(float t)
    {
        const float overshoot = 1.70158f;
        switch (ease)
        {
            case Ease.OutCirc:
                return MathF.Sqrt(1 - (t - 1) * (t - 1));
            case Ease.OutBack:
                return 1 + (overshoot + 1) * MathF.Pow(t - 1, 3) + overshoot * (t - 1) * (t - 1);
            case Ease.InBack:
                return (overshoot + 1) * t * t * t - overshoot * t * t;
            default:
                return t;
        }
    }
}

/// <summary>
/// The object of its own from which the tweens are stepped each frame.
/// </summary>
internal class TweenRunner : MonoBehaviour
{
    private static TweenRunner instance;
    private readonly List<Tweener> tweens = new List<Tweener>();

    internal static void Add(Tweener tween)
    {
        if (instance == null || !Engine.IsRunning(instance))
            instance = new GameObject("DOTween").AddComponent<TweenRunner>();
        instance.tweens.Add(tween);
    }

    private void Update() => tweens.RemoveAll(tween => !tween.Step(Time.deltaTime));
}
