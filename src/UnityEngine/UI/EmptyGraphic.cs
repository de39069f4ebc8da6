/*
 * A UI graphic that builds an empty mesh, so it draws nothing but can still be a raycast target
 * and be masked.
 */
using UnityEngine.UI;

namespace UnityEngine.UI
{
	public class EmptyGraphic : MaskableGraphic { 
		protected EmptyGraphic() 
		{ 
			useLegacyMeshGeneration = false; 
		} 
		
		protected override void OnPopulateMesh(VertexHelper toFill)
		{ 
			toFill.Clear();
		}

		public static EmptyGraphic GetComponent(GameObject go)
		{
			return go.GetComponent<EmptyGraphic>();
		}
		
		public static EmptyGraphic AddComponent(GameObject go)
		{
			return go.AddComponent<EmptyGraphic>();
		}

		/// <summary>
		/// Returns the existing component instead of adding a second one.
		/// </summary>
		public static EmptyGraphic GetOrAddComponent(GameObject go)
		{
			EmptyGraphic mb = go.GetComponent<EmptyGraphic>();
			if(mb != null)
			{
				return mb;
			}
			return go.AddComponent<EmptyGraphic>();
		}
	}
}
