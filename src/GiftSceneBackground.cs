/*
 * setExclamation and the Start and Update callbacks do nothing when called.
 */
using UnityEngine;

public class GiftSceneBackground : MonoBehaviour
{
	Material material;
	[SerializeField] Texture2D tile2;
	Vector2 offset;

	void Start ()
	{
	}

	void Update ()
	{
	}

	public void setExclamation ()
	{
	}
}
