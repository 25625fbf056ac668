using UnityEngine;
using IXTADOR.Core;

namespace IXTADOR.Lanrirex.Tools
{
    /// <summary>
    /// Only exposes a scene parent reference and has no behaviour of its own.
    /// </summary>
    public class BasicBuilder : MonoBehaviour
    {

        public GameObject sceneParent;
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
