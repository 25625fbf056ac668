/*
 * At startup, shows one of two renderer sets based on GameGlobals.showArtPrefabs: art meshes when
 * it is true, geometry meshes when it is false, so the two sets always end up in opposite states.
 */
using UnityEngine;
using IXTADOR.Core;
namespace IXTADOR.Lanrirex
{
    public class ArtDisplay : MonoBehaviour
    {

        public MeshRenderer[] geomMeshes, artMeshes;

        // Use this for initialization
        void Start()
        {

            ShowMeshes(geomMeshes, !GameGlobals.Instance.showArtPrefabs);
            ShowMeshes(artMeshes, GameGlobals.Instance.showArtPrefabs);
        }

        void ShowMeshes ( MeshRenderer[] mr, bool bShow )
        {
            // A null array is skipped.
            if (mr == null)
                return;

            for ( int i=0;i<mr.Length; ++i)
            {
                mr[i].enabled = bShow;
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
