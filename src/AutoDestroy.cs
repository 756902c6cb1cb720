using UnityEngine;

/// <summary>
/// Sits on particle prefabs that are spawned and then forgotten: the object destroys itself when
/// its lifetime is over, or at once through KillNow (the bathtub clears its effects that way when
/// the level is cleaned up).
/// </summary>
public class AutoDestroy : MonoBehaviour
{
    [Tooltip("seconds until the object destroys itself, 0 = once the ParticleSystem on it has played (duration plus particle lifetime); a looping one stays until KillNow")]
    public float LifeTime = 0f;

    void Start()
    {
        float lifeTime = LifeTime;
        if (lifeTime <= 0f)
        {
            ParticleSystem particle = GetComponent<ParticleSystem>();
            // Without a lifetime of its own a looping or missing particle system gives no end,
            // so the object waits for KillNow.
            if (particle == null || particle.main.loop)
            {
                return;
            }
            lifeTime = particle.main.duration + particle.main.startLifetime.constant;
        }
        Destroy(gameObject, lifeTime);
    }

    /// <summary>
    /// Destroys the object now, without waiting for its lifetime.
    /// </summary>
    public void KillNow()
    {
        Destroy(gameObject);
    }
}
