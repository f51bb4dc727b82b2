/*
 * Provides context-menu commands that show every child mesh renderer or hide only those on the
 * layer named Static. It also holds the per-material bucketing used by CombineStatic, without the
 * height check or renderer disabling. OnValidate trims outputToAssetPath to the form shown in its
 * tooltip.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombineStaticEditor : MonoBehaviour
{
	[SerializeField]
	private bool combineOnStart;

	[SerializeField]
	[Tooltip("E.g. Meshes/combinedMesh")]
	private string outputToAssetPath;

	[SerializeField]
	private GameObject tempEnable;

	public bool showDebugOutput = false;

	void Start()
	{
	}

	[ContextMenu("Enable renderers")]
	public void enableRenderers()
	{
		// Enabling covers every child renderer on any layer, while the disable command touches
		// only the Static layer.
		MeshRenderer[] ms = GetComponentsInChildren<MeshRenderer>();
		for (int i = 0; i < ms.Length; i++)
		{
			ms[i].enabled = true;
		}
	}

	[ContextMenu("Disable renderers")]
	public void disableRenderers()
	{
		MeshRenderer[] ms = GetComponentsInChildren<MeshRenderer>();
		for (int i = 0; i < ms.Length; i++)
		{
			// NameToLayer returns -1 when no Static layer is defined, so then no renderer matches.
			if (ms[i].gameObject.layer == LayerMask.NameToLayer("Static"))
			{
				ms[i].enabled = false;
			}
		}
	}

	private void processStatic(Renderer r, Dictionary<string, CombineInstanceAndMaterial> ms)
	{
		if (r.sharedMaterials.Length != 1)
		{
			if (showDebugOutput)
			{
				Debug.Log(r.name + ": Invalid number of materials (" + r.sharedMaterials.Length + ")");
			}
			return;
		}
		// Unlike CombineStatic, this has no low-position check and leaves the renderer enabled.
		Mesh mesh = r.GetComponent<MeshFilter>().sharedMesh;

		Transform t = r.transform;
		processMeshMaterial(mesh, r.sharedMaterial, t, ms);
	}

	private void processMeshMaterial(Mesh mesh, Material material, Transform t, Dictionary<string, CombineInstanceAndMaterial> ms)
	{
		if (mesh == null)
		{
			Debug.Log("Missing mesh");
			return;
		}
		if (material == null)
		{
			Debug.Log("Missing material");
			return;
		}
		CombineInstance ci = new CombineInstance
		{
			mesh = mesh,
			transform = transform.worldToLocalMatrix * t.localToWorldMatrix
		};
		string matName = material.name;
		int vertsInMesh = mesh.vertices.Length;
		CombineInstanceAndMaterial cim;
		while (true)
		{
			cim = getCombineInstance(material, matName, ms);
			// A bucket overflows to name-2, then name-2-2 and so on, once adding this mesh would
			// reach 32767 vertices.
			if (cim.vertexCount + vertsInMesh < 32767)
			{
				break;
			}
			matName = matName + "-2";
		}
		cim.combineInstance.Add(ci);
		cim.vertexCount += vertsInMesh;
		// Writes the struct copy back so the updated vertexCount is kept.
		ms[matName] = cim;
	}


	private CombineInstanceAndMaterial getCombineInstance(Material material, string materialName, Dictionary<string, CombineInstanceAndMaterial> ms)
	{
		if (!ms.ContainsKey(materialName))
		{
			ms[materialName] = new CombineInstanceAndMaterial
			{
				material = material,
				combineInstance = new List<CombineInstance>()
			};
		}
		return ms[materialName];
	}

	void OnValidate()
	{
		if (outputToAssetPath != null)
		{
			if (outputToAssetPath.StartsWith("Assets/"))
			{
				// For example, "Assets/Meshes/combinedMesh.asset" becomes "Meshes/combinedMesh".
				outputToAssetPath = outputToAssetPath.Substring("Assets/".Length);
			}
			if (outputToAssetPath.EndsWith(".asset"))
			{
				outputToAssetPath = outputToAssetPath.Substring(0, outputToAssetPath.Length - ".asset".Length);
			}
		}
	}

	private struct CombineInstanceAndMaterial
	{
		public Material material;
		public List<CombineInstance> combineInstance;
		public int vertexCount;
	}
}
