using UnityEngine;

namespace LevelEditor {
    /// <summary>
    /// Opens the edit panel of a placed piece that has one, which only stations have.
    /// </summary>
    public class InteractionManager : MonoBehaviour {
        [SerializeField] private StationEditUI stationEditUI;

        public bool hasInteraction(PieceType type) {
            return type == PieceType.station;
        }

        public void interact(PieceInstance instance, Vector3 mousePosition) {
            stationEditUI.open(instance);
        }

        public void stopInteraction() {
            stationEditUI.close();
        }
    }
}
