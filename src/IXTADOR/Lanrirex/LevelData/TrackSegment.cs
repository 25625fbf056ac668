/*
 * Stores one track segment as a ScriptableObject: three lanes of cells, where each cell lists tile
 * prefabs and integer positions, plus flags describing when the segment may be used. Size reports
 * the cell count of the longest lane.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AdvancedInspector;

namespace IXTADOR.Lanrirex.LevelData
{
    // Analogue to a Map Resource.
    [Serializable]
    public class TrackSegment : ScriptableObject
    {
        [Serializable]
        public class Cell
        {
            // prefab references: tile types & artifacts (from resources?):
            public List<GameObject> tiles;
            public List<int> positions;
        }

        [Header("Rules for Use:")]
        [Inspect]
        [Enum(true)]
        public eSegmentFlags usageFlags;

        [Header("Obstacles")]
        [DontAllowSceneObject]
        public Cell[] lane00;
        [DontAllowSceneObject]
        public Cell[] lane01;
        [DontAllowSceneObject]
        public Cell[] lane02;

        // Cached returns
        int maxLaneLength;

        /// <summary>
        /// The cached value is reused only when positive, so a segment whose lanes are all empty
        /// recomputes on every call. All three lane arrays must be non-null, and lane edits made
        /// after the first call are not reflected.
        /// </summary>
        public int Size()
        {
            if(maxLaneLength > 0)
            {
                return maxLaneLength;
            }

            maxLaneLength = Mathf.Max(lane00.Length, lane01.Length);
            maxLaneLength = Mathf.Max(maxLaneLength, lane02.Length);

            return maxLaneLength;
        }
    }
}
