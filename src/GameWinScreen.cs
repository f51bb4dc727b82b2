using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public sealed class GameWinScreen : MonoBehaviour
{
    /// <summary>
    /// Supplies the sprite and sound for each rating step that animateHatsRoutine shows.
    /// </summary>
    public HatTheme hats;

    //Canvas Group Abstractions
    [SerializeField]
    private Fade fade = null;

    //Canvas Group Abstractions
    [SerializeField]
    private Fade darkener = null;

    //Other Abstractions
    [SerializeField]
    private PanelMove statsMove = null;

    /// <summary>
    /// Where the stats panel slides to when the screen is shown.
    /// </summary>
    [SerializeField]
    private RectTransform statsTarget = null;

    /// <summary>
    /// Where the stats panel slides back to in disable.
    /// </summary>
    [SerializeField]
    private RectTransform statsOriginalPosition = null;

    [SerializeField]
    private Pop retryButton = null;

    [SerializeField]
    private Pop continueButton = null;

    [SerializeField]
    private Image hatImage = null;

    private void OnEnable()
    {
        //Prepare the abstractions
        statsMove.perform(target: statsTarget, delay: 0);
        // The darkener fade is forced to restart, so the background starts in a known state on
        // every show.
        darkener.perform(delay: 0, inverse: false, force: true);
        fade.fadeIn();

        // The hat image and both buttons start hidden on every show; they are only touched again
        // by animateHatsRoutine.
        hatImage.gameObject.SetActive(false);
        retryButton.gameObject.SetActive(false);
        continueButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Run the Popup's exit animations.
    /// </summary>
    public void disable()
    {
        // When the object is already inactive, no exit animations are started.
        if (!this.gameObject.activeSelf)
        {
            return;
        }

        //Start exit animations
        retryButton.perform(delay: 0, inverse: true);
        continueButton.perform(delay: 0, inverse: true);
        statsMove.perform(target: statsOriginalPosition, delay: 0);
        darkener.fadeOut();
        fade.fadeOut();
    }

    /// <summary>
    /// Steps through ratings 1 to (int)rating, waiting 0.5 seconds after each, so it must run as a
    /// coroutine. For example, a rating cast to 3 shows three hats over 1.5 seconds and then
    /// presents the buttons.
    /// </summary>
    public IEnumerator animateHatsRoutine(Rating rating, ClockParent clock)
    {
        //Animate the Clock slowly filling with hats
        for (int i = 1; i <= (int)rating; i++)
        {
            hatImage.sprite = hats.hatForRating((Rating)i);
            hatImage.GetComponent<Pop>().perform();

            hatImage.GetComponent<AudioSource>().clip = hats.soundForRating((Rating)i);
            hatImage.GetComponent<AudioSource>().Play();

            if (clock != null)
            {
                // Step i maps to clock index i-1, so steps 1, 2 and 3 pop the red, yellow and
                // green clocks.
                this.clockForIndex(index: i-1, clock: clock).GetComponent<Pop>().perform();
            }

            yield return new WaitForSeconds(0.5f);
        }

        //Present player options
        retryButton.perform(delay: 0.2f);
        continueButton.perform();
    }

    private Clock clockForIndex(int index, ClockParent clock)
    {
        if (index == 0)
        { return clock.redClock; }
        if (index == 1)
        { return clock.yellowClock; }
        if (index == 2)
        { return clock.greenClock; }

        // Any index outside 0 to 2 throws, which a rating above 3 with a clock would reach.
        throw new Exception("Invalid index");
    }
}
