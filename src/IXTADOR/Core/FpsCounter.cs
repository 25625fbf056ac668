/*
 * An empty MonoBehaviour component with no fields or methods.
 */
using IXTADOR.Core.Video;
using UnityEngine;

namespace IXTADOR.Core
{
    public class FPSCounter : MonoBehaviour
    {
    }
}
