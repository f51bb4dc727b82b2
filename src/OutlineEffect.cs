/*
 * Camera effect that draws a target's meshes as a silhouette into a screen-sized buffer, blurs it
 * across then down with a step scaled by outlineWidth, and composites the result over the camera
 * image. The buffer is published globally as _OutlineTex. OnEnable creates the buffer and all
 * three materials; OnDisable releases all but the composite one. With no target the image passes
 * through unchanged.
 */
using UnityEngine;

public sealed class OutlineEffect : MonoBehaviour {
	public GameObject    target;

	[SerializeField, Range(0, 10)]
	private int          outlineWidth; // Corresponds to blur amount

	[SerializeField]
	private Color  outlineColor;

	[Header("Shaders")]
	[SerializeField]
	private Shader       silhouetteShader;
	[SerializeField]
	private Shader       outlineShader;
	[SerializeField]
	private Shader       compositeShader;
	
	
	private Material     silhouetteMaterial;
	private Material     outlineMaterial;
	private Material     compositeMaterial;
	
	private RenderTexture   outlineBuffer;
	
	
	#region Initialization
	
	
	private void OnEnable() {
		outlineBuffer = new RenderTexture(Screen.width, Screen.height, 0, textureFormat);

		Shader.SetGlobalTexture("_OutlineTex", outlineBuffer);
		// A global colour, separate from the composite material's own _Color set below.
		Shader.SetGlobalColor("_OutlineColor", Color.red);
		
		silhouetteMaterial  = new Material(silhouetteShader);
		outlineMaterial     = new Material(outlineShader);
		compositeMaterial   = new Material(compositeShader);

		// Starts from the inspector colour; setColor can change it later.
		compositeMaterial.SetColor("_Color", outlineColor);
	}

	private void OnDisable() {
		// OnEnable makes them again. The composite material stays, because setColor is also
		// called while the effect is off.
		Destroy(outlineBuffer);
		Destroy(silhouetteMaterial);
		Destroy(outlineMaterial);
	}

	public void setColor(Color color) {
		// OnEnable builds a fresh composite material set to outlineColor, so a colour set here is
		// lost when the effect is enabled again.
		compositeMaterial.SetColor("_Color", color);
	}
	
	#endregion
	
	
	#region Drawing
	
	
	private void OnPostRender() {
		if (target == null) {
			return;
		}					

		// texelSize is one over the buffer size, so at 1920 pixels wide and width 4 the horizontal
		// step is 4/1920.
		outlineMaterial.SetVector("_BlurSize", new Vector2(outlineBuffer.texelSize.x, outlineBuffer.texelSize.y) * outlineWidth);

		// Returns a cleared temporary buffer that must be released in this method.
		var tempBuffer = prepareBuffers();

		Graphics.SetRenderTarget(outlineBuffer);
		GL.Clear(false, true, Color.black);

		silhouetteMaterial.SetPass(0);
		drawMeshes();

		Graphics.SetRenderTarget(tempBuffer);
		Graphics.Blit(outlineBuffer, tempBuffer, outlineMaterial, 0); // Horizontal blur
		Graphics.SetRenderTarget(outlineBuffer);
		Graphics.Blit(tempBuffer, outlineBuffer, outlineMaterial, 1); // Vertical blur
		// Released each frame after both passes so the pool can reuse it.
		RenderTexture.ReleaseTemporary(tempBuffer);

		Graphics.SetRenderTarget(null); // Remove render target
	}

	
	#endregion

	
	#region Miscellaneous

	private RenderTextureFormat textureFormat {
		get {
			return RenderTextureFormat.ARGB32; // Normal
		}
	}
	
	private RenderTexture prepareBuffers() {
		// Tells the GPU the previous outline contents need not be kept before redrawing.
		outlineBuffer.DiscardContents();
		
		// Sized to the current screen, which can differ from outlineBuffer if the screen changed
		// since OnEnable.
		var tmp = RenderTexture.GetTemporary(Screen.width, Screen.height, 0, textureFormat);
		Graphics.SetRenderTarget(tmp);
		GL.Clear(false, true, Color.black);
		
		return tmp;
	}
	
	private void drawMeshes() {
		MeshFilter[] meshFilters = target.GetComponentsInChildren<MeshFilter>();
		
		for (int rIdx = 0, rLen = meshFilters.Length; rIdx != rLen; ++rIdx) {
			MeshFilter meshFilter   = meshFilters[rIdx];
			var renderer            = meshFilter.GetComponent<Renderer>();
			
			// Without a Renderer a mesh is skipped even when tagged ForceOutline.
			if (renderer == null) {
				continue;
			}
			// ForceOutline overrides both DontOutline and a disabled renderer; without it, either
			// one excludes the mesh.
			if (!meshFilter.CompareTag("ForceOutline") && (meshFilter.CompareTag("DontOutline") || !renderer.enabled)) {
				continue;
			}
			
			Graphics.DrawMeshNow(meshFilter.sharedMesh, meshFilter.transform.localToWorldMatrix);
		}

		// Skinned meshes are drawn from their shared mesh as stored, at the renderer's transform,
		// without the current skinning.
		SkinnedMeshRenderer[] skinnedRenderers = target.GetComponentsInChildren<SkinnedMeshRenderer>();

		for (int rIdx = 0, rLen = skinnedRenderers.Length; rIdx != rLen; ++rIdx) {
			SkinnedMeshRenderer skinnedRenderer = skinnedRenderers[rIdx];

			if (!skinnedRenderer.CompareTag("ForceOutline") && (skinnedRenderer.CompareTag("DontOutline") || !skinnedRenderer.enabled)) {
				continue;
			}

			Graphics.DrawMeshNow(skinnedRenderer.sharedMesh, skinnedRenderer.transform.localToWorldMatrix);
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
