using UnityEngine;
using UnityEngine.UI;

/// primitive Graphic, overriding stuff to avoid mesh creation procedure
public class NonDrawingGraphic : Graphic
{
  /// <summary>
  /// Empty overrides skip rebuild requests, so this graphic never produces geometry.
  /// </summary>
  public override void SetMaterialDirty()
  {}
 
  public override void SetVerticesDirty()
  {}
 
  /// Probably the most important bit
  protected override void OnPopulateMesh(VertexHelper vh)
  {
    // clear the mesh, if we create a mesh for an empty canvas then it'll throw errors
    vh.Clear();
  }
}
