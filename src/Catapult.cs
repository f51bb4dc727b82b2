/*
 * Each frame may, by chance, set the Animator's "Shoot" trigger. In the editor, an empty animator
 * reference is filled from the same GameObject.
 */
using UnityEngine;

public class Catapult : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Animator animator;

    [Header("Config")]
    [SerializeField] [Range(0f, 1f)] private float fireChance = 0.1f;

    private static readonly int fireTrigger = Animator.StringToHash("Shoot");

    private void Start()
    {
    }

    private void Update()
    {
        // The odds are per frame out of 100, so a fireChance of 0.1 gives a 0.1% chance each
        // frame.
        if (Random.Range(0f, 100f) < fireChance)
        {
            animator.SetTrigger(fireTrigger);
        }
    }

    private void OnValidate()
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
    }
}
