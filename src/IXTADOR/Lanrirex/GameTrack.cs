/*
 * Generates a scrolling track. Each frame, AdvanceTrack turns a speed into a frame-adjusted
 * distance and adds it to two counters: t2 spawns road decor every decorCreationRate units, and t1
 * decodes one obstacle row from a track segment every 2 units. Segments come from
 * GameTrackRandomization, or from the presetTrack when useEditorTestTrack is set. Instances are
 * taken from PoolManager or instantiated, placed by lane, and linked back to this track through
 * SceneObstacle. Awake has to finish before AdvanceTrack runs, because it initializes the
 * randomizer and binds lastTrackSegmentSpawnedVar.
 */
using System.Collections.Generic;
using UnityEngine;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Lanrirex.LevelData;
namespace IXTADOR.Lanrirex
{
    public class GameTrack : MonoBehaviour
    {

        //
        // Whereas the presetTrack is a canned development tool and can not be randomized,
        // the game uses randomized track segments
        //

        [Header("Last Run Marker")]
        public GameObject progressMarker;

        /// <summary>
        /// Distance, in t2 units, between decor spawns; PrepareInitialTrack also uses it as the
        /// spacing of the first decor row.
        /// </summary>
        public float decorCreationRate;
        public GameObject[] decorPrefabsCity, decorPrefabsPark;
        /// <summary>
        /// Z distance between lanes around lane 1, which sits at z = 0; with three lanes and
        /// spacing 2, the lanes are at z = -2, 0 and 2.
        /// </summary>
        public float laneSpacing;
        public int numLanes;
        [Header("Set this to DEBUG/Show Track Pieces:")]
        public bool bShowTrackElementsInHierarchy = false;

        /// <summary>
        /// Bound in PrepareInitialTrack; holds the name of the segment most recently handed to the
        /// decoder.
        /// </summary>
        DataVar<string> lastTrackSegmentSpawnedVar;

        GameTrackRandomization m_GameTrackRandomization;
        /// <summary>
        /// Found by object name on first access and then cached.
        /// </summary>
        public GameTrackRandomization gameTrackRandomization
        {
            get
            {
                if (m_GameTrackRandomization == null)
                {
                    m_GameTrackRandomization = GameObject.Find("_GameTrackRandomization").GetComponent<GameTrackRandomization>();
                }
                return m_GameTrackRandomization;
            }
        }

        /// <summary>
        /// Frame-adjusted distance for the current frame, set by AdvanceTrack and added to t1, t2
        /// and the global distance.
        /// </summary>
        float speed;
        /// <summary>
        /// t1 grows with obstacle distance and sets the current row index; t2 grows with decor
        /// distance scaled by speedFactorStaticPlacements and wraps at decorCreationRate.
        /// </summary>
        float t1, t2;
        public bool useEditorTestTrack;
        /// <summary>
        /// segmentIndex is the next row inside the current segment; presetIndex selects the entry
        /// of presetTrack.trackSegments that the prebuilt path is decoding.
        /// </summary>
        public int segmentIndex = 0, presetIndex = 0;
        /// <summary>
        /// presetTrack is copied from TrackEditorTest in Awake and cycled in order by
        /// DecodePrebuiltTrack.
        /// </summary>
        [Header("Track-Preset")]
        TrackPreset presetTrack;
        public TrackPreset TrackEditorTest;

        // smooth segment decode
        float decodeShift = 0;

        TrackSegment randomSegment;
        public AnimationCurve distribution;
        public bool bUseCurve = false;

        /// <summary>
        /// Decor pieces left in the current city or park run; a new run is drawn when it reaches
        /// zero.
        /// </summary>
        int DecorationCount = 0;
        public int decorCountMin = 5;
        public int decorCountMax = 15;
        /// <summary>
        /// Chance out of 100 that a new decor run is city; 66 gives city about two runs in three.
        /// </summary>
        public int decorCityPercent = 66;

        bool bIsCity = true;

        /// <summary>
        /// Awake resets useEditorTestTrack to false, so the prebuilt path runs only if the flag is
        /// set again later. The randomizer is initialized before any segment is requested.
        /// </summary>
        void Awake()
        {
            useEditorTestTrack = false;
            presetTrack = this.TrackEditorTest;

            gameTrackRandomization.Initilaize();

            PrepareInitialTrack();

            GameGlobals.ChangeLightAndCamera(false, true);
        }

        void OnEnable ()
        {

        }

        public float removeLocation = -50.0f;
        public int debugTrackTypeID = -1;

        public Transform spawnTarget;
        public Transform spawnDecorTarget;

