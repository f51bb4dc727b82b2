/*
 * Shows, hides and enables one level's enter button, using the required Pop component for the
 * animation. Pop is also fetched directly when a method runs before Awake has cached it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent (typeof (Pop))]
public class LevelEnterButton : MonoBehaviour 
{
    Pop pop;

    public Button button;
    public CanvasGroup canvasGroup;

    void Awake()
    {
        pop = GetComponent<Pop>();
    }

    public void animateIn()
    {
        (pop ?? GetComponent<Pop>()).perform(0, false);
    }

    /// <summary>
    /// animateIn passes false and this method passes true as Pop's second argument.
    /// </summary>
    public void animateOut()
    {
        (pop ?? GetComponent<Pop>()).perform(0, true);
    }

    /// <summary>
    /// Only an available level's enter button takes clicks.
    /// </summary>
    public void setAvailable(bool available)
    {
        button.enabled = available;
    }
}
