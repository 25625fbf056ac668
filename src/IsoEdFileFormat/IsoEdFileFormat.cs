/*
 * Defines serializable records for a saved map segment: editor and camera modes, a name,
 * dimensions and a tile list. PrepareForSaving floors a position to integers, so (2.7, -0.2, 5) is
 * stored as 2, -1, 5, and it sets id and size while leaving index unchanged.
 */
using System.Xml.Serialization;
using UnityEngine;


namespace IsoEdFileFormat
{
    [System.Serializable]
    public class SaveMapTile
    {
        public int[] xyz;
        public string id;
        public int index;
        public int size;

        public void PrepareForSaving(Vector3 pos, string idParam, int sizeParam)
        {
            xyz = new int[3];
            xyz[0] = (int) Mathf.Floor(pos.x);
            xyz[1] = (int) Mathf.Floor(pos.y);
            xyz[2] = (int) Mathf.Floor(pos.z);

            id = idParam;
            size = sizeParam;
        }
    }

    [System.Serializable]
    public class SegmentSaveFileFormat
    {
        public int editMode;
        public int cameraMode;
        public string segmentName;
        public int width;
        public int height;
        public SaveMapTile[] mapData;
    }
}
