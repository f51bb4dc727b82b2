/*
 * Sets a greyscale amount on each of a mesh renderer's materials through the shader float
 * _Greyscale.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class Greyify : MonoBehaviour {

	[SerializeField] MeshRenderer meshRenderer;


	////
	// UNITY LIFECYCLE
	////

	void OnValidate () {
		// In the editor, fills the renderer reference from the same object when it is left empty.
		if (meshRenderer == null) {
			meshRenderer = GetComponent<MeshRenderer> ();
		}
	}

	void Start () {
		// Reading materials gives this renderer its own copies; storing them as sharedMaterials
		// means setGrey changes only this object.
		meshRenderer.sharedMaterials = meshRenderer.materials;
	}


	////
	// INTERFACE
	////

	public void setGrey (float amount) {
		for (int i = 0; i < meshRenderer.sharedMaterials.Length; i++) {
			meshRenderer.sharedMaterials[i].SetFloat ("_Greyscale", amount);
		}
	}



}
