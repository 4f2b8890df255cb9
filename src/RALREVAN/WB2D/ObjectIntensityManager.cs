using System.Collections.Generic;

using UnityEngine;

using RALREVAN.WB;
using RALREVAN.WB2D;

namespace RALREVAN.WB2D
{
	/// <summary>
	/// Tints every registered material's _Color according to its color profile and the current game
	/// time of day.
	/// </summary>
	public class ObjectIntensityManager : GameComponent
	{
		private static ObjectIntensityManager	s_instance;

		private bool					m_bEnabled;
		private Dictionary< Material, string >	m_dct_pMaterial_to_strColorProfile = new Dictionary< Material, string >();
		private Dictionary< string, Color >		m_dct_strColorProfile_to_color_Cached = new Dictionary< string, Color >();


		public ObjectIntensityManager()
		{
			s_instance = this;
		}
		public static ObjectIntensityManager	Get				{ get { return s_instance; } }
		~ObjectIntensityManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}


		/// <summary>
		/// Materials are registered before enabling. Update(0) then applies the current colors at
		/// once instead of waiting a frame.
		/// </summary>
		public void						Enable()
		{
			this.RegisterAtlasMaterials();
			this.RegisterSpineMaterials();
			this.RegisterTerrainMaterials();

			m_bEnabled = true;
			this.Update( 0 );
		}

		public void						Disable()
		{
			// Clearing the registry does not reset colors. Call SetAllMaterialsToWhite before
			// Disable, because afterwards there is nothing left to iterate.
			m_bEnabled = false;
			this.UnregisterMaterials();
		}

		public override void			Update( float fDeltaTime )
		{
			if ( m_bEnabled == true )
			{
				this.ComputeColors();

				foreach ( var kvp in m_dct_pMaterial_to_strColorProfile )
				{
					// Every registered profile name, including "Default" for terrain, must exist
					// in DayColorCycle.ColorProfiles, or this lookup throws.
					this.SetColorForMaterial( kvp.Key, m_dct_strColorProfile_to_color_Cached[ kvp.Value ] );
				}
			}
		}

		public void						SetAllMaterialsToWhite()
		{
			foreach ( var kvp in m_dct_pMaterial_to_strColorProfile )
			{
				this.SetColorForMaterial( kvp.Key, Color.white );
			}
		}


		#region Util

		private void					RegisterAtlasMaterials()
		{
			foreach ( string strAtlasName in TK2D.MTLTK2D.Get.AtlasNames )
			{
				var pAtlasCollectionData = TK2D.MTLTK2D.Get.GetCollectionDataFromAtlasName( strAtlasName );
				if ( pAtlasCollectionData == null )
				{
					continue;
				}

				string strColorProfile = pAtlasCollectionData.ColorProfile;
				if ( strColorProfile == null )
				{
					continue;
				}
				var pAtlasSpriteCollection = TK2D.MTLTK2D.Get.GetAtlasDataFromAtlasName( strAtlasName );
				if ( pAtlasSpriteCollection == null )
				{
					continue;
				}
				foreach ( var pSpriteDefinition in pAtlasSpriteCollection.spriteDefinitions )
				{
					// Keyed by material, so a material shared by several atlases keeps the profile
					// of the last atlas enumerated.
					m_dct_pMaterial_to_strColorProfile[ pSpriteDefinition.material ] = strColorProfile;
				}
			}
		}

		private void					RegisterSpineMaterials()
		{
			if ( SpineMaterials.Get != null )
			{
				var pList = SpineMaterials.Get.Materials;
				if ( pList != null )
				{
					foreach ( SpineMaterials.MaterialAndColorProfile pMaterialAndColorProfile in pList )
					{
						if ( pMaterialAndColorProfile.Material != null && pMaterialAndColorProfile.ColorProfile != null )
						{
							// The shader is replaced on the shared material itself. It stays
							// replaced after Disable.
							pMaterialAndColorProfile.Material.shader = Shader.Find( "tk2d/PremulColorMultiply" );
							m_dct_pMaterial_to_strColorProfile[ pMaterialAndColorProfile.Material ] = pMaterialAndColorProfile.ColorProfile;
						}
					}
				}
			}
		}

