/*
 * Ripples a mesh each frame by raising every vertex with sine waves over x and z, always offset
 * from the original vertices so the motion does not build up.
 */
using UnityEngine;

namespace Shell
{
	public class FlutterMB : MonoBehaviour
	{
		public float scale = 1;
		public float speed = 1.5f;
		public bool xDir = true;
		public bool zDir = true;
		Mesh _mesh;
		Vector3[] _baseVertices;
		Vector3[] _vertices;
		
		void Start()  
		{
			_mesh = GetComponent<MeshFilter> ().mesh;
			_baseVertices = _mesh.vertices;
			_vertices = new Vector3[_baseVertices.Length]; 
		}
		
		void Update () 
		{
			float time = Time.time * speed;
			for (var i = 0; i < _vertices.Length; i++) 
			{
				var vertex = _baseVertices [i];
				float sz = 0;
				// With both directions on, the offset reaches up to 2 × scale; with both off, the
				// mesh keeps its base shape.
				if(xDir)
				{
					sz += Mathf.Sin (time + _baseVertices [i].x) * scale;
				}
				if(zDir)
				{
					sz += Mathf.Sin (time + _baseVertices [i].z) * scale;
				}
				vertex.y += sz;
				_vertices [i] = vertex;
			}
			_mesh.vertices = _vertices;
			_mesh.RecalculateNormals ();
		}
	}
}
