/*
 * Draws one ship as a sprite under a shared scene root, picking the sprite from the facing
 * direction. The constructor builds a per-ship root object and, when the spec has placeholder
 * text, a text label with a sized background. SetFacingDirection turns the direction into an
 * angle, snaps it to the nearest angle listed in the spec and loads the asset named by the prefix
 * plus that angle. Position, depth and visibility are applied to the per-ship root, and Destroy
 * releases the children before the root.
 */
namespace Game
{
	using RALREVAN;
	using RALREVAN.TK2D;
	using RALREVAN.Util;
	using UnityEngine;

	
	public class ShipView : IDestroyable
	{
		private GameObject			m_pTK2DRoot;
		private RALREVANVisual2D			m_pVisual;
		private string				m_strArtAsset;
		private string				m_strAssetType;
		
		private float[]				m_ary_fAngles;
		
		private string				m_strAssetSuffix;
		
		private Vector2				m_vCurrentPosition;
		private Vector2				m_vCurrentDirection;
		
		private RALREVANText				m_pPlaceholderText;
		private tk2dSlicedSprite	m_pPlaceholderBackground;
		
		
		
		
		/// <summary>
		/// The first ShipView creates it and all later ones share it, so every ship root sits under
		/// one parent.
		/// </summary>
		private static GameObject	s_pGameObject_ShipRoot;
		
		
		public ShipView(Ship pShip)
		{
			if(s_pGameObject_ShipRoot == null) s_pGameObject_ShipRoot = MTLTK2D.Get.CreateEmptyGameObject("Ships", WorldView.Get.RootObject);
			
			m_pTK2DRoot = MTLTK2D.Get.CreateEmptyGameObject(pShip.Spec.ResourceCode + " in slot " + pShip.Slot, s_pGameObject_ShipRoot);
			
			m_vCurrentDirection = Vector2.zero;
			m_vCurrentPosition = Vector2.zero;
			
			m_strAssetType = pShip.Spec.AssetType;
			m_strArtAsset = pShip.Spec.AssetPrefix;
			m_ary_fAngles = pShip.Spec.Angles;
			
			SetFacingDirection(m_vCurrentDirection);
			
			if(string.IsNullOrEmpty(pShip.Spec.PlaceholderText) == false)
			{
				m_pPlaceholderText				= new RALREVANText(JSONData.Get.ScreenPositions_Game.ShipView.TextConfig_PlaceholderText, -2f, m_pTK2DRoot.transform, MTLTK2D.Get.CurrentRenderLayer, pShip.Spec.PlaceholderText);
				m_pPlaceholderBackground		=  TK2DFactory.Get.CreateSlicedSprite(null, RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_UpperLeft, RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons, -1f, m_pTK2DRoot.transform);
				m_pPlaceholderBackground.anchor	= tk2dBaseSprite.Anchor.MiddleCenter;
				
				m_pPlaceholderBackground.SetPositionXY(JSONData.Get.ScreenPositions_Game.ShipView.Offset_PlaceholderBackground.V2);
				// The background is sized from the rendered text plus configured padding, so the
				// text must be created first.
				m_pPlaceholderBackground.SetDimensions(new Vector2(m_pPlaceholderText.GetWidth(), m_pPlaceholderText.GetHeight()) + JSONData.Get.ScreenPositions_Game.ShipView.ExtraSize_PlaceholderBackground.V2);
			}
		}

		#region Properties
		public GameObject ParentObject { get { return m_pTK2DRoot; } }
		public Vector2 Position { get { return m_vCurrentPosition; } }
		public Vector2 Direction { get { return m_vCurrentDirection; } }
		#endregion

