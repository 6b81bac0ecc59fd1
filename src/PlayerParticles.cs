using UnityEngine;

/// <summary>
/// The particles of a vehicle: the nitro of an impulse and the others.
/// </summary>
public class PlayerParticles : MonoBehaviour
{
    public ParticleSystem nitro;
    public ParticleSystem[] others;

    public void PlayNitro()
    {
        nitro.Play();
    }

    public void PauseNitro()
    {
        if (nitro.isPlaying)
        {
            nitro.Pause();
        }
    }

    public void ResumeNitro()
    {
        // Only a nitro that the pause caught is played again.
        if (nitro.isPaused)
        {
            nitro.Play();
        }
    }

    public void DisableAll()
    {
        nitro.Stop();
        for (int i = 0; i < others.Length; i++)
        {
            others[i].Stop();
        }
    }
}
