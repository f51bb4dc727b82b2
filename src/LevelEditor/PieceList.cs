/*
 * ScriptableObject asset, made from the Create asset menu, holding an array of pieces.
 */
using UnityEngine;

namespace LevelEditor {
    [CreateAssetMenu]
    public class PieceList : ScriptableObject {

        public Piece[] pieces;


    }
}
