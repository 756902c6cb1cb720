using System;
using UnityEngine;

/// <summary>
/// Tweens a float from startFloat to targetFloat over duration seconds; run by a TweenRunner.
/// </summary>
public class FloatTween : ITweenValue
{
    public float startFloat;
    public float targetFloat;
    public float duration;

    private Action<float> onChanged;
    private Action onFinish;

    float ITweenValue.Duration
    {
        get { return duration; }
    }

    /// <summary>
    /// Called every step with the current value, and with targetFloat at the end.
    /// </summary>
    public void AddOnChangedCallback(Action<float> callback)
    {
        onChanged += callback;
    }

    /// <summary>
    /// Called once when the tween has reached targetFloat.
    /// </summary>
    public void AddOnFinishCallback(Action callback)
    {
        onFinish += callback;
    }

    void ITweenValue.TweenValue(float percentage)
    {
        if (onChanged != null)
        {
            onChanged(Mathf.Lerp(startFloat, targetFloat, percentage));
        }
    }

    void ITweenValue.Finish()
    {
        if (onFinish != null)
        {
            onFinish();
        }
    }
}

/// <summary>
/// Ready-made float tweens from 0 to 1 and from 1 to 0.
/// </summary>
public static class TweenExtensions
{
    public static FloatTween GetTween01(float duration, Action<float> onChanged)
    {
        return GetTween(0f, 1f, duration, onChanged);
    }

    public static FloatTween GetTween10(float duration, Action<float> onChanged)
    {
        return GetTween(1f, 0f, duration, onChanged);
    }

    private static FloatTween GetTween(float startFloat, float targetFloat, float duration, Action<float> onChanged)
    {
        FloatTween tween = new FloatTween { startFloat = startFloat, targetFloat = targetFloat, duration = duration };
        tween.AddOnChangedCallback(onChanged);
        return tween;
    }
}
