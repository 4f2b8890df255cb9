/*
 * Places one surface tile sprite in the 2D world under a shared static "Surfaces" parent, choosing
 * its depth from the placement flags and the spec, and a random asset from the spec's list.
 * SetColor and Destroy act only on that one sprite.
 */
using UnityEngine;
using RALREVAN.TK2D;

namespace RALREVAN.WB2D
{
  public class WorldSurface : RALREVAN.WB.WorldSurface
  {
    #region Variables.
    /// <summary>
    /// Static root object to hold all visuals for this object type in the scene.
    /// </summary>
    private static GameObject s_pGameObject_SurfaceRoot;
    #endregion

    #region Interface.
    private tk2dSprite m_pSprite_Surface;
    #endregion

    #region Setup
    public WorldSurface(Vector2i vGridLocation, RALREVAN.WB.WorldSurfaceSpec pSurfaceSpec, bool bOnTopOfEverything, bool bFixed)
      : base(vGridLocation, pSurfaceSpec, bFixed)
    {
      // Made once and reused by every later surface, so WorldView.Get.RootObject must exist when
      // the first surface is built.
      if (s_pGameObject_SurfaceRoot == null)
      {
        s_pGameObject_SurfaceRoot = MTLTK2D.Get.CreateEmptyGameObject("Surfaces", WorldView.Get.RootObject);
      }

      float fDepth;
      // On-top surfaces use the always-visible depth, and raised surfaces interpolate from surface
      // min to max by (x+y)/(SizeX+SizeY). For example, grid (10, 20) on a 100 by 100 map lies
      // 0.15 of the way. All other surfaces take the max depth.
      if(bOnTopOfEverything)
      {
        fDepth = SpriteDepths.Get.InGame_WorldObjectAlwaysVisible;
      }
      else if (Spec.Raised)
      {
        fDepth = Mathf.Lerp(SpriteDepths.Get.InGame_Surface_Min, SpriteDepths.Get.InGame_Surface_Max, (float)(vGridLocation.x + vGridLocation.y) / (float)(RALREVAN.WB.WorldMap.Get.SizeX + RALREVAN.WB.WorldMap.Get.SizeY));
      }
      else
      {
        fDepth = SpriteDepths.Get.InGame_Surface_Max;
      }
      
      // A new random asset is picked for each surface, so tiles sharing a spec can look different.
      m_pSprite_Surface = TK2DFactory.Get.CreateSprite(null, Spec.Assets.GetRandomMember(),
                                                       fDepth,
                                                       s_pGameObject_SurfaceRoot.transform);
      m_pSprite_Surface.SetPositionXY(WorldView.Get.GetWorldPositionFromGridLocation(vGridLocation));
    }
    public override void Destroy()
    {
      // Only this surface's sprite is destroyed; the shared Surfaces parent stays for the other
      // surfaces.
      MTLTK2D.SafeDestroy(ref m_pSprite_Surface);
    }

    public void SetColor(Color color)
    {
      m_pSprite_Surface.SetColor(color);
    }
    #endregion
  }
}
