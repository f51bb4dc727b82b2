/*
 * Publishes the pieces of an assigned PieceList through a static array. The array is filled in
 * Awake, so it stays null until this component wakes.
 */
using UnityEngine;
using System.Linq;

namespace LevelEditor {
    public class Pieces : MonoBehaviour {
        [SerializeField] private PieceList pieceList;

        static Piece[] _pieces;
        public static Piece[] pieces { get { return _pieces; } }

        private void OnValidate() {
            if (pieceList == null) {
                Debug.LogError("No PieceList assigned!", this);
                return;
            }

            // Groups pieces by asset name and logs one error per name used more than once; two
            // assets sharing a name give one error.
            var duplicatePieces = pieceList.pieces
                .GroupBy(x => x.name)
                .Where(g => g.Count() > 1)
                .Select(x => x.Key);

            foreach (string duplicate in duplicatePieces) {
                Debug.LogErrorFormat("Multiple pieces with asset name {0}. Piece assets need unique names.", duplicate);
            }
        }

        private void Awake() {
            _pieces = pieceList.pieces;
        }

    }

}
