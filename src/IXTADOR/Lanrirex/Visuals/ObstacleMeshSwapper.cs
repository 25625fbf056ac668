/*
 * In Awake, gives an obstacle one mesh and material pair from a list and writes them to the shared
 * mesh and material of the assigned filter and renderer.
 */
using System;
using UnityEngine;
using IXTADOR.Lanrirex;
using IXTADOR.Core.Audio;

namespace IXTADOR.Lanrirex.Visuals
{
    public class ObstacleMeshSwapper : MonoBehaviour
    {
        public int styleIndex;
        public Styles[] bodyStyles;
        public MeshFilter mf;
        public MeshRenderer mr;

        void Start ()
        {

		}

		void OnEnable ()
		{

		}

        void Awake()
        {
            SetupStyle();
        }

        [System.Serializable]
        public class Styles
        {
            public Mesh mesh;
            public Material material;
        }

        void SetupStyle()
        {
            int styleIdx = styleIndex;

            // A negative styleIndex picks a random style. The int overload of Random.Range
            // excludes its maximum, so the result lies between 0 and Length-1.
            if (styleIdx < 0)
            {
                styleIdx = UnityEngine.Random.Range(0, bodyStyles.Length);
            }

            mf.sharedMesh = bodyStyles[styleIdx].mesh;
            mr.sharedMaterial = bodyStyles[styleIdx].material;
        }
    }
}
