/*
 * Reveals one to three hat sprites on a UI image, each with its own sound and a Pop effect. Start
 * caches the required components and hides the image, so the animate calls depend on Start having
 * run. animateHat jumps straight to one hat. animate schedules up to three reveals through
 * Dispatch, half a second apart after the configured delay, each replacing the previous sprite.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Pop))][RequireComponent(typeof(Image))][RequireComponent(typeof(AudioSource))]
public class Hat : MonoBehaviour
{
    [SerializeField] private float delay;
    [SerializeField] private Sprite hat1;
    [SerializeField] private Sprite hat2;
    [SerializeField] private Sprite hat3;
    [SerializeField] private AudioClip hat1Sound;
    [SerializeField] private AudioClip hat2Sound;
    [SerializeField] private AudioClip hat3Sound;
    private Pop pop;

    private Image image;
    private AudioSource audioSource;

    private void Start()
    {
        pop = GetComponent<Pop>();
        image = GetComponent<Image>();
        audioSource = GetComponent<AudioSource>();

        // Hidden until a hat is shown.
        image.enabled = false;
    }

    public void animateHat(int hat)
    {
        image.enabled = true;
        // Values other than 1 to 3 keep the previous sprite and clip but still pop and play.
        switch (hat)
        {
            case 1:
                image.sprite = hat1;
                audioSource.clip = hat1Sound;
                break;
            case 2:
                image.sprite = hat2;
                audioSource.clip = hat2Sound;
                break;
            case 3:
                image.sprite = hat3;
                audioSource.clip = hat3Sound;
                break;
        }
        
        pop.perform();
        audioSource.Play();
    }

    /// <summary>
    /// With hats 2, hat1 appears at delay and hat2 at delay + 0.5. Zero or less schedules nothing.
    /// </summary>
    public void animate(int hats)
    {
        if (hats > 0)
        {
            Dispatch.after(this, delay, () => {
                image.enabled = true;
                image.sprite = hat1;
                
                pop.perform();
                
                audioSource.clip = hat1Sound;
                audioSource.Play();
            });
        }
        
        if (hats > 1)
        {
            // Only the first step enables the image; later steps rely on it having run.
            Dispatch.after(this, delay + 0.5f, () => {
                image.sprite = hat2;
                
                pop.perform();
                
                audioSource.clip = hat2Sound;
                audioSource.Play();
            });
        }

        if (hats > 2)
        {
            Dispatch.after(this, delay + 1, () => {
                image.sprite = hat3;
                
                pop.perform();
                
                audioSource.clip = hat3Sound;
                audioSource.Play();
            });
        }
    }
}
