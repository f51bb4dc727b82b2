/*
 * On Start, widens this RectTransform's sizeDelta once by 16/9 and keeps the height: 100 by 100
 * becomes about 177.8 by 100.
 */
using UnityEngine;

public class ImageScaleToFillAspect : MonoBehaviour
{
    private void Start()
    {
        RectTransform rt = GetComponent<RectTransform>();
        Vector2 size = rt.sizeDelta;        
        float aspectRatio = 16f / 9f;
        rt.sizeDelta = new Vector2(size.x * aspectRatio, size.y);
    }
}
