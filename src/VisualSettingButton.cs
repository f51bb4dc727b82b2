/*
 * One row of the settings list. setData sets its id, title and optional explanation and replaces
 * the click handler. setValue updates the value label.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public sealed class VisualSettingButton : MonoBehaviour
{
	public int id;
	[SerializeField] private Text titleLabel;
	[SerializeField] private Text valueLabel;
	[SerializeField] private Text explanationLabel;
	[SerializeField] private Button button;

	public void setData(int id, string title, string explanation, UnityAction onClick)
	{
		this.id = id;
		this.titleLabel.text = title;
		if (this.explanationLabel != null)
		{
			this.explanationLabel.text = explanation;
		}
		// Clearing first means reconfiguring a row leaves exactly one click handler.
		this.button.onClick.RemoveAllListeners();
		this.button.onClick.AddListener(onClick);
	}

	public void setValue(string value)
	{
		this.valueLabel.text = value;
	}
}
