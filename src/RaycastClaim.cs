using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Image that can be used as a raycast target, but that does not draw anything.
/// </summary>

public class RaycastClaim : Graphic
{
	/// <summary>
	/// Marking the material and vertices dirty is skipped, and the mesh is left empty, so the
	/// component catches raycasts without drawing anything.
	/// </summary>
	public override void SetMaterialDirty() { }

	public override void SetVerticesDirty() { }

	protected override void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
}
