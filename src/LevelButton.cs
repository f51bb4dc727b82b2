/*
 * A level-select card and the hat button it drives. LevelButton stores level data, availability
 * and rating, and updateDisplay redraws labels, hat sprite, tint and arrows whenever any of them
 * changes. Selection arrives from the EventSystem or toggleSelected. setSelected ignores repeats,
 * plays the open or close animation and raises onOpen, while submitting an available card raises
 * onEnter. LevelButtonHat handles the hat's image, sound and Pop effect, including the
 * step-by-step upgrade driven by setRatingAnimatedRoutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A concrete serializable subclass, so an event with a LevelButton argument can be wired in the
/// inspector.
/// </summary>
[Serializable]
public sealed class LevelButtonEvent : UnityEvent<LevelButton>
{
}

public class LevelButton : MonoBehaviour, ISelectHandler, IDeselectHandler, ISubmitHandler
{
    [SerializeField] private LevelButtonHat   hatButton;
    [SerializeField] private LevelEnterButton enterButton;
    [SerializeField] private Text             levelName;
    [SerializeField] private Image            hatImage;
    [SerializeField] private Text             passengerLabel;
    [SerializeField] private Text             timeLabel;
    [SerializeField] private GameObject       statsPanel;
    [SerializeField] private Image            backImage;
    [SerializeField] private GameObject       hardModeButton;

    [SerializeField] private HatTheme hatTheme;
    [SerializeField] private Sprite   hatUnavailable;
    [SerializeField] private Sprite   hatAvailable;

    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip   openSound;
    [SerializeField] private AudioClip   closeSound;
    [SerializeField] private AudioClip   animateInSound;
    [SerializeField] private Fade        finger;
    [SerializeField] private IndicatorArrows arrows;

    private bool       selected;
    private LevelId?   currentLevelId;
    private bool       available = true;
    private string     currentLevelName = "Forest Pavillion";
    private int        passengerGoal = 100;
    private int        timeLimit = 100;
    private Rating     rating;

    public LevelButtonEvent onOpen;
    public LevelButtonEvent onEnter;
    public LevelButtonEvent onHatUpgrade;

    private void Start()
    {
        // The enter button is hidden until the card opens.
        enterButton.gameObject.SetActive(false);
    }

    [ContextMenu("Select level")]
    public void selectLevel()
    {
        // OnSubmit checks availability before calling this; the context-menu path does not.
        onEnter.Invoke(this);
    }

    public void showOutroButton()
    {
        hardModeButton.gameObject.SetActive(true);
    }

    #region selection
    public void OnSelect(BaseEventData data)
    {
        setSelected(true);
    }

    public void OnDeselect(BaseEventData data)
    {
        // do nothing. setSelected will trigger the deselect animation
    }

    public void OnSubmit(BaseEventData data)
    {
        if (available)
        {
            selectLevel();
        }
    }

    [ContextMenu("Toggle selected")]
    public void toggleSelected()
    {
        setSelected(!selected);
    }

    public void showFinger()
    {
        finger.gameObject.SetActive(true);
    }

    public void setSelected(bool selected)
    {
        // Repeated calls do nothing, so onOpen fires once per opening.
        if (selected == this.selected)
        {
            return;
        }

        // Stored before the animation because selectOpenAnimation selects this object, which calls
        // OnSelect and lands back here, where the guard returns.
        this.selected = selected;

        if (selected)
        {
            selectOpenAnimation();
            onOpen.Invoke(this);
        }
        else
        {
            selectCloseAnimation();
        }
    }

    private void selectOpenAnimation()
    {
        enterButton.animateIn();

        // While open, the hat button and hat image stop catching clicks; closing restores both.
        hatButton.setInteractable(false);
        hatImage.raycastTarget = false;

        audioSource.clip = openSound;
        audioSource.Play();

        EventSystem system = EventSystem.current;
        // Selects this object only if it is not already the current selection.
        if (system.currentSelectedGameObject != gameObject)
        {
            system.SetSelectedGameObject(gameObject, new BaseEventData(system));
        }
    }

    private void selectCloseAnimation()
    {
        enterButton.animateOut();
        hatButton.setInteractable(true);
        hatImage.raycastTarget = true;

        // An active finger hint is set to disable on fade-out and then performed.
        if (finger.gameObject.activeSelf)
        {
            finger.DisableOnFadeOut = true;
            finger.perform(0f, true, false);
        }
    }
    #endregion

    #region move in and out
    public void animateIn(float delay = 0)
    {
        hatButton.show(delay, animateInSound);
    }

    public void animateOut()
    {
        // Deselects first, so the enter button animates out before the hat hides.
        setSelected(false);
        hatButton.hide();
    }
    #endregion

    public void setData(Level data)
    {
        // Null data clears the id and shows "???" with a zero goal and time limit.
        currentLevelId = data == null ? default(LevelId?) : data.levelId;
        currentLevelName = (data == null ? null : data.levelName) ?? "???";
        passengerGoal = data == null ? 0 : data.passengerTarget;
        timeLimit = data == null ? 0 : data.timeLimit;

        updateDisplay();
    }

    public LevelId? getLevelId()
    {
        return currentLevelId;
    }

    public bool isSelected()
    {
        return selected;
    }

    public void setAvailable(bool available)
    {
        this.available = available;

        updateDisplay();
    }

    public bool isAvailable()
    {
        return this.available;
    }

    public void setRating(Rating rating)
    {
        this.rating = rating;
        updateDisplay();
    }

    public Rating getRating()
    {
        return this.rating;
    }

    private void updateDisplay()
    {
        if (available)
        {
            levelName.text = currentLevelName;

            statsPanel.SetActive(true);
            
            // An uncompleted level gets null from the theme and falls back to hatAvailable.
            hatImage.sprite = hatTheme.hatForRating(rating) ?? hatAvailable;
            
            backImage.color = Color.white;

            arrows.animating = true;

            passengerLabel.text = passengerGoal.ToString();
            timeLabel.text = timeLimit.ToString();
        }
        else
        {
            // A locked card shows localized text instead of the name, hides its stats, and is
            // tinted grey.
            levelName.text = "world locked".localized();
            statsPanel.SetActive(false);

            hatImage.sprite = hatUnavailable;

            backImage.color = new Color(0.7f, 0.7f, 0.7f);

            arrows.animating = false;
        }

        // Runs in both branches, so the enter button always matches availability.
        enterButton.setAvailable(available);
    }

    public void setRatingAnimated(Rating from, Rating to)
    {
        StartCoroutine(setRatingAnimatedRoutine(from, to));
    }

    public IEnumerator setRatingAnimatedRoutine(Rating from, Rating to)
    {
        // Stores the final rating at once without calling updateDisplay; the hat image is driven
        // step by step below.
        this.rating = to;
        
        hatButton.showHat(hatForRating(from), null, false);

        yield return new WaitForSeconds(0.3f);

        // Steps through enum values one at a time. From oneStar to threeStars it shows twoStars,
        // then threeStars, each with sound, pop and onHatUpgrade and 0.3 s apart; if to is not
        // above from, no steps run.
        for (Rating rating = from + 1; rating <= to; rating++)
        {
            hatButton.showHat(hatForRating(rating), hatTheme.soundForRating(rating), true);

            onHatUpgrade.Invoke(this);

            yield return new WaitForSeconds(0.3f);
        }
    }

    private Sprite hatForRating(Rating rating)
    {
        // Same fallback as updateDisplay: null from the theme becomes hatAvailable.
        return hatTheme.hatForRating(rating) ?? hatAvailable;
    }
}

public sealed class LevelButtonHat : MonoBehaviour
{
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private Image image;
    [SerializeField] private Pop pop;
    [SerializeField] private Button button;

    public void showHat(Sprite hat, AudioClip playSound = null, bool pop = false)
    {
        image.sprite = hat;
        if (playSound != null)
        {
            audioSource.clip = playSound;
            audioSource.Play();
        }
        if (pop)
        {
            // The parameter pop shadows the field, hence this.pop; the effect plays with no delay.
            this.pop.perform(0);
        }
    }

    public void setInteractable(bool enabled)
    {
        // Turns off only the Button component, leaving other handlers on the object active.
        button.enabled = enabled;
    }

    public void show(float delay = 0f, AudioClip playSound = null)
    {
        StartCoroutine(showRoutine(delay, playSound));
    }

    public IEnumerator showRoutine(float delay = 0f, AudioClip playSound = null)
    {
        // The pop starts with the delay, and the coroutine waits the same delay before playing the
        // sound, so both land together.
        pop.perform(delay);

        yield return new WaitForSeconds(delay);

        audioSource.clip = playSound;
        audioSource.Play();
    }

    public void hide(float delay = 0)
    {
        pop.perform(delay, true);
    }
}
