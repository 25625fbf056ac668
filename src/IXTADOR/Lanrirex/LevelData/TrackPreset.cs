using UnityEngine;
using AdvancedInspector;

namespace IXTADOR.Lanrirex.LevelData
{
    // Analogue to a Map Resource.
    public class TrackPreset : ScriptableObject
    {
        /// <summary>
        /// Segments are listed in the order the preset supplies them.
        /// </summary>
        public TrackSegment[] trackSegments;
    }
}
