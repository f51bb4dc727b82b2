/*
 * Camera effect that, while a target is set, renders the target's visible meshes into a
 * screen-sized silhouette texture published globally, then passes the camera image through a
 * composite material whose darkening amount is set from outside. OnEnable creates the texture and
 * both materials and OnDisable destroys them, so setAmount and drawing rely on the component being
 * enabled. The silhouette is drawn in OnPostRender, ahead of the OnRenderImage composite.
 */
using UnityEngine;

public sealed class DarkenBackgroundEffect : MonoBehaviour {
	public GameObject target;
	
	
	[Header("Shaders")]
	[SerializeField]
	private Shader         silhouetteShader;
	[SerializeField]
	private Shader         compositeShader;
	
	
	private Material       silhouetteMaterial;
	private Material       compositeMaterial;
	
	private RenderTexture  silhouetteBuffer;
	
	
	public void setAmount(float amount) {
		// Clamped into 0..1, so 1.3 becomes 1; the darkening coroutine only sends values up to
		// 0.5.
		compositeMaterial.SetFloat("_Amount", Mathf.Clamp01(amount));
	}

	#region Initialization
	
	
	private void OnEnable() {
		// Sized to the screen at enable time; a later resolution change takes effect only after
		// re-enabling.
		silhouetteBuffer  = new RenderTexture(Screen.width, Screen.height, 0, textureFormat);

		// Published as a global texture, so any shader sampling _SilhouetteTex sees it without
		// per-material binding.
		Shader.SetGlobalTexture("_SilhouetteTex", silhouetteBuffer);
		
		silhouetteMaterial  = new Material(silhouetteShader);
		compositeMaterial   = new Material(compositeShader);
	}
	
	private void OnDisable() {
		// OnEnable makes the buffer and materials again.
		Destroy(silhouetteBuffer);
		Destroy(silhouetteMaterial);
		Destroy(compositeMaterial);
	}
	
	#endregion
	
	
	#region Drawing
	
	
	private void OnPostRender() {
		if (target == null) {
			return;
		}					
		
		silhouetteBuffer.DiscardContents();
		Graphics.SetRenderTarget(silhouetteBuffer);
		// Clears colour to black and leaves depth alone; pixels no mesh covers stay black.
		GL.Clear(false, true, Color.black);

		silhouetteMaterial.SetPass(0);
		drawMeshes();

		Graphics.SetRenderTarget(null);
	}

	
	#endregion

	
	#region Miscellaneous
	
	
	private RenderTextureFormat textureFormat {
		get {
			return RenderTextureFormat.ARGB32; // Normal
		}
	}

	private void drawMeshes() {
		MeshFilter[] meshFilters  = target.GetComponentsInChildren<MeshFilter>();
		
		for (int rIdx = 0, rLen = meshFilters.Length; rIdx != rLen; ++rIdx) {
			MeshFilter meshFilter   = meshFilters[rIdx];
			var renderer            = meshFilter.GetComponent<Renderer>();
			
			// Skips meshes tagged DontOutline, meshes without a Renderer, and meshes whose
			// renderer is disabled.
			if (meshFilter.CompareTag("DontOutline") || renderer == null || !renderer.enabled) {
				continue;
			}
			
			Graphics.DrawMeshNow(meshFilter.sharedMesh, meshFilter.transform.localToWorldMatrix);
		}
	}


	#endregion


	private void OnRenderImage(RenderTexture src, RenderTexture dst) {
		if (target == null) {
			// Without a target the image is copied through unchanged.
			Graphics.Blit(src, dst);
		}
		else {
			Graphics.Blit(src, dst, compositeMaterial);
		}
	}
}
