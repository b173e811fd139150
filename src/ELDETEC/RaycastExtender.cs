/*
 * Builds an empty mesh, so this Graphic draws nothing yet takes raycasts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELDETEC
{
	public class RaycastExtender : Graphic
	{
		protected override void OnPopulateMesh(VertexHelper v)
		{
			base.OnPopulateMesh(v);
			v.Clear();
		}
	}
}
