/*
 * After each enable, counts a NumberLabel up over two seconds along a curve, then sets the final
 * value and enlarges the Text font by 20.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (NumberLabel))]
public class GiftCoinsLabel : MonoBehaviour
{
	public int countFrom;
	public int countTo = 10000;

	NumberLabel label;
	float? startTime;
	[SerializeField] AnimationCurve countCurve;

	void Start ()
	{
		label = GetComponent<NumberLabel> ();
	}

	void OnEnable ()
	{
		startTime = Time.timeSinceLevelLoad;
	}

	void Update ()
	{
		if (startTime == null)
		{
			return;
		}

		float elapsedTime = (Time.timeSinceLevelLoad - (float) startTime);

		if (elapsedTime > 2)
		{
			label.setValue (countTo);
			GetComponent<Text> ().fontSize += 20;
			startTime = null;
			return;
		}

		// The value is curve(t / 2) times countTo; e.g. at 1 second with a linear curve and
		// countTo 10000 it shows 5000.
		int value = (int)(countCurve.Evaluate (elapsedTime / 2) * countTo);

		label.setValue (value);
	}
}