        /// <summary>
        /// Lays down a first row of city decor and resets the row counters. lastIndex = -1 makes
        /// sure row 0 is decoded on the first pass.
        /// </summary>
        void PrepareInitialTrack()
        {
            if ( decorPrefabsCity.Length > 0 )
            {
                if ( spawnDecorTarget != null )
                {
                    int numDecor = 5;
                    for ( int i=0; i<numDecor; ++i )
                    {
                        // Offsets are measured from the world origin, not from spawnDecorTarget;
                        // with a rate of 10, the pieces go at x = 0, 10, 20, 30 and 40.
                        Vector3 offset = Vector3.zero + Vector3.right * (i * decorCreationRate) ;
                        MakeSceneElement( decorPrefabsCity, offset, Quaternion.identity );
    
                     }
                }
            }
            
            lastIndex = -1;
            segmentIndex = 0;
            presetIndex = 0;

            lastTrackSegmentSpawnedVar = GameGlobals.Instance.GameGlobalTable.GetString("last_track_segment_spawned", true);
        }
        
        public float timeAdjustedDelta
        {
            get
            {
                return speed;
            }
        }

        /// <summary>
        /// Scales per-frame speed by deltaTime × 60, so speeds are per 1/60 s; at 30 fps a speedArg
        /// of 1 becomes 2.
        /// </summary>
        float adjustedDelta (float delta)
        {   
                delta *= Time.deltaTime * 60.0f;
            
                return delta;
        }
       
        /// <summary>
        /// Decor always advances. Obstacles advance only when addObstacles is true, and run
        /// distance is counted only in the Normal state.
        /// </summary>
        public void AdvanceTrack (float speedArg, bool addObstacles = false )
        {     
            speed = adjustedDelta(speedArg);

            AddRoadAndDecor();
            
            if ( addObstacles )
            {
                if ( GameGlobals.Instance.state == eGameState.Normal )
                    GameGlobals.Instance.distance += speed;
                
                AddObstacles();
            }
        }

        // Drop a marker to progress
        public void DropPlayerMarker ( float best_distance)
        {
            // The marker is placed best_distance along x. Its hideFlags are reset to None so it
            // stays visible in the hierarchy, unlike the track pieces MakeSceneElement may hide.
            if ( progressMarker != null )
            {
                Vector3 offset = Vector3.zero;
                offset.Set( best_distance, 0, 0);
                GameObject marker = MakeSceneElement(progressMarker, offset, Quaternion.identity);
                marker.hideFlags = HideFlags.None;

            }    
        }


       
        /// <summary>
        /// Spawns the cell for one row of one lane at spawnTarget's local position. Lanes shorter
        /// than the segment repeat.
        /// </summary>
        void DecodeLane(TrackSegment trackSegment, TrackSegment.Cell[] laneData, int index, int laneIndex )
        {
            if (laneData == null)
                return;

            if (laneData.Length == 0)
                return;

            // For example, with 4 cells, row 5 uses cell 1.
            index %= laneData.Length;
            
            if (index >= laneData.Length)
                return;

            if ( laneData[index] != null )
            {
                Vector3 shift = spawnTarget.localPosition;
                // Pulls the spawn back by how far t1 has passed the row's start, so rows placed on
                // frames that overshoot stay evenly spaced.
                shift.x -= decodeShift;


                MakeSceneElement( trackSegment, laneData[index], shift, Quaternion.identity, laneIndex );
            }                   
        }

        /// <summary>
        /// Highest row index already decoded from t1; a row is spawned only when t1 reaches a
        /// higher index.
        /// </summary>
        public int lastIndex = -1;

        /// <summary>
        /// Ensures the track decoder can run through all preset track pieces before
        /// making a new random selection
        /// </summary>
        void DecodeRandomTrack( )
        {
            // The bracket timer is fed on every call, so bracket durations count only time spent
            // decoding obstacles.
            gameTrackRandomization.AdvanceTrackTimer( Time.deltaTime);
            // On the first call, fetches a segment and records its name in the globals.
            if( randomSegment == null)
            {
                randomSegment = gameTrackRandomization.GetSegmentForDecode();
                lastTrackSegmentSpawnedVar.Value = randomSegment.name;
                GameGlobals.TrackSegmentList.Add( randomSegment.name );
                GameGlobals.Instance.GameGlobalTable.GetString("player_track_segment", true).Value = randomSegment.name;
            }
            // ensures the track decoder can go through all elements in the segment before a new one
            int index = (int) (t1 / 2.0f);
            decodeShift = t1 - index * 2.0f;
            if (index > lastIndex)
            {
                lastIndex = index;

                // lane00 maps to lane index 2, lane01 to 1, and lane02 to 0, which sets their z
                // positions in MakeSceneElement.
                DecodeLane(randomSegment, randomSegment.lane00, segmentIndex, 2);
                DecodeLane(randomSegment, randomSegment.lane01, segmentIndex, 1);
                DecodeLane(randomSegment, randomSegment.lane02, segmentIndex, 0);
                segmentIndex++;
                segmentIndex %= randomSegment.Size();

                // When the row index wraps to 0, the next segment is fetched right away so the
                // next row comes from it.
                if ( segmentIndex == 0 )
                {
                    randomSegment = gameTrackRandomization.GetSegmentForDecode();
                    lastTrackSegmentSpawnedVar.Value = randomSegment.name;
                    GameGlobals.TrackSegmentList.Add( randomSegment.name );
                    GameGlobals.Instance.GameGlobalTable.GetString("player_track_segment", true).Value = randomSegment.name;

                }
            }
        }

