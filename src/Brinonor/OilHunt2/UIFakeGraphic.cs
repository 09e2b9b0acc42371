/*
 * A Graphic that emits no geometry. Each of the mesh-building overrides clears its output, so the
 * component draws nothing while still being a Graphic that UI raycasts can hit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Brinonor.OilHunt2
{
  public class UIFakeGraphic : Graphic
  {
    [System.Obsolete]
    protected override void OnFillVBO(List<UIVertex> vbo)
    {
      vbo.Clear();
    }

    [System.Obsolete]
    protected override void OnPopulateMesh(Mesh m)
    {
      m.Clear();
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
      vh.Clear();
    }
  }
}
