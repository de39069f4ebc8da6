/*
 * Waves a mesh each frame like a flag. Each vertex is raised by a sine of time plus its x, scaled
 * by its distance from xEdge, so the edge stays still.
 */
using UnityEngine;

namespace Shell
{
	public class FlagMB : MonoBehaviour
	{
		public float scale = 1;
		public float speed = 1.5f;
		public float xEdge = -5;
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
				// Example: with xEdge -5 and scale 1, a vertex at x -5 never moves and one at x 0
				// swings up to 5 units.
				vertex.y += Mathf.Sin (time + _baseVertices [i].x) * scale * Mathf.Abs(xEdge - _baseVertices[i].x);
				_vertices [i] = vertex;
			}
			_mesh.vertices = _vertices;
			_mesh.RecalculateNormals ();
		}
	}
}
