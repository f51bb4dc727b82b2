/*
 * Builds a flat editor grid at Awake from separate LineRenderer child objects, one per line, in
 * two perpendicular sets 0.5 units apart, shifted by the offsets and raised 0.01 above the ground
 * plane.
 */
using UnityEngine;

namespace LevelEditor {
    public class BuildingGrid : MonoBehaviour {
        [SerializeField] private Material lineMaterial;
        [SerializeField] private Color gridColor = Color.black;
        [SerializeField] private float lineWidth = 0.05f;
        [SerializeField] private float gridOffsetX = 0.25f;
        [SerializeField] private float gridOffsetZ = 0.25f;
        /// <summary>
        /// Half-extent: each line spans 400 units.
        /// </summary>
        private const float LINE_LENGTH = 200;
        private const float GRID_SIZE = 0.5f;

        /// <summary>
        /// Only logs; Awake still builds the lines without a material.
        /// </summary>
        private void OnValidate() {
            if (lineMaterial == null) {
                Debug.LogError("No material assigned for grid line renderers", this);
            }
        }

        void Awake() {
            // Lines run from -200 to 200 in 0.5 steps, 801 per axis, as far as each line spans.
            for (var x = -1 * LINE_LENGTH; x <= LINE_LENGTH; x += GRID_SIZE) {
                // A line of constant x running along z; for x = -200 with offset 0.25 it lies at x
                // = -199.75, from z = -199.75 to 200.25.
                var start = new Vector3 {
                    x = x + gridOffsetX,
                    y = 0.01f,
                    z = -1 * LINE_LENGTH + gridOffsetZ
                };
                var end = new Vector3 {
                    x = x + gridOffsetX,
                    y = 0.01f,
                    z = LINE_LENGTH + gridOffsetZ
                };

                drawLine(start, end);
            }

            // Second set: lines of constant z running along x, 1602 line objects in all.
            for (var z = -1 * LINE_LENGTH; z <= LINE_LENGTH; z += GRID_SIZE) {
                var start = new Vector3 {
                    x = -1 * LINE_LENGTH + gridOffsetX,
                    y = 0.01f,
                    z = z + gridOffsetZ
                };
                var end = new Vector3 {
                    x = LINE_LENGTH + gridOffsetX,
                    y = 0.01f,
                    z = z + gridOffsetZ
                };
                drawLine(start, end);
            }
        }

        /// <summary>
        /// Each call creates a new child object, destroyed along with this one.
        /// </summary>
        private void drawLine(Vector3 start, Vector3 end) {
            var tile = new GameObject("Grid line");
            tile.transform.SetParent(transform);
            var lr = tile.AddComponent<LineRenderer>();
            // Shadows are off both ways so the lines neither shade the scene nor get shaded.
            lr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            lr.receiveShadows = false;
            lr.material = lineMaterial;
            lr.startColor = lr.endColor = gridColor;
            lr.startWidth = lr.endWidth = lineWidth;
            lr.SetPositions(new[] {start, end});
        }
    }
}
