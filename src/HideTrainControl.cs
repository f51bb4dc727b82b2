using UnityEngine;

public class HideTrainControl : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        Train train = other.GetComponent<Train>();

        if (train != null && train.controlIndicator != null)
        {
            // The counter lets zones overlap: controls hide on entering the first zone and return
            // only after leaving the last.
            if (train.hideTrainControlsInside == 0)
            {
                // if we're within the first second we're probably
                //  instantiating the train into the level
                // don't show the transition effect
                if (Time.timeSinceLevelLoad < 1)
                {
                    // Set directly, with no fade, when the train spawns inside a zone.
                    train.controlIndicator.GetComponent<CanvasGroup>().alpha = 0;
                }
                else if (train.controlIndicator.attachedTo == train.gameObject) // only if the controls are actually attached to it
                {
                    train.controlIndicator.GetComponent<Fade>().fadeOut();
                }
            }

            train.hideTrainControlsInside++;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        Train train = other.GetComponent<Train>();

        if (train != null && train.controlIndicator != null)
        {
            // Goes negative when an exit arrives without a matching enter, for example a train
            // that was already inside at load.
            train.hideTrainControlsInside--;

            // sanity check
            if (train.hideTrainControlsInside < 0)
            {
                train.hideTrainControlsInside = 0;
            }

            if (train.hideTrainControlsInside == 0)
            {
                train.controlIndicator.GetComponent<Fade>().fadeIn();
            }
        }
    }
}
