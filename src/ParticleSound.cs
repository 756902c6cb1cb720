/*
 * Plays a sound when a particle is about to die. Every 0.1 seconds a coroutine reads the live
 * particles and calls PlayAudio for each one with less than 0.1 seconds of lifetime left.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ParticleSound : MonoBehaviour
{
    public PlayAudio playAudio;
    public ParticleSystem particleSystemToUse;
    private float timeDelay = 0f;

    private ParticleSystem.Particle[] m_particles;
    private List<int> killedParticles = new List<int>();

    // Start is called before the first frame update
    void Start()
    {
        // Without both references no polling starts at all.
        if (particleSystemToUse == null)
        {
            Debug.LogWarning("ParticleSound failed, particleSystemToUse is null ");
            return;
        }

        if (playAudio == null)
        {
            Debug.LogWarning("ParticleSound failed, playAudio is null ");
            return;
        }

        StartCoroutine("PlayCoroutine");

    }

    System.Collections.IEnumerator PlayCoroutine()
    {


        yield return new WaitForSeconds(0.1f);


        // The buffer is grown to the system's maxParticles so GetParticles can fill in every live
        // particle.
        if (m_particles == null || m_particles.Length < particleSystemToUse.main.maxParticles)
        {
            m_particles = new ParticleSystem.Particle[particleSystemToUse.main.maxParticles];
        }

        int count = particleSystemToUse.GetParticles(m_particles);


        for (int id = 0; id < count; id++)
        {
            ParticleSystem.Particle particle = m_particles[id];
            // Indices are blocked after playing: a particle at index 3 with 0.05 s left sounds
            // once, and index 3 then stays silent for 7 seconds.
            if (!killedParticles.Contains(id) && particle.remainingLifetime > 0 && particle.remainingLifetime < 0.1f)
            {
                killedParticles.Add(id);
                playAudio.AudioPlay();
                StartCoroutine(ResetKillableCoroutine(id));
            }
        }


        // Each pass starts the next one before it ends, which keeps the polling going.
        StartCoroutine("PlayCoroutine");
    }

    System.Collections.IEnumerator ResetKillableCoroutine(int idToKill)
    {
        yield return new WaitForSeconds(7);
        killedParticles.Remove(idToKill);
    }


}
