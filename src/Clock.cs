using UnityEngine;

/// <summary>
/// Builds a ring-segment mesh from start to end of a full turn, regenerating it whenever an
/// inspector field changes, including in edit mode.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
public class Clock : MonoBehaviour {
	public int components = 10;
	/// <summary>
	/// Shadow copies of the public fields let Update spot a change and rebuild only then.
	/// </summary>
	private int _components = 10;

	public Color color = Color.green;
	private Color _color = Color.green;

	[Range(0f, 1f)] public float start = 0f;
	private float _start = 0f;

	[Range(0f, 1f)] public float end = 1f;
	private float _end = 1f;

	[HideInInspector] public Vector3[] vertices;
	[HideInInspector] public Vector3[] normals;
	[HideInInspector] public Color[] colors;
	[HideInInspector] public int[] faces;

	private static int VERTEX_INNER = 0;
	private static int VERTEX_OUTER = 1;

	private MeshFilter meshFilter;

	void Awake() {
		meshFilter = GetComponent<MeshFilter>();

		generateMesh(true);
		updateMesh();
	}

	void Update()
	{
		bool updateComponents = _components != components;
		if (updateComponents || _color != color || _start != start || _end != end) {
			_components = components;
			_color = color;
			_start = start;
			_end = end;

			// An empty or inverted range destroys the mesh; updateMesh makes a new one once the
			// range is valid again.
			if (start >= end) {
				Destroy(meshFilter.sharedMesh);
				meshFilter.sharedMesh = null;
				return;
			}

			// Arrays are reallocated only when the component count changed; otherwise they are
			// overwritten in place.
			generateMesh(updateComponents);
			updateMesh();
		}
	}


	private void generateMesh(bool updateComponents) {
		if (updateComponents) {
			// Two centre vertices plus an inner and outer vertex per component; 10 components give
			// 22 vertices.
			vertices = new Vector3[2 + components * 2];
			normals = new Vector3[2 + components * 2];
			colors = new Color[components * 2 + 2];
			// Four triangles per component plus two closing ones; 10 components give 126 indices,
			// though component 0 fills only two of its four slots.
			faces = new int[components * 4 * 3 + 6];
		}

		vertices[0] = new Vector3(0.5f, 0, 0);
		vertices[1] = new Vector3(-0.5f, 0, 0);

		normals[0] = new Vector3(-1, 0, 0);
		normals[1] = new Vector3(1, 0, 0);

		for (int i = 0 ; i < components ; i++) {
			// Percentage of clock, as a number between 0 and 1
			float percent = (float) i / (components - 1);
			// Percentage clamped between the start and the end
			percent = Mathf.Clamp(percent, start, end);

			float y = Mathf.Cos(percent * Mathf.PI * 2f) * 0.5f;
			float z = Mathf.Sin(percent * Mathf.PI * 2f) * 0.5f;

			vertices[vertexIndex(i, VERTEX_INNER)] = new Vector3(0.5f, y, z);
			vertices[vertexIndex(i, VERTEX_OUTER)] = new Vector3(-0.5f, y, z);

			normals[vertexIndex(i, VERTEX_INNER)] = new Vector3(0f, y, z);
			normals[vertexIndex(i, VERTEX_OUTER)] = new Vector3(0f, y, z);

			if (i == 0) {
				// Triangle from center to middle to inner
				faces[faceIndex(0, 0, 0)] = 0;
				faces[faceIndex(0, 0, 1)] = vertexIndex(0, VERTEX_OUTER);
				faces[faceIndex(0, 0, 2)] = vertexIndex(0, VERTEX_INNER);

				// Triangle from center to outer to middle
				faces[faceIndex(0, 1, 0)] = 0;
				faces[faceIndex(0, 1, 1)] = 1;
				faces[faceIndex(0, 1, 2)] = vertexIndex(0, VERTEX_OUTER);
			}
			else {
				int previous = i - 1;

				// Clockwise triangle from center to previous inner to current inner
				faces[faceIndex(i, 0, 2)] = 0;
				faces[faceIndex(i, 0, 1)] = vertexIndex(i, VERTEX_INNER);
				faces[faceIndex(i, 0, 0)] = vertexIndex(previous, VERTEX_INNER);

				// Clockwise triangle from previous inner to current inner to previous outer
				faces[faceIndex(i, 1, 2)] = vertexIndex(i, VERTEX_INNER);
				faces[faceIndex(i, 1, 1)] = vertexIndex(previous, VERTEX_OUTER);
				faces[faceIndex(i, 1, 0)] = vertexIndex(previous, VERTEX_INNER);

				// Clockwise triangle from current inner to current outer to previous outer
				faces[faceIndex(i, 2, 2)] = vertexIndex(i, VERTEX_INNER);
				faces[faceIndex(i, 2, 1)] = vertexIndex(i, VERTEX_OUTER);
				faces[faceIndex(i, 2, 0)] = vertexIndex(previous, VERTEX_OUTER);

				// Clockwise triangle from current outer to previous outer to the outer
				faces[faceIndex(i, 3, 2)] = 1;
				faces[faceIndex(i, 3, 1)] = vertexIndex(previous, VERTEX_OUTER);
				faces[faceIndex(i, 3, 0)] = vertexIndex(i, VERTEX_OUTER);
			}
		}

		// Closing triangle 1
		faces[faceIndex(components, 0, 2)] = 0;
		faces[faceIndex(components, 0, 1)] = vertexIndex(components - 1, VERTEX_OUTER);
		faces[faceIndex(components, 0, 0)] = vertexIndex(components - 1, VERTEX_INNER);

		// Closing triangle 2
		faces[faceIndex(components, 1, 2)] = 0;
		faces[faceIndex(components, 1, 1)] = 1;
		faces[faceIndex(components, 1, 0)] = vertexIndex(components - 1, VERTEX_OUTER);

		// Every vertex takes the same color, so a color change needs no new geometry.
		for (int i = 0 ; i < components * 2 + 2 ; i++) {
			colors[i] = color;
		}
	}


	// Calculate the index of a face, given a component index ([0 , components - 1]), a face index ([0 , 3]) and a vertex index ([0, 2]).
	// Faces are clockwise implying that the center of a standard clock is the outside of this clock
	private int faceIndex(int component, int face, int vertex) {
		// Allow accessing -1 as the last component for last equals first
		if (component < 0) component += components;

		// Each component owns 12 index slots; component 2, face 1, vertex 0 maps to 27.
		return component * 4 * 3 + face * 3 + vertex;
	}

	// Calculate the index of a vertex, given a component index ([0 , components - 1]) and a vertex ([0, 2])
	// Faces are clockwise implying that the center of a standard clock is the outside of this clock
	private int vertexIndex(int component, int vertex) {
		// Allow accessing -1 as the last component for last equals first
		if (component < 0) component += components;

		// Slots 0 and 1 hold the centre vertices, so component 3's outer vertex is at 2 + 6 + 1 =
		// 9.
		return 2 + component * 2 + vertex;
	}

	private void updateMesh() {
		if (meshFilter.sharedMesh == null) {
			meshFilter.sharedMesh = new Mesh();
		}

		// Clear comes first so that assigning a smaller vertex array does not leave triangles
		// pointing past its end.
		meshFilter.sharedMesh.Clear();
		meshFilter.sharedMesh.vertices = vertices;
		meshFilter.sharedMesh.triangles = faces;
		meshFilter.sharedMesh.colors = colors;
		meshFilter.sharedMesh.normals = normals;
	}
}
