/*
 * Gathers one game mode's tuning into a ScriptableObject. It holds short and long descriptions,
 * references to control and camera configs, switches for obstacles, resume, speed growth and
 * boost, and speed limits in metres per second. It also holds jump and ramp forces, timers, a data
 * table for button boost, id-to-scene pairs, shader curve values and scroll speed factors. Three
 * read-only properties rescale the stored speeds for the inspector and for callers. Copy clones
 * the asset loaded from Resources under this object's name.
 */
using AdvancedInspector;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using System;
using UnityEngine;

namespace IXTADOR.Lanrirex
{
    [Serializable]
    public class GameConfig : ScriptableObject
    {
        public string descriptionShort;
        public string descriptionDetailed;

        public ControlsConfig controlConfiguration;
        public CameraConfig cameraConfiguration;


        [Header("Map Generation Options:")]
        public bool disableObstacles;

        [Header("Game Options:")]
        [Help(HelpType.Info, "ALLOW PLAYER TO RESUME: DEPRECATED")]
        public bool allowResume;
        [Help(HelpType.Info, "STOP GAME INCREASING SPEED OVER TIME")]
        public bool increaseSpeedWithTime;

        [Help(HelpType.Info, "BOOST RULES:")]
        public bool boostTimeIsCumulative;
        public bool boostTimeIsRenewed;
        public bool instantBoostStop;


        [Header("Gameplay Properties:")]
        public float metresPerSecStart;
        public float metresPerSecMin;
        public float metresPerSecMax;

        [Inspect]
        public float initialSpeed
        {
            get
            {
                // 60/3600 reduces to 1/60, so the result is the stored value divided by 60; for
                // example, a metresPerSecStart of 12 gives 0.2.
                float secondsPerFrame = 60.0f / 3600.0f;
                return metresPerSecStart * secondsPerFrame;
            }
        }

        [Inspect]
        public float initialTargetSpeed
        {
            get
            {
                // Applies the same 1/60 scale to the minimum speed, so 6 becomes 0.1.
                float secondsPerFrame = 60.0f / 3600.0f;
                return metresPerSecMin * secondsPerFrame;
            }
        }

        [Inspect]
        public float maxTargetSpeed
        {
            get
            {
                // Applies the same scale to the maximum speed, so 30 becomes 0.5.
                float secondsPerFrame = 60.0f / 3600.0f;
                return metresPerSecMax * secondsPerFrame;
            }
        }

        [Header("Jump Physics Forces:")]
        public float initialUpForce;
        public float sustainedUpForce;
        public int maxFramesApplyUpForce;

        [Header("Ramp BOOST default\nPhysics Push:")]
        public float rampUpForce;

 

        [Header("Timers:")]
        public float wipeoutMaxDuration;
        public float secondsUntilMaxSpeed;
        public float laneChangeTime;


        public float boostDecelerationTime;
        public float boostAccelerationTime;
        public float slowAccelerationTime;

        [Header("Button Boost")]
        public DataTable buttonBoostData;
        
        [Header("Key -> Scene:")]
        public SceneMapper[] scenes;
        [Serializable]
        public class SceneMapper
        {
            public string id;
            public string sceneTarget; // Must be added to the BuildSettings.
        }


        [Header("Shader Globals:")]
        [Range(-16.0f, 16.0f)]
        public float _XCurve = 0.35f;

        [Range(-16.0f, 16.0f)]
        public float _YCurve = 0.35f;

        [Range(-0.2f, 0.2f)]
        public float _Scale = 0.01f;


        /// <summary>
        /// Like ControlsConfig.Copy, this needs an asset at a Resources path equal to name, and it
        /// returns null if the loaded object is not a GameConfig.
        /// </summary>
        public GameConfig Copy()
        {
            return Instantiate(Resources.Load(name)) as GameConfig;
        }

        /// <summary>
        /// VFXScroller multiplies the track's per-step delta by speedFactorStaticPlacements from
        /// the active config, so 2.0 moves those objects twice the track delta.
        /// </summary>
        public float speedFactorMovingObstacles = 1.0f;
        public float speedFactorStaticPlacements = 2.0f;
    }
}
