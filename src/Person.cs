/*
 * Tints a person model with a material chosen by type. It also walks the model toward a point at
 * 10 units per second and can destroy it on arrival.
 */
using UnityEngine;

public class Person : MonoBehaviour 
{
	private Vector3? target;
	private bool destroyOnCompletion;

	public int type;
	public Material[] materials;

	public void setType(int type)
	{
		this.type = type;
		var renderer = GetComponentInChildren<Renderer>();
		var materials = renderer.sharedMaterials;
		// Models whose first material is named Colors take the type material in slot 1; all others
		// take it in slot 0.
		if (materials[0].name == "Colors")
		{
			materials[1] = this.materials[type];	
		} else
		{
			materials[0] = this.materials[type];
		}
		renderer.sharedMaterials = materials;
	}

	public void MoveTo(Vector3 point, bool destroyOnCompletion)
	{
		this.target = point;
		this.destroyOnCompletion = destroyOnCompletion;
	}

	public void Update()
	{
		if (target != null)
		{
			transform.position = Vector3.MoveTowards(transform.position, target.Value, 10 * Time.deltaTime);
			// Arrival is within 0.3 units. Movement stops then, and destruction follows only if it
			// was requested.
			if (Vector3.Distance(transform.position, target.Value) < 0.3f)
			{
				target = null;
				if (destroyOnCompletion)
				{
					Destroy(gameObject);
				}
			}
		}
	}
}
