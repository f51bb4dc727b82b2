/*
 * Sets a fill rect's width to a percentage of this element's width, which is read at Start.
 * Example: width 200 at 25 percent gives 50.
 */
using UnityEngine;

public class ProgressIndicator : MonoBehaviour
{
	[SerializeField] private RectTransform fill;
	private float fullWidth;

	void Start()
	{
		// setFilled called before Start uses a width of 0.
		fullWidth = GetComponent<RectTransform>().sizeDelta.x;
		setFilled(0);
	}

	void Update()
	{

	}

	public void setFilled(int percent)
	{
		var size = fill.sizeDelta;
		size.x = fullWidth / 100f * percent;
		fill.sizeDelta = size;
	}
}
