/*
 * Scrolls the renderer's main texture offset at scrollSpeed per second of game time, recomputed
 * from absolute time each frame.
 */
using UnityEngine;

public class ScrollTexture : MonoBehaviour  {
	public Vector2 scrollSpeed;
	public Renderer rend;

	void Start ()
	{
		rend = GetComponent<Renderer>();
	}

	void Update ()
	{
		Vector2 offset = scrollSpeed * Time.time;
		rend.material.SetTextureOffset("_MainTex", offset);
	}
}
