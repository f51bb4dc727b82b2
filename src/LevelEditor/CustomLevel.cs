/*
 * Holds a custom level's placed pieces, theme and properties, and owns the island object built
 * from the theme. Every mutation sets the changed flag. The mode methods switch each piece between
 * editor and play setup and rebuild the island.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LevelEditor {
    public class CustomLevel {
        private List<PieceInstance> _placedPieces;
        private PieceBundle _theme;
        private Properties _properties;
        public bool changed;
        
        [Serializable]
        public class Properties {
            [SerializeField]
            private int _passengerTarget = 100;
            [SerializeField]
            private int _timeLimit = 200;
            [SerializeField]
            private string _name = string.Empty;
            public int passengerTarget{
                get {
                    return _passengerTarget;
                }
                set {
                    // Values below 1 become 1, e.g. setting 0 or -5 stores 1; timeLimit below
                    // follows the same rule.
                    _passengerTarget = Math.Max(value,1);
                }
            }
            public int timeLimit {
                get {
                    return _timeLimit;
                }
                set {
                    _timeLimit = Math.Max(value,1);
                }
            }
            public string name {
                get {
                    return _name;
                }
                set {
                    // null is stored as an empty string.
                    _name = value ?? string.Empty;
                }
            }
        }

        /// <summary>
        /// A new level starts with the first theme, default properties and changed true, because
        /// the setters used here set it.
        /// </summary>
        public CustomLevel() {
            this._placedPieces = new List<PieceInstance>();
            this.properties = new Properties();
            this.theme = Themes.themes[0];
        }

        public CustomLevel(List<PieceInstance> instances,PieceBundle theme,Properties properties) {
            this._placedPieces = instances;
            this.properties = properties;
            this.theme = theme;
            // Reset last, since assigning properties and theme just set changed to true.
            changed = false;
        }

        private GameObject islandGameObject;
        public List<PieceInstance> placedPieces { get {
                return this._placedPieces;
            } }
        public PieceBundle theme {
            get {
                return this._theme;
            }
            set {
                if(this.islandGameObject != null) {
                    GameObject.Destroy(islandGameObject);
                }
                // Only one island exists at a time: the old one is destroyed before the new
                // theme's island is instantiated at the scene root.
                islandGameObject = GameObject.Instantiate(value.island,null);
                this._theme = value;

                changed = true;
            }
        }
        public Properties properties {
            get {
                // Any read sets changed, whether or not the caller edits the returned object.
                changed = true;
                return this._properties;
            }
            set {
                this._properties = value;
                changed = true;
            }
        }
        public void placePiece(PieceInstance instance) {
            this._placedPieces.Add(instance);
            changed = true;
        }
        public void removePlacedPiece(PieceInstance instance) {
            this._placedPieces.Remove(instance);
            // delete runs even when the instance was not in the list.
            instance.delete();
            changed = true;
        }
        /// <summary>
        /// Switches every piece to editor setup and recreates the island, just as toPlayMode does
        /// for play setup.
        /// </summary>
        public void toEditorMode() {
            this.placedPieces.ForEach(x => x.setupEditorMode());
            if(this.islandGameObject != null) {
                GameObject.Destroy(islandGameObject);
            }
            islandGameObject = GameObject.Instantiate(this.theme.island,null);
        }
        public void toPlayMode() {
            this.placedPieces.ForEach(x => x.setupPlayMode());
            if(this.islandGameObject != null) {
                GameObject.Destroy(islandGameObject);
            }
            islandGameObject = GameObject.Instantiate(this.theme.island,null);
        }
        /// <summary>
        /// Deletes every piece, empties the list and destroys the island; changed is left as it
        /// was.
        /// </summary>
        public void destroy() {
            this.placedPieces.ForEach(instance => instance.delete());
            this.placedPieces.Clear();
            GameObject.Destroy(islandGameObject);
        }
    }
}