		public void Destroy()
		{
			RALREVANEngine.SafeDestroy(ref m_pPlaceholderText);
			MTLTK2D.SafeDestroy(ref m_pPlaceholderBackground);
			if(m_pVisual != null)
			{
				m_pVisual.Destroy();
				m_pVisual = null;
			}
			
			// The root goes last, after the child visuals are released.
			MTLTK2D.SafeDestroy(ref m_pTK2DRoot);
		}
		
		
		public void SetGridLocation(Vector2 vGridLocation)
		{
			// Stores the grid coordinates, not the world position, so Position reports grid space.
			m_vCurrentPosition = vGridLocation;
			Vector2 vPosition = WorldView.Get.GetWorldPositionFromGridLocation(vGridLocation);
			m_pTK2DRoot.transform.SetPositionXY(vPosition);
		}
		public void SetFacingDirection(Vector2 vFacingDirection)
		{
			if(vFacingDirection == m_vCurrentDirection) return;
			
			m_vCurrentDirection = vFacingDirection;
			string strSuffix = GetSuffixFromDirection();

			//Update art, if need be
			if(m_strAssetSuffix != strSuffix)
			{
				m_strAssetSuffix = strSuffix;

				if(m_strAssetType == "TK2D")
				{
					// The sprite is created on the first call whose direction differs from the
					// stored one. Later changes only swap its sprite name, such as the prefix plus
					// "_90".
					if(m_pVisual == null)
					{
						m_pVisual = new RALREVANSprite(TK2DFactory.Get.CreateSprite(null, m_strArtAsset + strSuffix, 0f, m_pTK2DRoot.transform));
						m_pVisual.SetPositionXY(Vector2.zero);
					}
					else (m_pVisual as RALREVANSprite).SafeSetSprite(m_strArtAsset + strSuffix);
				}
			}
		}
		
		public void SetSortingDepth(float fDepth_Macro, float fDepth_Micro)
		{
			m_pTK2DRoot.transform.SetGlobalDepth(fDepth_Macro);
			m_pVisual.SetLocalDepth(fDepth_Micro);
		}
		
		public void Hide()
		{
			m_pTK2DRoot.Hide();
		}
		public void Show()
		{
			m_pTK2DRoot.Show();
		}
		
		private string AngleToString(float fAngle)
		{
			string strAngle = fAngle.ToString();
			
			return "_" + strAngle;
		}
		
		private string GetSuffixFromDirection()
		{
			Vector2 vDir = m_vCurrentDirection;
			//Negative Y, given how our Angles are defined
			vDir.y = -vDir.y;
			return GetSuffixFromAngle(Math.ConvertVectorToAngleInDegrees(vDir));
		}
		/// <summary>
		/// Expects m_ary_fAngles in ascending order and returns the nearest entry, with ties going
		/// to the lower one. With angles {0,90,180,270}, 100 stops at 180; 80 is not less than 10,
		/// so the result is "_90". 350 passes the loop and is compared with 360; 10 is less than
		/// 80, so the result is "_0". An angle below the first entry maps to the first entry.
		/// </summary>
		private string GetSuffixFromAngle(float fAngle)
		{
			if(m_ary_fAngles.Length > 1)
			{
				float fLesser;
				float fGreater;
				for(int i = 1; i < m_ary_fAngles.Length; ++i)
				{
					fLesser = m_ary_fAngles[i-1];
					fGreater = m_ary_fAngles[i];
					
					if(fAngle < fGreater)
					{
						if(fGreater - fAngle < fAngle - fLesser) return AngleToString(m_ary_fAngles[i]);
						return AngleToString(m_ary_fAngles[i-1]);
					}
				}
				
				//Not done yet, because fAngle was greater than the last one specified - check this against the first (+360) and min(first) to find the new closer number
				fLesser = m_ary_fAngles[m_ary_fAngles.Length - 1];
				fGreater = 360f + m_ary_fAngles[0];
				
				if(fGreater - fAngle < fAngle - fLesser) return AngleToString(m_ary_fAngles[0]);
				return AngleToString(fLesser);
			}
			
			//Specific direction, no choice
			return AngleToString(m_ary_fAngles[0]);
		}
	}
}
