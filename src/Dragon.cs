/*
 * Drives a dragon's random fire and roar animations and syncs effects to them. Each frame, random
 * rolls may set the animator triggers, and then the current state on layer 0 is checked. Entering
 * the fire-breath state starts the particles once and arms a timer; entering the roar state arms a
 * second timer. Each timer plays its sound after a fixed delay and then disarms. roar and spewFire
 * can also be run from the component's context menu.
 */
using UnityEngine;

public class Dragon : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Animator animator;
    [SerializeField] private ParticleSystem fireBreath;
    [SerializeField] private AudioSource roarSound;
    [SerializeField] private AudioSource fireSound;
    private static readonly int fireTrigger = Animator.StringToHash("FIRE!");
    private static readonly int roarTrigger = Animator.StringToHash("ROAR!");
    private float lastTime;
    private bool timerStarted;

    [Header("Config")]
    [SerializeField] [Range(0f, 1f)] private float fireChance = 0.1f;
    [SerializeField] [Range(0f, 1f)] private float roarChance = 0.5f;
    private float roarLastTime;
    private bool roarTimerStarted;
    private bool breathing;
    private bool roaring;

    private void Start()
    {
    }

    private void Update()
    {
        // Like roarChance below, the odds are per frame out of 100, so 0.1 gives a 0.1% chance
        // each frame.
        if (Random.Range(0f, 100f) < fireChance)
        {
            spewFire();
        }

        if (Random.Range(0f, 100f) < roarChance)
        {
            roar();
        }

        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Dragon Armature|FireBreath"))
        {
            // breathing turns true on the first frame in this state and false on any frame outside
            // it, so Play runs once per entry rather than every frame.
            if (!breathing)
            {
                timerStarted = true;
                breathing = true;
                fireBreath.Play();
            }
        }
        else
        {
            breathing = false;
        }

        // While the timer is unarmed, lastTime follows the clock each frame, so once armed the
        // delay counts from the frame before the state began. For example, if the state is entered
        // at 10.0 s, the sound plays on the first frame after 11.5 s.
        if (timerStarted)
        {
            if (Time.time > lastTime + 1.5)
            {
                lastTime = Time.time;
                fireSound.Play();
                timerStarted = false;
            }
        }
        else
        {
            lastTime = Time.time;
        }

        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Dragon Armature|Roar"))
        {
            if (!roaring)
            {
                roarTimerStarted = true;
                roaring = true;
            }
        }
        else
        {
            roaring = false;
        }

        if (roarTimerStarted)
        {
            // The roar sound uses the same follow-the-clock scheme but waits 2 s after the roar
            // state begins.
            if (Time.time > roarLastTime + 2)
            {
                roarLastTime = Time.time;
                roarSound.Play();
                roarTimerStarted = false;
            }
        }
        else
        {
            roarLastTime = Time.time;
        }
    }

    [ContextMenu("Roar")]
    public void roar()
    {
        animator.SetTrigger(roarTrigger);
    }

    [ContextMenu("Spew fire")]
    public void spewFire()
    {
        animator.SetTrigger(fireTrigger);
    }

    [ContextMenu("Roar sound")]
    public void playRoarSound()
    {
    }

    private void OnValidate()
    {
        // Fills empty references from components on the same GameObject whenever inspector values
        // change.
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
        if (fireBreath == null)
        {
            fireBreath = GetComponent<ParticleSystem>();
        }
    }
}
