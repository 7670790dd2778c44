// Replacement for DOTween (DG.Tweening): tweens and sequences that run over the engine's game time,
// all of them linear.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening;

public enum Ease
{
    Linear
}

public class Tween
{
    internal float Duration, Delay, Elapsed;
    internal bool Nested;
    // Reads the start value and gives the setter of the progress.
    internal Func<Action<float>> Begin;
    private Action<float> _apply;
    private Action _onComplete;

    internal Tween() => Host.Run(dt => !Nested && Step(dt));

    public Tween SetEase(Ease ease) => this;

    public Tween SetDelay(float delay)
    {
        Delay = delay;
        return this;
    }

    public Tween OnComplete(Action action)
    {
        _onComplete = action;
        return this;
    }

    internal bool Step(float dt)
    {
        if ((Elapsed += dt) < Delay || Play(dt))
        {
            return true;
        }

        _onComplete?.Invoke();
        return false;
    }

    protected virtual bool Play(float dt)
    {
        _apply = _apply ?? Begin();
        float t = Math.Min((Elapsed - Delay) / Duration, 1);
        _apply(t);
        return t < 1;
    }
}

// Waits its delay, then plays each appended tween in turn.
public class Sequence : Tween
{
    private readonly List<Tween> _tweens = new List<Tween>();

    public Sequence Append(Tween tween)
    {
        tween.Nested = true;
        _tweens.Add(tween);
        return this;
    }

    protected override bool Play(float dt)
    {
        if (_tweens.Count > 0 && !_tweens[0].Step(dt))
        {
            _tweens.RemoveAt(0);
        }

        return _tweens.Count > 0;
    }
}

public static class DOTween
{
    public static Sequence Sequence() => new Sequence();
}

public static class ShortcutExtensions
{
    private static Tween To(Func<Vector3> getter, Action<Vector3> setter, Func<Vector3, float, Vector3> at, float duration)
    {
        return new Tween { Duration = duration, Begin = () =>
        {
            Vector3 start = getter();
            return t => setter(at(start, t));
        } };
    }

    private static Func<Vector3, float, Vector3> Towards(Vector3 end) => (start, t) => start + (end - start) * t;

    public static Tween DOMove(this Transform target, Vector3 endValue, float duration) =>
        To(() => target.position, v => target.position = v, Towards(endValue), duration);

    public static Tween DOScale(this Transform target, Vector3 endValue, float duration) =>
        To(() => target.localScale, v => target.localScale = v, Towards(endValue), duration);

    public static Tween DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
        To(() => target.anchoredPosition, v => target.anchoredPosition = v, Towards(endValue), duration);

    public static Tween DOSizeDelta(this RectTransform target, Vector2 endValue, float duration) =>
        To(() => target.sizeDelta, v => target.sizeDelta = v, Towards(endValue), duration);

    /// <summary>
    /// Elasticity is ignored in this stub. DOTween uses it to set how far the punch swings back
    /// past the start position.
    /// </summary>
    public static Tween DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity) =>
        To(() => target.position, v => target.position = v, (start, t) => start + punch * ((float)Math.Sin(t * vibrato * Math.PI) * (1 - t)), duration);
}
