/*
 * A MonoBehaviour whose Start method does nothing and holds no state.
 */
using UnityEngine;

namespace IXTADOR.Core
{
    public class OnlyOnAndroidBuilds : MonoBehaviour
    {
        void Start()
        {
        }
    }
}
