/*
 * Sets the Text to the translation of key, or to the key itself when neither language has it, and
 * turns a literal \n into a line break.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizedLabel : MonoBehaviour
{
	[SerializeField] string key;

	/// <summary>
	/// Lets localize run before Start without Start doing it again.
	/// </summary>
	private bool localized;



	void Start()
	{
		if (!localized) {
			localize();
		}
	}

	public void localize()
	{
		Text label = GetComponent<Text>();
		string text = key.localized(key).Replace("\\n", "\n");
		label.text = text;
		localized = true;
	}
}