        /// <summary>
        /// Same row timing as the random path, but walks presetTrack.trackSegments in order and
        /// wraps back to the first one.
        /// </summary>
        void DecodePrebuiltTrack()
        {
            // ensures the track decoder can go through all elements in preset
            TrackSegment track = presetTrack.trackSegments[presetIndex];
            lastTrackSegmentSpawnedVar.Value = track.name;
            int index = (int)(t1 / 2.0f);

            decodeShift = t1 - index * 2.0f;

            if (index > lastIndex)
            {
                lastIndex = index;

                DecodeLane(track, track.lane00, segmentIndex, 2);
                DecodeLane(track, track.lane01, segmentIndex, 1);
                DecodeLane(track, track.lane02, segmentIndex, 0);
                segmentIndex++;
                segmentIndex %= track.Size();

                if (segmentIndex == 0)
                {
                    presetIndex++;                  
                    presetIndex %= presetTrack.trackSegments.Length;
                    
                }
            }
        }

        void AddObstacles()
        {
            // Returning before t1 grows pauses obstacle timing while obstacles are disabled.
            if (GameGlobals.Instance.activeGameConfig.disableObstacles)
                return;

            t1 += speed;
           
            if (useEditorTestTrack)
                DecodePrebuiltTrack();
            else
                DecodeRandomTrack(); 
        }

        void AddRoadAndDecor()
        {
            // Road and static placements
            t2 += speed * GameGlobals.Instance.activeGameConfig.speedFactorStaticPlacements;
            // Subtracting instead of zeroing keeps the overshoot, and it is passed on as a shift.
            // For example, with a rate of 10, t2 going from 9 to 12.5 leaves 2.5, and the piece
            // spawns 2.5 units behind the target's x.
            if (t2 >= decorCreationRate)
            {
                t2 -= decorCreationRate;
                if ( DecorationCount <= 0 )
                {
                    bIsCity = Random.Range(0.0f, 100.0f) < decorCityPercent;
                    // The float draw is truncated, so the counts run from decorCountMin to just
                    // under decorCountMax; the max itself comes up only when the draw hits it
                    // exactly.
                    DecorationCount = (int)Random.Range((float)decorCountMin, (float)decorCountMax);
                }
                if (bIsCity) 
                    MakeSceneElement(decorPrefabsCity, spawnDecorTarget, t2);
                else
                    MakeSceneElement(decorPrefabsPark, spawnDecorTarget, t2);
                
                DecorationCount--;
            }
        }

        /// <summary>
        /// Maps a uniform value through the curve and scales it by length; for example, a curve
        /// value of 0.5 with length 4 gives 2.
        /// </summary>
        public int randomFromCurve (int length)
        {
            float random = Random.value;
            float eval = distribution.Evaluate(random);

             return (int)(eval * length);
        }

        int LastID = -1;
        /// <summary>
        /// Redraws until the pick differs from the previous one; with length 1 or less there is no
        /// redraw. LastID is shared by every collection passed to MakeSceneElement, and the result
        /// is clamped into range. Example: LastID −1 with length 1 skips the loop and clamps to 0.
        /// </summary>
        int GetRandomIDNoRepeats ( int length)
        {
            int id = LastID;

            while (id == LastID && length > 1)
            {
                if (!bUseCurve)
                {
                    id = Random.Range(0, length);
                }
                else
                {
                    id = randomFromCurve(length);

                }
                
            }
            LastID = id;

            if (LastID < 0) LastID = 0;
            if (LastID >= length) LastID = length - 1;
       

            return LastID;
        }
        
