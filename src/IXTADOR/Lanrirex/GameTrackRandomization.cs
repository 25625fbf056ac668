/*
 * Picks the track segments GameTrack decodes, stepping through an ordered list of brackets. A
 * Random bracket draws a weighted preset and a random segment from it, and moves to the next
 * bracket once trackTime passes its duration. A Serial bracket returns segments in order and moves
 * on once they run out. The last bracket is never left. Initilaize sets the starting bracket, and
 * AdvanceTrackTimer accumulates the time used for Random brackets.
 */
using UnityEngine;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Lanrirex.LevelData;
namespace IXTADOR.Lanrirex
{
    [System.Serializable]
    public class GameTrackRandomization : MonoBehaviour
    {
        [System.Serializable]
        public class WeightedSegment
        {
            [Range(0, 100)]
            public float weight;
            public TrackPreset segments;
        }
        [System.Serializable]
        public class Bracket
        {
            public enum eDecodeType
            {
                Random, Serial
            }
            public string description;
            public eDecodeType decodeType;
            public float durationInSeconds;
            public WeightedSegment[] weightedSegments;
            /// <summary>
            /// Example: weights 20, 30, 50 give a total of 100. A draw of 45 passes the first entry
            /// (45 &gt; 20), leaves 25, and returns the second, since 25 ≤ 30. If no entry matches,
            /// null is returned.
            /// </summary>
            public TrackPreset WeightedPreset()
            {
                float hatWeight = 0.0f;

                for (int i = 0; i < weightedSegments.Length; i++)
                {
                    hatWeight += weightedSegments[i].weight;
                }
                float draw = Random.Range(0.0f, hatWeight);
                for (int i = 0; i < weightedSegments.Length; i++)
                {
                    WeightedSegment wv = weightedSegments[i];

                    if (draw <= wv.weight)
                    {
                        return wv.segments;
                    }
                    draw -= wv.weight;
                }

                return null;
            }
           
        }

        public float durationInSeconds;
        public Bracket[] trackBrackets;
        /// <summary>
        /// Current bracket; it only moves forward and stops at the last one.
        /// </summary>
        int bracketIndex;
        DataVar<bool>firstTimeUserVar;

        public float trackTime;

        /// <summary>
        /// Next segment position within a Serial bracket.
        /// </summary>
        int serialIndex;

        /// <summary>
        /// Starts at bracket 1 instead of 0 when the first-time-user flag is false. If the table is
        /// missing, play starts at bracket 0.
        /// </summary>
        public void Initilaize()
        {

            bracketIndex = 0;
            serialIndex = 0;
            // Check for First Time User
            DataTable DT = DataManager.Instance.GetTableByName("GameGlobalsTable");
            if ( DT != null )
            {
                firstTimeUserVar = DT.GetBool("first_time_user_experience", true);
                if ( firstTimeUserVar.Value == false)
                {
                    bracketIndex = 1; // not first time user, skip bracket 0
                }
            }
        }


        /// <summary>
        /// Advances the track timer. When the time exceeds the segment duration in seconds,
        /// the GetSegmentForDecode function will return the next bracket
        /// </summary>
        /// <param name="dt">Dt.</param>
        public void AdvanceTrackTimer( float dt ){
            trackTime += dt;
        }
        public TrackSegment GetSegmentForDecode()
        {
            
            Bracket bracket = trackBrackets[bracketIndex];
            // new bracket logic
            float bracketDuration = bracket.durationInSeconds;
            
            // The timed switch applies only to Random brackets. When trackTime is over the
            // duration in the last bracket, it stays there and trackTime keeps growing.
            if (bracket.decodeType == Bracket.eDecodeType.Random)
                if (trackTime > bracketDuration)
                {
                    if ( bracketIndex < trackBrackets.Length -1)
                    {
                        trackTime = 0.0f;  // new track time
                        bracketIndex++;
                        bracket = trackBrackets[bracketIndex];
                        serialIndex = 0;
                    }
                }
            
            // A preset is drawn on every call, Serial brackets included, so the serial position
            // indexes whichever preset was drawn this time.
            TrackPreset randomPreset = bracket.WeightedPreset();

            int randomTrackIndex = 0;
            if ( bracket.decodeType == Bracket.eDecodeType.Serial )
            {
                randomTrackIndex = serialIndex;
                // When the serial position passes the end, index 0 is returned and serialIndex
                // becomes 1 for the next call. If a later bracket exists, it becomes current and
                // its preset is drawn; if that bracket is Random, the 0 is replaced below. In the
                // last bracket, the order simply wraps.
                if (randomTrackIndex >= randomPreset.trackSegments.Length)
                {
                    serialIndex = 1;    // index 0 is returned now
                    randomTrackIndex = 0;
                    if ( bracketIndex < trackBrackets.Length-1 )
                    {
                        trackTime = 0.0f;  // new track time
                        bracketIndex++;
                        bracket = trackBrackets[bracketIndex];
                        randomPreset = bracket.WeightedPreset();
                    }
                } else {
                    serialIndex++;
                }
            }
            if (bracket.decodeType == Bracket.eDecodeType.Random )
                randomTrackIndex = Random.Range(0, randomPreset.trackSegments.Length);

            TrackSegment trackSegment = null;
            // An out-of-range index is logged and null is returned.
            if (randomTrackIndex < randomPreset.trackSegments.Length)
            {
                trackSegment = randomPreset.trackSegments[randomTrackIndex];
            }
            else
            {
                MWLog.LogError("ILLEGAL INDEX:" + randomTrackIndex);
            }
            return trackSegment;
        }
    }
}
