using System.Collections.Generic;
using UnityEngine;

using RALREVAN;
using RALREVAN.TK2D;

namespace RALREVAN.TK2D
{
	/// <summary>
	/// Menu class which renders layers of rotating Complex Rays, attached to the menu's position parent.
	/// </summary>
	public class Menu_ComplexRays_Base : Menu_ScriptedPresentation
	{
		/// <summary>
		/// Rays are ticked from this list rather than through button state, so they keep turning
		/// whatever their buttons are doing.
		/// </summary>
		protected List<ComplexRayData>							m_lst_pComplexRays =									//!< Our active Complex Rays. Used so we can tick them, regardless of the state of their buttons.
																new List<ComplexRayData>();

		#region LocalSpriteDepth

		/// <summary>
		/// Local Sprite Depth of elements in this Menu, including the Complex Rays.
		/// </summary>
		public enum LocalSpriteDepth
		{
			UNSPECIFIED = -1,
			Scroller_Min = 0,
			Scroller_Max = 12,
			Text = 13,
			Text_Outline = 14,
			ButtonDecal = 15,
			Button = 16,
			Rectangle_Front = 17,
			Rectangle_Mid = 18,
			Rectangle_Back = 19,
			Background = 20,
			/// <summary>
			/// Rays sit behind the Background (20); outer and inner take 21 and 22.
			/// </summary>
			ComplexRays_Min = 21,
			ComplexRays_Max = 22,

			COUNT,
			LAST = ComplexRays_Max
		}

		/// <summary>
		/// Override of the base class's LocalSpriteDepth method. We need this to indicate where
		/// the Complex Rays should appear within the Z sprite depth hierarchy.
		/// </summary>
		public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
		{
			// Base depths missing from this switch, including the ray depths, resolve to 0, the
			// same as Scroller_Min.
			switch (eLocalSpriteDepth)
			{
				case Menu_Base.LocalSpriteDepth.Scroller_Min:		return 0;

				case Menu_Base.LocalSpriteDepth.Scroller_Max:		return (int) LocalSpriteDepth.Scroller_Max;

				case Menu_Base.LocalSpriteDepth.ButtonDecal:		return (int) LocalSpriteDepth.ButtonDecal;
				case Menu_Base.LocalSpriteDepth.Button:				return (int) LocalSpriteDepth.Button;
				case Menu_Base.LocalSpriteDepth.Text:				return (int) LocalSpriteDepth.Text;
				case Menu_Base.LocalSpriteDepth.Text_Outline:		return (int) LocalSpriteDepth.Text_Outline;
				case Menu_Base.LocalSpriteDepth.Rectangle_Front:	return (int) LocalSpriteDepth.Rectangle_Front;
				case Menu_Base.LocalSpriteDepth.Rectangle_Mid:		return (int) LocalSpriteDepth.Rectangle_Mid;
				case Menu_Base.LocalSpriteDepth.Rectangle_Back:		return (int) LocalSpriteDepth.Rectangle_Back;
				case Menu_Base.LocalSpriteDepth.Background:			return (int) LocalSpriteDepth.Background;
			}

			return 0;
		}

		#endregion

		#region Frame Tick

		/// <summary>
		/// Overriden Update method. Updates our Complex Rays, then calls the base version.
		/// </summary>
		public override void Update(float fDeltaTime)
		{
			// Rays turn only while the menu is showing; a hidden menu keeps each ray at the angle
			// it last had.
			if (Showing)
			{
				UpdateComplexRays(fDeltaTime);
			}

			base.Update(fDeltaTime);
		}

		#endregion

		#region Destroy

		/// <summary>
		/// Override of the Destroy method. We need to destroy our Complex Rays before falling back
		/// to the base behavior.
		/// </summary>
		public override void Destroy()
		{
			// Rays are parented under PositionParent but tracked here, so they are destroyed
			// before the base tears the menu down.
			for (int iIndex = 0; iIndex < m_lst_pComplexRays.Count; iIndex++)
			{
				tk2dSprite pRay = m_lst_pComplexRays[iIndex].Ray;
				MTLTK2D.SafeDestroy(ref pRay);
			}

			// Clearing stops a later Update from ticking sprites that were already destroyed.
			m_lst_pComplexRays.Clear();

			base.Destroy();
		}
		
		#endregion

		#region Creation

		/// <summary>
		/// Creates our Complex Rays. List should be [0] = "Outer", [1] = "Inner"
		/// </summary>
		protected virtual void CreateComplexRays(List<JSON_AssetMap_TK2D.JSON_ComplexRays> lst_pComplexRayConfigs, int iMinDepth, int iMaxDepth)
		{
			CreateComplexRays(ref m_lst_pComplexRays, lst_pComplexRayConfigs, iMinDepth, iMaxDepth);
		}

