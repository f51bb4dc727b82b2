/*
 * Animates the level-select screen's controls as a group. The hide and show methods call perform
 * on the same seven Pop elements, passing true to hide and false to show. This class also opens
 * the world-complete and free-gift screens and toggles the back button alone.
 */
using UnityEngine;

public sealed class LevelSelectButtons : MonoBehaviour 
{
    [SerializeField] Pop backButton;
    [SerializeField] Pop depotButton;
    [SerializeField] Pop settingsButton;
    [SerializeField] Pop buildButton;
    [SerializeField] Pop worldButton;
    [SerializeField] Pop logo;
    [SerializeField] Pop coins;

    [SerializeField] WorldCompleteScreen worldCompleteScreen;
    [SerializeField] GameObject freeGiftScreen;

    public void hideAllButtons()
    {
        backButton.perform(0, true);
        depotButton.perform(0, true);
        settingsButton.perform(0, true);
        buildButton.perform(0, true);
        worldButton.perform(0, true);
        logo.perform(0, true);
        coins.perform(0, true);
    }

    public void showAllButtons()
    {
        backButton.perform(0, false);
        depotButton.perform(0, false);
        settingsButton.perform(0, false);
        buildButton.perform(0, false);
        worldButton.perform(0, false);
        logo.perform(0, false);
        coins.perform(0, false);
    }

    public void showWorldCompleteScreen(Rating rating, string trophyId)
    {
        // The screen object is activated before show is called, so show runs on an active object.
        worldCompleteScreen.gameObject.SetActive(true);
        worldCompleteScreen.show(rating, trophyId);
    }

    public void showFreeGiftScreen()
    {
        freeGiftScreen.SetActive(true);
    }

    public void setBackButtonActive(bool active, bool animated)
    {
        // Acts only on the back button; Pop decides whether the change is animated.
        backButton.setObjectActive(active, animated);
    }
}
