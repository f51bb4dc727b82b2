using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace LevelEditor {
    /// <summary>
    /// Writes custom levels to files in the levels folder and reads them back. A theme is stored by
    /// its id and a piece by its asset name, so both must stay unique.
    /// </summary>
    public static class IO {
        const string extension = ".conduct";

        [Serializable]
        private class LevelFile {
            public string theme;
            public CustomLevel.Properties properties;
            public PieceFile[] pieces;
        }

        [Serializable]
        private class PieceFile {
            public string piece;
            public float x, y, z, rotation;
            public bool flipped;
            public StationProperties stationProperties;
            // Indexes of the saved pieces a train or car stands on; null for every other piece.
            public int[] connectedTracks;
        }

        public static string folderPath {
            get {
                string path = Path.Combine(Application.persistentDataPath, "Levels");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string getPathForFilename(string filename) {
            return folderPath + Path.DirectorySeparatorChar + filename + extension;
        }

        public static bool doesPathExist(string path) {
            return File.Exists(path);
        }

        /// <summary>
        /// The names of the saved levels, without folder or extension.
        /// </summary>
        public static string[] getFilePaths() {
            return Directory.GetFiles(folderPath, "*" + extension).Select(Path.GetFileNameWithoutExtension).ToArray();
        }

        /// <summary>
        /// The name of the level file written last, or null when there is none.
        /// </summary>
        public static string getNewestFromPaths(string[] paths) {
            return paths.OrderByDescending(path => File.GetLastWriteTimeUtc(getPathForFilename(path))).FirstOrDefault();
        }

        public static void saveLevel(string path, CustomLevel level) {
            var instances = level.placedPieces;
            var file = new LevelFile {
                theme = level.theme.id,
                properties = level.properties,
                pieces = instances.Select(instance => new PieceFile {
                    piece = instance.piece.name,
                    x = instance.position.x,
                    y = instance.position.y,
                    z = instance.position.z,
                    rotation = instance.rotation,
                    flipped = instance.flipped,
                    stationProperties = instance.stationProperties,
                    connectedTracks = instance.wagonProperties == null ? null : instance.wagonProperties.connectedTracks.Select(track => instances.IndexOf(track)).ToArray()
                }).ToArray()
            };
            using (var stream = File.Create(path)) {
                new BinaryFormatter().Serialize(stream, file);
            }
            // Reading the properties above marked the level as changed.
            level.changed = false;
        }

        public static CustomLevel loadLevel(string path) {
            LevelFile file;
            using (var stream = File.OpenRead(path)) {
                file = (LevelFile)new BinaryFormatter().Deserialize(stream);
            }
            var instances = file.pieces.Select(saved => new PieceInstance(Pieces.pieces.First(piece => piece.name == saved.piece)) {
                position = new Vector3(saved.x, saved.y, saved.z),
                rotation = saved.rotation,
                flipped = saved.flipped,
                stationProperties = saved.stationProperties
            }).ToList();
            for (int i = 0; i < instances.Count; i++) {
                if (file.pieces[i].connectedTracks != null) {
                    instances[i].wagonProperties = new WagonProperties {
                        connectedTracks = file.pieces[i].connectedTracks.Select(index => instances[index]).ToList()
                    };
                }
            }
            return new CustomLevel(instances, Themes.themes.First(theme => theme.id == file.theme), file.properties);
        }
    }
}
