using UnityEngine;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Core.Events;
using System;

namespace IXTADOR.Lanrirex
{
    // When these settings were held within CameraSpawnDef they were not editable in the 
    // inspector panel. Easer then to hold them locally. It also makes life much easier
    // for merging the data into gameConfig itself which means everything will revert to 
    // default camera values: unless custom camera angles are prefered.

    [System.Serializable]
    public class GameCameraDef
    {
        /// <summary>
        /// Ranges below limit inspector editing only; values set from code are not clamped.
        /// </summary>
        public Vector3 position;
        public Vector3 rotation;
        public bool editMode;

        [Range(5.0f, 60.0f)]
        public float fov;

        [Range(1.0f, 256.0f)]
        public float dolly;

        [Range(-180.0f, 180.0f)]
        public float yaw;

        [Range(-90.0f, 90.0f)]
        public float pitch;
    }

    [Serializable]
    public class CameraConfig : ScriptableObject
    {
        public GameCameraDef startCamera;
        public GameCameraDef endCamera;
        public GameCameraDef crashCamera;
    }
}