		/// <summary>
		/// Second version of CreateComplexRays() that allows for the passing of another
		/// list of ComplexRayDatas rather than only allowing the one at m_lst_pComplexRays.
		/// </summary>
		protected virtual void CreateComplexRays(ref List<ComplexRayData> lst_pComplexRays, List<JSON_AssetMap_TK2D.JSON_ComplexRays> lst_pComplexRayConfigs, int iMinDepth, int iMaxDepth)
		{
			// Create our Complex Rays so that those with lower indices are "closer" to the User.
			for(int iIndex = 0; iIndex < lst_pComplexRayConfigs.Count; iIndex++)
			{
				ComplexRayData pComplexRayData =							new ComplexRayData();

				// Depth grows with the index, so the first config is drawn frontmost. With
				// iMinDepth 21, entry [0] gets 21 and entry [1] gets 22.
				int iDepth =												(iMinDepth + iIndex);
				tk2dSprite pRay =											TK2DFactory.Get.CreateSprite(null, lst_pComplexRayConfigs[iIndex].Asset, iDepth, PositionParent.transform);

				RepositionRay(pRay, lst_pComplexRayConfigs[iIndex]);

				pComplexRayData.Ray =										pRay;
				pComplexRayData.Rotation_Degrees =							lst_pComplexRayConfigs[iIndex].Rotation_Degrees;

				lst_pComplexRays.Add(pComplexRayData);
			}
		}

		/// <summary>
		/// Updates our Complex Rays.
		/// </summary>
		protected virtual void UpdateComplexRays(float fDeltaTime)
		{
			for(int iIndex = 0; iIndex < m_lst_pComplexRays.Count; iIndex++)
			{
				ComplexRayData pRayData =									m_lst_pComplexRays[iIndex];

				// The step is degrees per second times frame time. At 30 degrees per second and
				// 0.016 s, the ray turns 0.48 degrees this frame.
				pRayData.Ray.Rotate_Degrees(fDeltaTime * m_lst_pComplexRays[iIndex].Rotation_Degrees);
			}
		}

		/// <summary>
		/// Refreshes the Position, Size, Scale, and Color of a Ray.
		/// </summary>
		protected void RepositionRay(tk2dSprite pRay, JSON_AssetMap_TK2D.JSON_ComplexRays pComplexRayConfig)
		{
			pRay.SetPositionXY(pComplexRayConfig.Pos.V2);

			// Execute respective sizing method based on what sizing we should be using.
			if (pComplexRayConfig.Size != null)
			{
				pRay.SetScaleForSize(pComplexRayConfig.Size.V2);
			}
			// If a config has both Size and Scale, Scale runs second and overrides the size-based
			// scale.
			if(pComplexRayConfig.Scale != null)
			{
				pRay.SetScaleXY(pComplexRayConfig.Scale.Float);
			}

			// Set colour if we have the information.
			if(pComplexRayConfig.Color != null)
			{
				pRay.SetColor(pComplexRayConfig.Color.ToColor());
			}
		}
		
		/// <summary>
		/// Refreshes the Position of our Complex Rays.
		/// </summary>
		protected void Notify_DeviceOrientationChanged(List<JSON_AssetMap_TK2D.JSON_ComplexRays> lst_pComplexRayConfigs)
		{
			// The configs must come in the order used at creation, and there must be no more of
			// them than created rays, because rays are matched by index.
			for (int iIndex = 0; iIndex < lst_pComplexRayConfigs.Count; iIndex++)
			{
				m_lst_pComplexRays[iIndex].Ray.SetPositionXY(lst_pComplexRayConfigs[iIndex].Pos.V2);
			}
		}

		#endregion

		#region Structures

		/// <summary>
		/// Struct that knows about a tk2dSprite and its intended Rotation_Degrees, so we can tick it regardless of the state of the menu with a Rotate_Degrees call.
		/// </summary>
		protected struct ComplexRayData
		{
			public tk2dSprite												Ray;					//!< Handle to the Sprite for this Complex Ray.
			/// <summary>
			/// The sign sets the direction. For example, -45 turns the ray 45 degrees clockwise
			/// each second.
			/// </summary>
			public float													Rotation_Degrees;		//!< Degrees to rotate this Ray each second (USE A NEGATIVE VALUE TO ROTATE CLOCKWISE).
		}

		#endregion
	}
}
