/*
 * Saves the edited level every interval into a small ring of numbered slot files, skipping
 * intervals with no changes or while paused, and saves it once more to an unnumbered persistent
 * file on destroy. setLevel supplies the level and starts the timed loop, restarting it on each
 * call. Start recovers the slot counter from the newest existing slot file so rotation continues
 * across sessions, and getPersistentLevel reads the persistent file back.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace LevelEditor {
    public class AutoSave : MonoBehaviour {
        public string autosaveFileNamePrefix = "_autosave";
        [Tooltip("Time between autosaves, in seconds")]
        public int autosaveInterval = 300;
        public int autosaveSlots = 3;
        [HideInInspector] public bool paused;

        private CustomLevel currentLevel;

        private int currentAutosaveIndex;

        void Start()
        {
            // The next save increments before writing, so the newest existing slot is not the
            // first one overwritten.
            currentAutosaveIndex = getNewestAutosaveIndex();
        }

        void OnDestroy()
        {
            // Writes whichever level setLevel last supplied.
            savePersistentLevel();
        }

        public void setLevel(CustomLevel level) {
            this.currentLevel = level;
            // Stopping first keeps a single loop running and restarts its interval for the new
            // level.
            StopAllCoroutines();
            StartCoroutine(doAutosave());
        }

        public CustomLevel getPersistentLevel() {
            var autosavePath = IO.getPathForFilename(autosaveFileNamePrefix);
            try {
                if (IO.doesPathExist(autosavePath)) {
                    return IO.loadLevel(autosavePath);
                }
                return null;
            } catch (Exception) {
                return null;
            }
        }

        private void savePersistentLevel() {
            IO.saveLevel(IO.getPathForFilename(autosaveFileNamePrefix), currentLevel);
        }

        private void makeAutosave() {
            // Pre-increment then modulo: with 3 slots and index 2, the counter becomes 3 and the
            // file is the prefix plus 0; the counter keeps growing while the slot cycles 0, 1, 2.
            var filename = autosaveFileNamePrefix + (++currentAutosaveIndex % autosaveSlots);
            IO.saveLevel(IO.getPathForFilename(filename), currentLevel);
        }

        private IEnumerator doAutosave() {
            while (true) {
                // Realtime waits keep saving on schedule even when timeScale is 0.
                yield return new WaitForSecondsRealtime(autosaveInterval);

                // Wait until we're no longer paused
                while (paused) yield return new WaitForSecondsRealtime(5);

                // No changes were made in the meantime
                if (!currentLevel.changed) continue;

                makeAutosave();
            }
        }

        /// <summary>
        /// Reads the last character of the newest slot file's name as its index, so only
        /// single-digit slots are recovered; no files, no match or a non-digit give 0.
        /// </summary>
        private int getNewestAutosaveIndex() {
            var allPaths = IO.getFilePaths();
            if (allPaths.Length == 0) return 0;

            // The persistent file has no slot number and is left out.
            var autosavePaths = allPaths.Where(path => path.StartsWith(autosaveFileNamePrefix) && path != autosaveFileNamePrefix).ToArray();

            var newest = IO.getNewestFromPaths(autosavePaths);
            if (newest == null) return 0;

            int index;
            if (int.TryParse(newest.Substring(newest.Length - 1, 1), out index)) {
                return index;
            }

            return 0;
        }
    }
}
