using UnityEngine;

/// <summary>An effect made of the particle systems under it: Play shows and starts them all.</summary>
public class Particle2DSystem : MonoBehaviour
{
    public void Play()
    {
        gameObject.SetActive(true);
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
        {
            ps.Play();
        }
    }

    /// <summary>With clear the effect is hidden at once; without, its particles fade on their own.</summary>
    public void Stop(bool clear = true)
    {
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
        {
            ps.Stop();
        }
        if (clear)
        {
            gameObject.SetActive(false);
        }
    }
}
