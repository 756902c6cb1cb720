using System.Collections;
using UnityEngine;

/// <summary>
/// The letter that flies out of the letter box. LetterBox.InitLetter puts it at the box and starts
/// its flight to the resting place (StartLetter); while it flies it takes no touches. The letter
/// box shows the letter's HeartParticle at the active character when the letter arrives.
/// </summary>
public class Letter : Element
{
    [Tooltip("hearts the letter box shows at the active character (LetterBox.SetParticle)")]
    public ParticleSystem HeartParticle;

    private IEnumerator flight;

    /// <summary>
    /// Flies the letter in duration seconds from where it is now straight to startPos. The curve
    /// gives the height over the flight (time 0..1), so the arc follows the graph of the box's
    /// animation; its value times additionalMaxHeight is added on top of the straight line. The
    /// letter takes touches again once it has landed. A new call starts a new flight from where
    /// the letter is.
    /// </summary>
    public void StartLetter(float duration, float additionalMaxHeight, Vector3 startPos, AnimationCurve curve)
    {
        if (flight != null)
        {
            StopCoroutine(flight);
        }
        flight = FlyCoroutine(duration, additionalMaxHeight, startPos, curve);
        StartCoroutine(flight);
    }

    private IEnumerator FlyCoroutine(float duration, float additionalMaxHeight, Vector3 target, AnimationCurve curve)
    {
        DisableInput = true;
        Vector3 from = transform.position;
        float time = 0f;
        while (time < duration)
        {
            float t = time / duration;
            float height = curve != null ? curve.Evaluate(t) * additionalMaxHeight : 0f;
            transform.position = Vector3.Lerp(from, target, t) + new Vector3(0f, height, 0f);
            yield return null;
            time += Time.deltaTime;
        }
        transform.position = target;
        flight = null;
        DisableInput = false;
    }
}
