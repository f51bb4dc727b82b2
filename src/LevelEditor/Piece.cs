using UnityEngine;

namespace LevelEditor {
    /// <summary>
    /// A piece that the level editor places: the prefab played, its editor stand-in and its button.
    /// </summary>
    [CreateAssetMenu]
    public class Piece : ScriptableObject {

        public PieceType type;
        public GameObject prefab;
        public GameObject editorSubstitute;
        public Texture2D thumbnail;
        public string editorName;
        public float flippedThumbnailRotation;
        public PieceBundle pieceBundle;
        public AudioClip buildSound;
        public bool snap;
        public bool symmetrical;

    }
}
