/*
 * Cycles an Image through a sprite list, moving one frame on each changeSpeed seconds of level
 * time. The image's object is hidden when there is no sprite to show.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageAnimation : MonoBehaviour
{
    [SerializeField]
    private Image image;
    public Sprite[] switchBetween;
    public float changeSpeed = 1;

    private int currentSprite = 0;
    private int currentInterval = 0;

    private void Awake()
    {
        // Uses the serialized image field rather than GetComponent, so that field must be
        // assigned.
        image.sprite = switchBetween != null && switchBetween.Length > 0 ? switchBetween[0] : null;
        image.gameObject.SetActive(image.sprite != null);
    }

    private void Update()
    {
        if (switchBetween == null || switchBetween.Length == 0)
        {
            return;
        }

        // interval counts whole changeSpeed intervals since level load; each time it rises the sprite
        // moves one frame along, wrapping at the end.
        int interval = (int)((Time.timeSinceLevelLoad) / changeSpeed);
        // Moves at most one frame per Update even if several intervals passed. With changeSpeed
        // 0.5, at 1.2 s interval is 2.
        if (interval != currentInterval)
        {
            currentInterval = interval;
            currentSprite = (currentSprite + 1) % switchBetween.Length;
            image.sprite = switchBetween[currentSprite];
        }        
    }

    public void setSprites(Sprite[] sprites)
    {
        switchBetween = sprites;
        // Resets to frame 0 but keeps currentInterval, so the next switch comes at the next
        // interval boundary of level time.
        currentSprite = 0;
        image.sprite = switchBetween != null && switchBetween.Length > 0 ? switchBetween[0] : null;
        image.gameObject.SetActive(image.sprite != null); 
    }
}
