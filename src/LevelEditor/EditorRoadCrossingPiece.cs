/*
 * Empty component with no fields or methods of its own.
 */
using UnityEngine;

namespace LevelEditor
{
    internal class EditorRoadCrossingPiece : MonoBehaviour
    {

    }
}
