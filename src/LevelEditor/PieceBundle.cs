using UnityEngine;

namespace LevelEditor {
    /// <summary>
    /// A theme of the level editor: its island and music, and the pieces a chest unlocks with it.
    /// </summary>
    [CreateAssetMenu]
    public class PieceBundle : ScriptableObject {

        public string id;
        public GameObject island;
        public AudioClip music;
        public Sprite sprite;
        public Sprite selectedIslandSprite;
        public Sprite deselectedIslandSprite;
        public Sprite largeIslandSprite;
        public int pieceCount;
        public Piece[] examplePieces;

    }
}
