/*
 * Enumerates seven piece kinds, from track and switches to cars and decorations.
 */
namespace LevelEditor {
    public enum PieceType {
        track,
        trackSwitch,
        station,
        train,
        road,
        car,
        decoration
    };
}
