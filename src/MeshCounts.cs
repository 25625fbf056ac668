/*
 * Logs this object's mesh vertex count once at start.
 */
using UnityEngine;

public class MeshCounts : MonoBehaviour {

	// Use this for initialization
	void Start () {
        Mesh m = GetComponent<MeshFilter>().mesh;
        Debug.Log(gameObject.name + " vert count: " +m.vertexCount);
		
	}
}
