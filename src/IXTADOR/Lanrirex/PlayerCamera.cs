/*
 * Places the main game camera between a configured start and end pose according to game speed, and
 * switches to a crash view when asked. Each Update maps the shared speed into a 0–1 target, eases
 * a current value toward it, and interpolates position, rotation and field of view from it.
 * StartCrashCam records a target transform and the ride-surface point the camera faces; Update
 * then runs UpdateCrashCam until StopCrashCam clears the flag. Speed, configuration and view index
 * all come from GameGlobals.Instance, which must exist before Awake.
 */
using System;
using UnityEngine;
using IXTADOR.Core;

namespace IXTADOR.Lanrirex
{
    public class PlayerCamera : MonoBehaviour
    {
        /// <summary>
        /// While true, Update skips speed tracking and runs only the crash view.
        /// </summary>
        private bool bIsCrashing = false;
        private Transform lookAtMe;
        /// <summary>
        /// Crash progress from 0 toward 1, restarted by StartCrashCam.
        /// </summary>
        private float crashCamLerp;
        /// <summary>
        /// World point where the camera's forward ray last hit the ride surface; it stays unchanged
        /// when a ray misses.
        /// </summary>
        private Vector3 lookAtPostion;

        public Camera mainGameCamera;

        /// <summary>
        /// Eased 0–1 blend between start and end poses; it trails cameraNormalizedHeightTarget.
        /// </summary>
        float cameraNormalizedHeight = 0f;
        float cameraNormalizedHeightTarget = 0f;

        //----used for camera transitions----
        float tgtTime;
        /// <summary>
        /// Pose CameraViewSwitcher moves toward; tgtTime is its 0–1 progress.
        /// </summary>
        GameCameraDef xTgt;
        //-----------------------------------

        public CameraConfig[] views;

        /// <summary>
        /// Index i matches views[i], so only the first ten views have a key.
        /// </summary>
        KeyCode[] viewButtons = new KeyCode[] { KeyCode.Alpha0, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5,
        KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8, KeyCode.Alpha9 };

        void Awake()
        {
            SetView( GameGlobals.Instance.cameraIndex );
        }

        // Use this for initialization
        void Start()
        {
            
        }

        void OnEnable()
        {


        }

        public void StartCrashCam( Transform lookAt )
        {
            // Repeated calls during a crash are ignored so the blend is not restarted;
            // StopCrashCam must run first.
            if( !bIsCrashing )
            {
                bIsCrashing = true;
                crashCamLerp = 0f;
                lookAtMe = lookAt;

                // Captures the current gaze point so the crash view can swing from it to the
                // target.
                LogCameraLookAt();
            }
        }

        public void StopCrashCam()
        {
            bIsCrashing = false;
        }

        public void DrawDebugRay( Ray ray, float length )
        {
            // Direction is scaled, so a unit direction draws a line exactly length long.
            Vector3 rayVector = ray.direction * length;
            Debug.DrawRay( ray.origin, rayVector, Color.green);
        }

        public void LogCameraLookAt()
        {
            // Cast a ray along the camera's forward direction onto the ride surface
            int rideLayer = 1 << LayerMask.NameToLayer( "RideSurface" );

            RaycastHit hit;

            var lookRay = new Ray { origin = mainGameCamera.transform.position, direction = mainGameCamera.transform.forward };

            // Only the RideSurface layer within 500 units counts.
            if (Physics.Raycast(lookRay, out hit, 500.0f, rideLayer))
            {
                lookAtPostion = hit.point;
            } 
        }
             

        void Update()
        {
            float speed = GameGlobals.Instance.speed;
            float minSpeed = GameGlobals.Instance.activeGameConfig.initialTargetSpeed;
            float maxSpeed = GameGlobals.Instance.activeGameConfig.maxTargetSpeed;

            if (!bIsCrashing)
            {
                UpdateCameraTargetSpeed( speed, minSpeed, maxSpeed );
                UpdateCameraPosition(); 
            }
            else
            {
                UpdateCrashCam();
            }
        }

        public void StartNewGame()
        {
            Reset();
        }

        public void Reset()
        {
            SetView( GameGlobals.Instance.cameraIndex );

            // Zeroing both values snaps the blend to the start pose before the target is
            // recomputed from current speed.
            cameraNormalizedHeight = 0f;
            cameraNormalizedHeightTarget = 0f;

            float speed = GameGlobals.Instance.speed;
            float minSpeed = GameGlobals.Instance.activeGameConfig.initialTargetSpeed;
            float maxSpeed = GameGlobals.Instance.activeGameConfig.maxTargetSpeed;

            UpdateCameraTargetSpeed( speed, minSpeed, maxSpeed );
        }

