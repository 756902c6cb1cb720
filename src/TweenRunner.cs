using System.Collections;
using UnityEngine;

/// <summary>
/// A value that a TweenRunner moves from its start to its target over its duration.
/// </summary>
public interface ITweenValue
{
    float Duration { get; }

    void TweenValue(float percentage);

    void Finish();
}

/// <summary>
/// Runs one tween at a time as a coroutine on the MonoBehaviour given to Init; starting a tween
/// stops the one still running.
/// </summary>
public class TweenRunner<T> where T : ITweenValue
{
    private MonoBehaviour coroutineContainer;
    private IEnumerator runningTween;

    public void Init(MonoBehaviour coroutineContainer)
    {
        this.coroutineContainer = coroutineContainer;
    }

    /// <summary>
    /// On an inactive container no coroutine can run, so the tween jumps to its end.
    /// </summary>
    public void StartTween(T tween)
    {
        if (coroutineContainer == null)
        {
            Debug.LogWarning("TweenRunner has no coroutine container, call Init first");
            return;
        }

        StopTween();

        if (!coroutineContainer.gameObject.activeInHierarchy)
        {
            tween.TweenValue(1f);
            tween.Finish();
            return;
        }

        runningTween = Run(tween);
        coroutineContainer.StartCoroutine(runningTween);
    }

    /// <summary>
    /// Stops the running tween where it is; its finish callback is not called.
    /// </summary>
    private void StopTween()
    {
        if (runningTween != null)
        {
            if (coroutineContainer != null)
            {
                coroutineContainer.StopCoroutine(runningTween);
            }
            runningTween = null;
        }
    }

    private IEnumerator Run(T tween)
    {
        float elapsedTime = 0f;
        while (elapsedTime < tween.Duration)
        {
            elapsedTime += Time.deltaTime;
            tween.TweenValue(Mathf.Clamp01(elapsedTime / tween.Duration));
            yield return null;
        }

        runningTween = null;
        tween.TweenValue(1f);
        tween.Finish();
    }
}
