using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace LevelEditor {

    /* PieceInstance wrappers
        these wrapper classes hold info for certain pieces (such as stations and wagons) 
        and since they are in the PieceInstance class, can be edited when the pieces get edited
    */

    /// <summary>
    /// Materials and spawn-rules for a station
    /// </summary>
    [System.Serializable]
    public class StationProperties {
        /// <summary>
        /// Indexes the station prefab's materials and StationEditUI's four buttons, so it is
        /// expected to be 0 to 3.
        /// </summary>
        public int type;
        public bool generateType1;
        public bool generateType2;
        public bool generateType3;
        /// <summary>
        /// A new station generates only type 0 passengers.
        /// </summary>
        public bool generateType0 = true;
    }

    /// <summary>
    /// Wrapper for wagons: holds the connected tracks
    /// </summary>
    public class WagonProperties {
        public IEnumerable<PieceInstance> connectedTracks;
        /// <summary>
        /// Treats the first connected track as the train connection. Throws when connectedTracks is
        /// empty.
        /// </summary>
        public PieceInstance trainConnectionTrack { get { return connectedTracks.ElementAt(0); } }
    }
}
