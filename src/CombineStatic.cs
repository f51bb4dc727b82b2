/*
 * Merges the meshes of active objects on layer 14, taken from this object's children or from the
 * whole scene, into new child objects, one for each material bucket. Each source renderer is
 * disabled as it is queued. A bucket overflows to a new name before reaching 32767 vertices. Every
 * produced object is reported through didProduceMesh, and destroyEmpty then removes the layer-14
 * objects. UnityEventWithGameObject gives that event a GameObject argument that can be set in the
 * inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class UnityEventWithGameObject : UnityEvent<GameObject>
{
}

public class CombineStatic : MonoBehaviour
{
	[SerializeField]
	private bool combineOnStart;

	public bool onlyChildren = true;

	public bool destroyEmpty = false;

	public bool hideIfTooLow = true;

	public float lowlimit = 1;

	public bool showDebugOutput = false;

	public bool addRenderOrderComponent = true;

	public UnityEventWithGameObject didProduceMesh;

	void Start()
	{
		if (combineOnStart)
		{
			combine(onlyChildren);
		}
	}

	public void combine(bool onlyChildren)
	{
		Transform[] trans;
		if (onlyChildren)
		{
			// GetComponentsInChildren also returns this object's own Transform, while
			// FindObjectsOfType gathers active objects across the loaded scenes.
			trans = GetComponentsInChildren<Transform>();
		}
		else
		{
			trans = Transform.FindObjectsOfType<Transform>();
		}
		Dictionary<string, CombineInstanceAndMaterial> matsCombine = new Dictionary<string, CombineInstanceAndMaterial>();
		foreach (Transform t in trans)
		{
			// activeSelf checks only the object's own flag, so a child of an inactive parent still
			// qualifies.
			if (t.gameObject.activeSelf && t.gameObject.layer == 14)
			{
				MeshRenderer rend = t.GetComponent<MeshRenderer>();
				if (rend)
				{
					processStatic(rend, matsCombine);
				}
			}
		}
		foreach (KeyValuePair<string, CombineInstanceAndMaterial> m in matsCombine)
		{
			GameObject combinedGameObject = new GameObject();
			Mesh cmesh = new Mesh();
			if (showDebugOutput)
			{
				Debug.Log("Combining " + m.Value.material.name + " on " + name);
			}
			// Each bucket becomes one mesh. Parenting with worldPositionStays false keeps it in
			// this object's local space, which matches the matrices built in processMeshMaterial.
			cmesh.CombineMeshes(m.Value.combineInstance.ToArray());
			MeshFilter mf = combinedGameObject.AddComponent<MeshFilter>();
			mf.sharedMesh = cmesh;
			MeshRenderer mr = combinedGameObject.AddComponent<MeshRenderer>();
			mr.sharedMaterial = m.Value.material;
			combinedGameObject.transform.SetParent(transform, false);
			combinedGameObject.name = "Combined mesh for " + m.Value.material.name;
			if (didProduceMesh != null) { didProduceMesh.Invoke(combinedGameObject); }
		}
		if (destroyEmpty)
		{
			// Destroys every gathered layer-14 object whether or not it was combined, including
			// this object if it is on that layer.
			foreach (Transform t in trans)
			{
				if (t.gameObject.layer == 14)
				{
					Destroy(t.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Bucket values are structs, so any change to vertexCount must be written back into the
	/// dictionary.
	/// </summary>
	private struct CombineInstanceAndMaterial
	{
		public Material material;
		public List<CombineInstance> combineInstance;
		public int vertexCount;
	}

	private void processStatic(Renderer r, Dictionary<string, CombineInstanceAndMaterial> ms)
	{
		// Renderers with zero or several materials are skipped and stay visible.
		if (r.sharedMaterials.Length != 1)
		{
			if (showDebugOutput)
			{
				Debug.Log(r.name + ": Invalid number of materials (" + r.sharedMaterials.Length + ")");
			}
			return;
		}
		if (hideIfTooLow)
		{
			// With lowlimit 1, an object at y = -1.5 is hidden and left out of the combine.
			if (r.transform.position.y < -lowlimit)
			{
				r.enabled = false;
				if (showDebugOutput)
				{
					Debug.Log(r.name + ": position too low, hiding");
				}
				return;
			}
		}
		Mesh mesh = r.GetComponent<MeshFilter>().sharedMesh;
		Transform t = r.transform;

		processMeshMaterial(mesh, r.sharedMaterial, t, ms);

		// This runs even when processMeshMaterial returned early on a missing mesh or material,
		// leaving that renderer hidden and not combined.
		r.enabled = false;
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
			// Keeps each combined mesh under the 16-bit index limit; a full bucket overflows to
			// name-2, name-2-2 and so on. A mesh over the limit takes an empty bucket alone.
			if (cim.vertexCount == 0 || cim.vertexCount + vertsInMesh < 32767)
			{
				break;
			}
			// For example, if "Rock" already holds 30000 vertices, a 3000-vertex mesh gives 33000,
			// so it moves on to "Rock-2".
			matName = matName + "-2";
		}
		cim.combineInstance.Add(ci);
		cim.vertexCount += vertsInMesh;
		// The list is shared by reference, but the struct copy must be stored back or the new
		// vertexCount would be lost.
		ms[matName] = cim;
	}


	/// <summary>
	/// On first use of a name it adds an empty bucket with vertexCount 0.
	/// </summary>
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
}