        void UpdateCameraTargetHeight( int height )
        {
            // Height 8 gives 0.5; 20 gives 1.25, clamped to 1.
            cameraNormalizedHeightTarget = height / 16F;
            cameraNormalizedHeightTarget = Mathf.Clamp( cameraNormalizedHeightTarget, 0f, 1f );
        }

        public void UpdateCameraTargetSpeed( float speed, float minSpeed, float maxSpeed )
        {
            float deltaSpeed = maxSpeed - minSpeed;
            // Equal min and max would divide by zero; with 1 the result is speed minus minSpeed,
            // clamped.
            if( deltaSpeed == 0 )
            {
                deltaSpeed = 1f;
            }
            // Min 10, max 30, speed 20 gives 0.5; speed 40 gives 1.5, clamped to 1.
            cameraNormalizedHeightTarget = (speed - minSpeed) / deltaSpeed;
            cameraNormalizedHeightTarget = Mathf.Clamp( cameraNormalizedHeightTarget, 0f, 1f );
        }

        public void UpdateCrashCam()
        {
            CameraConfig config = GetCameraConfig();

            // SmoothStep with t 0.05 moves 0.05²·(3−2·0.05) = 0.00725 of the remaining gap per
            // call, from 0 to 0.00725 on the first frame.
            crashCamLerp = Mathf.SmoothStep( crashCamLerp, 1, 0.05f );

            var pos = Vector3.Lerp( config.startCamera.position, config.crashCamera.position, crashCamLerp );
            // Doubling the progress makes the gaze reach the target when the position is only
            // halfway.
            var lookAt = Vector3.Lerp( lookAtPostion, lookAtMe.position, Math.Min(1, crashCamLerp * 2) );

            mainGameCamera.transform.localPosition = pos;
            mainGameCamera.transform.LookAt( lookAt );
            mainGameCamera.fieldOfView = Mathf.Lerp( config.startCamera.fov, config.crashCamera.fov, crashCamLerp );
        }

        CameraConfig GetCameraConfig()
        {
            return GameGlobals.Instance.activeGameConfig.cameraConfiguration;
        }

        public void UpdateCameraPosition()
        {
            CameraConfig config = GetCameraConfig();

            // An early return leaves the eased value unchanged for that frame.
            if (mainGameCamera == null || config == null)
            {
                return;
            }

            // A fixed 10% step per call: from 0 toward 1 it gives 0.1, then 0.19, so the easing
            // speed follows frame rate.
            cameraNormalizedHeight = Mathf.Lerp( cameraNormalizedHeight, cameraNormalizedHeightTarget, 0.1f );        

            var pos = Vector3.Lerp( config.startCamera.position, config.endCamera.position, cameraNormalizedHeight );
            var rot = Quaternion.Slerp( Quaternion.Euler( config.startCamera.rotation ), Quaternion.Euler( config.endCamera.rotation ), cameraNormalizedHeight );

            mainGameCamera.transform.localPosition = pos;
            mainGameCamera.transform.localRotation = rot;
            mainGameCamera.fieldOfView = Mathf.Lerp(config.startCamera.fov, config.endCamera.fov, cameraNormalizedHeight);
        }

        public void NextCamera()
        {
            GameGlobals.Instance.cameraIndex++;
            // With three views, index 2 becomes 0; views must be non-empty for the modulo.
            GameGlobals.Instance.cameraIndex %= views.Length;
            SetView( GameGlobals.Instance.cameraIndex );
        }

        public void CameraViewSwitcher()
        {
            //do the camera transition
            if (xTgt != null && tgtTime < 1)
            {
                // Completes in about a third of a second; lerping from the current pose each frame
                // also eases the motion.
                tgtTime += Time.deltaTime * 3;
                if (tgtTime > 1)
                    tgtTime = 1;

                Vector3 pos = Vector3.Lerp( mainGameCamera.transform.localPosition, xTgt.position, tgtTime );
                Quaternion rot = Quaternion.Slerp( mainGameCamera.transform.localRotation, Quaternion.Euler( xTgt.rotation ), tgtTime );

                mainGameCamera.transform.localPosition = pos;
                mainGameCamera.transform.localRotation = rot;
            }

            if (mainGameCamera != null)
            {
                int buttonPressed = -1;
                // Keys are checked in index order, so the lowest pressed view wins.
                for( int i=0; i<views.Length; i++)
                {
                    if(i < viewButtons.Length)
                    {
                        if(Input.GetKeyDown( viewButtons[i] ))
                        {
                            buttonPressed = i;
                            break;
                        }
                    }
                }

                if (buttonPressed != -1)
                {
                    SetView( buttonPressed );
                }
            }
        }

        public void SetView( int view )
        {
            xTgt = GameGlobals.Instance.activeGameConfig.cameraConfiguration.startCamera;
            // Restarting at 0 lets CameraViewSwitcher move the camera to the start pose of the
            // active camera configuration.
            tgtTime = 0f;   // each switch runs its own transition
        }
    }
}
