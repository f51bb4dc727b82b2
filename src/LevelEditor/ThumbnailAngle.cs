/*
 * Lists the two thumbnail angles, isometric and top-down.
 */
namespace LevelEditor {
    public enum ThumbnailAngle {
        isometric,
        topdown
    }
}
