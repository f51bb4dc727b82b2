/*
 * While animating is true, pulses three arrow alphas in a staggered wave; otherwise it holds them
 * at zero.
 */
using UnityEngine;

public class IndicatorArrows : MonoBehaviour
{
    public bool animating = false;

    [SerializeField] private CanvasGroup disclosure1;
    [SerializeField] private CanvasGroup disclosure2;
    [SerializeField] private CanvasGroup disclosure3;

    private void Update()
    {
        if (animating)
        {
            // Each second of level time is one cycle. Doubling fits each pulse into half a second,
            // and each arrow trails the previous one by 0.3, which is 0.15 s.
            float time = (Time.timeSinceLevelLoad % 1);

            disclosure1.alpha = disclosureFadeForTime(time * 2f);
            disclosure2.alpha = disclosureFadeForTime(time * 2f - 0.3f);
            disclosure3.alpha = disclosureFadeForTime(time * 2f - 0.6f);
        }
        else
        {
            disclosure1.alpha = 0;
            disclosure2.alpha = 0;
            disclosure3.alpha = 0;
        }
    }

    private float disclosureFadeForTime(float time)
    {
        time = Mathf.Clamp(time, 0, 1);
        // A shifted sine that rises from 0 to 1 and back: input 0 gives 0, 0.5 gives 1, 1 gives 0.
        // Clamping keeps an arrow dark outside its window.
        return Mathf.Sin((time) * Mathf.PI * 2 - (Mathf.PI / 2)) / 2 + 0.5f;
    }
}