        /// <summary>
        /// Tries the pool first and instantiates only if it returns nothing; bIsPooled reports
        /// which happened. Local values are reset before world position and rotation are applied,
        /// and the object is then activated.
        /// </summary>
        public GameObject MakeInstance(GameObject prefab, Vector3 pos, Quaternion rot, out bool bIsPooled)
        {
            GameObject target = null;
            bIsPooled = true; 

            target = PoolManager.Instance.Get(prefab);
            if (target == null)
            {
                target = Instantiate(prefab, pos, rot) as GameObject;
                bIsPooled = false;  
            }

            target.transform.localPosition = Vector3.zero;
            target.transform.localRotation = Quaternion.identity;
            
            target.transform.position = pos;
            target.transform.rotation = rot;
            target.SetActive(true);

            return target;
        }

        void MakeSceneElement(GameObject[] prefabCollection, Transform tgt, float shift)
        {
            Vector3 pos = tgt.position;
            // Moves the spawn back along x by the decor overshoot.
            pos.x -= shift;

            MakeSceneElement(prefabCollection, pos, tgt.rotation);
        }


        public GameObject MakeSceneElement(GameObject[] prefabCollection, Vector3 pos, Quaternion rot)
        {
            // A pick is drawn even when the debug override wins, so LastID still changes.
            int index = GetRandomIDNoRepeats(prefabCollection.Length);

            // Debug facility to force track based upon inspector setting
            if (debugTrackTypeID >= 0 && debugTrackTypeID < prefabCollection.Length)
            {
                index = debugTrackTypeID;
            }

            return MakeSceneElement(prefabCollection[index], pos, rot);
        }

        /// <summary>
        /// Expects a SceneObstacle on the prefab. ANY_LANE picks lane 0 to numLanes − 1; every
        /// other flag keeps lane 1 at z = 0. y comes from the prefab's local y, and the position is
        /// applied as a local position before Reuse.
        /// </summary>
        public GameObject MakeSceneElement(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            bool bIsPooled = false;
            GameObject target = MakeInstance(prefab, pos, rot, out bIsPooled);

            SceneObstacle so = target.GetComponent<SceneObstacle>();
            int lane = 1;
            so.gameTrack = this;
            so.bIsPooled = bIsPooled;
            switch (so.m_LaneControl)
            {          
                case eObstacleFlags.ANY_LANE:
                    lane = Random.Range(0, numLanes);
                    break;

                case eObstacleFlags.CENTER_ONLY:
                    break;


            }

            pos.y = prefab.transform.localPosition.y;
            pos.z = (lane - 1) * laneSpacing;

             target.transform.localPosition = pos;
            so.Reuse();
            if ( !bShowTrackElementsInHierarchy )
            {
                target.hideFlags = HideFlags.HideInHierarchy;
            }

            return target;

        }

        /// <summary>
        /// Makes scene element from a complex track data piece
        /// </summary>
        /// <returns>The scene element.</returns>
        /// <param name="cell">Cell.</param>
        /// <param name="pos">Position.</param>
        /// <param name="rot">Rot.</param>
        public GameObject MakeSceneElement(TrackSegment trackSegment, TrackSegment.Cell cell, Vector3 pos, Quaternion rot, int lane)
        {
            List<GameObject> prefabCollection = cell.tiles;

            int length = prefabCollection.Count;

            Vector3 pos_o = pos;
           
            for (int i = 0;i<length;i++)
            {
                GameObject prefab = prefabCollection[i];
                if (prefab.name == "_FILLER_")
                    continue;
    
                pos = pos_o;
                pos.z = (lane - 1) * laneSpacing;

                bool bPooled = false;
                GameObject target = MakeInstance(prefab, pos, rot, out bPooled);

                SceneObstacle so = target.GetComponent<SceneObstacle>();
                so.bIsPooled = bPooled;
                so.Reuse();
              
                so.gameTrack = this;
                so.trackSegment = trackSegment;
                so.prefab = prefab;

                if ( !so.stacked )
                {
                    pos = target.transform.position;
                    pos.y = prefab.transform.position.y;
                    target.transform.position = pos;
                }
                if ( !bShowTrackElementsInHierarchy )
                {
                    target.hideFlags = HideFlags.HideInHierarchy;
                }
          }
            return null;
        }


        /// <summary>
        /// Used for creating scene elements as decor
        /// </summary>
        /// <returns>The decor item.</returns>
        /// <param name="pos">Position.</param>
        /// <param name="rot">Rot.</param>
        public GameObject MakeSceneElementEditor(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            // Always instantiates, bypassing the pool and SceneObstacle setup, and takes y from
            // the prefab's local position.
            GameObject target = Instantiate(prefab, pos, rot) as GameObject;

            pos.y = prefab.transform.localPosition.y;
           
            target.transform.localPosition = pos;

            return target;

        }
    }
}
