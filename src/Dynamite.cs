/*
 * Plays the explosion particles and sound at random moments. It rolls once per sixtieth of a
 * second of accumulated frame time, so the rate does not depend on frame rate; a 0.05 s frame runs
 * three rolls.
 */
using UnityEngine;

public class Dynamite : MonoBehaviour
{
    [Header("References")]
    [SerializeField]
    private ParticleSystem explosion;
    [SerializeField]
    private AudioSource explosionSound;
    private float counter = 0;
    private const float threshold = 0.016666668F;

    [Header("Config")]
    [SerializeField]
    [Range(0, 1)]
    private float fireChance = 0.1F;

    void Update()
    {
        counter += Time.deltaTime;

        while (counter > threshold)
        {
            counter -= threshold;
            // The roll is out of 100, so fireChance is a percentage per step: 0.1 gives 60 × 0.001
            // = 0.06 explosions a second on average.
            if (Random.Range(0f, 100f) < fireChance)
            {
                explosion.Play();
                explosionSound.Play();
            }
        }
    }

    void OnValidate()
    {
        if (explosion == null)
        {
            explosion = GetComponent<ParticleSystem>();
        }
        if (explosionSound == null)
        {
            explosionSound = GetComponent<AudioSource>();
        }
    }
}
