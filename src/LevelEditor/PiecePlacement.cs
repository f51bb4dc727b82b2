/*
 * Reports whether an identical piece is already placed: same asset, position, rotation and flip.
 * Positions compare with Unity's approximate Vector3 equality, and rotations compare as exact
 * floats against the stored wrapped value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LevelEditor {
    public static class PiecePlacement {

        public static bool isPieceDuplicatePlacement(List<PieceInstance> placedPieces, Piece piece, Vector3 position, float rotation, bool flipped) {
            return placedPieces.Exists(
                delegate (PieceInstance instance) {
                    return instance.piece == piece
                    && instance.position == position
                    && instance.rotation == rotation
                    && instance.flipped == flipped;
               });

        }


    }
}