		private void					RegisterTerrainMaterials()
		{
			foreach ( Material pMapMaterial in WorldTerrainView.Get.MapMaterials )
			{
				pMapMaterial.shader = Shader.Find( "tk2d/ColorMultiply" );
				m_dct_pMaterial_to_strColorProfile[ pMapMaterial ] = "Default";
			}

			// Grid materials get a shader but are not registered, so this manager never tints
			// them.
			foreach ( Material pGridMaterial in WorldTerrainView.Get.GridMaterials )
			{
				pGridMaterial.shader = Shader.Find( "tk2d/AdditiveColorMultiply" );
			}
		}

		private void					UnregisterMaterials()
		{
			m_dct_pMaterial_to_strColorProfile.Clear();
		}

		/// <summary>
		/// Keyframes must be sorted by start time within one day, and each profile needs at least
		/// one. With an empty array, index 0 is read and throws. Example with keyframes at 06:00
		/// and 18:00: at 12:00, t = 0.5 between them. At 20:00 the upper keyframe is 06:00 of the
		/// next day (30:00), so t = 2h/12h ≈ 0.17 from 18:00. At 03:00 the lower keyframe is 18:00
		/// shifted to -06:00, so t = 9h/12h = 0.75.
		/// </summary>
		private void					ComputeColors()
		{
			m_dct_strColorProfile_to_color_Cached.Clear();

			float fGameTimeOfDay = GameTimeManager.Get.GetGameTimeOfDay();
			foreach ( var kvp in JSONData.Get.Tuning_WB.DayColorCycle.ColorProfiles )
			{
				int iAmountOfKeyframes = kvp.Value.Length;
				int iKeyframeIndexLower = iAmountOfKeyframes - 1;
				// The loop runs one pass past the last index. That extra pass handles times after
				// the last keyframe by wrapping to the first.
				for ( int iKeyframeIndex = 0; iKeyframeIndex <= iAmountOfKeyframes; )
				{
					JSON_Tuning_WB.Tuning_DayNight.Tuning_DayNight_ColorProfile pProfileUpper;
					float fKeyframeLowerStartTime;

					if ( iKeyframeIndex == iAmountOfKeyframes )
					{
						//Special case; loop back around to the first keyframe and compute
						//the color relative to the full day time elapsed
						pProfileUpper = kvp.Value[ 0 ];
						fKeyframeLowerStartTime = RALREVAN.Util.Text.GetSecondsFromTimeText( "24:00:00", RALREVAN.Util.Text.TimeFormat.HH_MM_SS )
							+ pProfileUpper.GetStartTime();
					}
					else
					{
						//Normal case
						pProfileUpper = kvp.Value[ iKeyframeIndex ];
						fKeyframeLowerStartTime = pProfileUpper.GetStartTime();
					}

					//When you find the "upper" keyframe, take the one directly below it and
					//lerp between them
					if ( fKeyframeLowerStartTime > fGameTimeOfDay )
					{
						var pProfileLower = kvp.Value[ iKeyframeIndexLower ];
						float fLerpT = 0f;

						//If you've only got one keyframe you don't need to interpolate at all
						if ( iAmountOfKeyframes > 1 )
						{
							float fProfileLowerStartTime = pProfileLower.GetStartTime();
							if ( iKeyframeIndex == 0 )
							{
								// When the upper keyframe is the first one, the lower keyframe is
								// the last one from the previous day. Its start is moved back 24
								// hours so the span stays positive.
								fProfileLowerStartTime -= RALREVAN.Util.Text.GetSecondsFromTimeText( "24:00:00", RALREVAN.Util.Text.TimeFormat.HH_MM_SS );
							}
							fLerpT = RALREVAN.Util.Math.GetInterpolatedValue( 0, 1, fProfileLowerStartTime, fKeyframeLowerStartTime, fGameTimeOfDay, true );
						}

						m_dct_strColorProfile_to_color_Cached.Add( kvp.Key, Color.Lerp( pProfileLower.GetColor(), pProfileUpper.GetColor(), fLerpT ) );
						break;
					}

					//Go through each keyframe until you find one that is bigger than the current time of day. If you don't than that means we've gone through the
					//whole day without finding one (and therefore there must by definition be a gap between the time of day and the midnight rollover) so we need to
					//interpolate between the last keyframe and the first
					iKeyframeIndex++;
					iKeyframeIndexLower = iKeyframeIndex - 1;
				}
			}
		}

		private void					SetColorForMaterial( Material pMaterial, Color color )
		{
			pMaterial.SetColor( "_Color", color );
		}


		#endregion
	}
}
