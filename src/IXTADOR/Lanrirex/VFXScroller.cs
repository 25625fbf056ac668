/*
 * Moves this object along negative x on each physics step by the track's time-adjusted delta times
 * the active config's static-placement factor. With no track assigned, it stays put.
 */
using UnityEngine;
using IXTADOR.Core;

namespace IXTADOR.Lanrirex
{
	public class VFXScroller : MonoBehaviour
	{
        public GameTrack gameTrack;

        void Scroller()
        {
            float factor = GameGlobals.Instance.activeGameConfig.speedFactorStaticPlacements;

            if (gameTrack != null)
            {
                Vector3 pos = gameObject.transform.position;
                pos.x -= (gameTrack.timeAdjustedDelta * factor);
                gameObject.transform.position = pos;
            }
        }

        void FixedUpdate()
        {
            Scroller();
        }
    }

}
