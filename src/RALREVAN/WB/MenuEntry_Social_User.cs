/*
 * Builds one row of a social scrollable menu for a user, with a name, level icon and border,
 * profile icon, optional profile border, a level or XP readout, and optional help and party flags.
 * The constructor creates every sprite under the entry's parent transform and only then adds the
 * entry to the menu. The profile picture comes from a per-service texture cache or, failing that,
 * from a tracked coroutine whose callback caches the texture and swaps the placeholder sprite for
 * a texture sprite. Destroy stops those tracked coroutines before tearing the sprites down.
 */
using UnityEngine;

using Ralrevan.Gameserver.Worldbuilder.Proto;
using RALREVAN.Social;
using RALREVAN.TK2D;

namespace RALREVAN.WB
{
	public class MenuEntry_Social_User : MenuEntry_Base
	{
	#region SubClasses
		/// <summary>
		/// Depths are local to the entry; the names shared with the base enum carry the same
		/// numbers that ResolveLocalSpriteDepth returns for them.
		/// </summary>
		public enum LocalSpriteDepth
		{
			UNSPECIFIED = -1,

			//	These are local depth relative to the menu entry
			Text						= 0,
			Text_Outline				= 1,
			Button						= 2,
			Content						= 3,
			Border_Highlight			= 4,
			Icon_Help					= 5,
			Icon_Party					= 6,
			Icon_LevelBorder			= 7,
			Icon_Level					= 8,
			Icon_Profile				= 9,
			Icon_ProfileBorder			= 10,
			Rectangle_Front				= 11,
			Rectangle_Mid				= 12,
			Rectangle_Back				= 13,
			Background					= 14,
			/// <summary>
			/// COUNT takes 15, one past Background, while LAST aliases Background itself.
			/// </summary>
			COUNT,
			LAST						= Background,
		}
	#endregion
	
	#region Members
		private UserInfo			m_pUserInfo;
		/// <summary>
		/// Created lazily by the first ShowHelpFlag call that passes the level check, then only
		/// shown or hidden.
		/// </summary>
		private tk2dSprite			m_pIcon_Assistance;
		private tk2dSprite			m_pIcon_Level;
		private tk2dSprite			m_pIcon_LevelBorder;
		/// <summary>
		/// Created lazily by the first ShowPartyFlag call, then only shown or hidden.
		/// </summary>
		private tk2dBaseSprite		m_pIcon_Party;
		private RALREVANText				m_pText_Level;
		private tk2dSprite			m_pSprite_XP;
		private tk2dSprite			m_pSprite_Profile;
		/// <summary>
		/// Set by ReplaceProfilePicture, which destroys m_pSprite_Profile in the same step.
		/// </summary>
		private tk2dSpriteFromTexture m_pSprite_SocialProfile;
		/// <summary>
		/// Only created when the constructor is asked to display the profile background.
		/// </summary>
		private tk2dSprite			m_pSprite_ProfileBackground;	
	#endregion
	
	#region Properties
		public UserInfo UserInfo
		{
			get { return m_pUserInfo; }
		}
		/// <summary>
		/// Becomes null once a social picture has replaced the placeholder.
		/// </summary>
		protected tk2dSprite Sprite_Profile
		{
			get { return m_pSprite_Profile; }
		}
	#endregion

	#region Creation/Destruction
		public MenuEntry_Social_User(ScrollableMenu pScrollableMenu, UserInfo pUserInfo, bool bShowAssistance, bool bProfileBackgroundDisplayed)
		{
			m_pUserInfo = pUserInfo;
			
			// The entry count is taken before AddEntry at the end of the constructor, so it is the
			// slot this entry will fill.
			Create(pScrollableMenu, pScrollableMenu.ScrollableMenuConfig, pScrollableMenu.ContentObject, pScrollableMenu.Entries.Count, 2);

			SetBackgroundAsset(null, null, RALREVAN.TK2D.MenuEntry_Base.State.ALL);

			JSON_Menus_WB.JSON_Social pConfig = JSONData.Get.Menus_WB.Social;

			// Create the text for the Name of the User
			RALREVANText.JSON_TextConfig pConfig_TextConfig = pConfig.TextConfig_UserName;
			SetText("Name", pConfig_TextConfig, m_pUserInfo.Name);
		
			// Create the Level Icon for the User (Including Border)
			m_pIcon_Level = TK2DFactory.Get.CreateSprite(null, pConfig.Icon_Level, (float)LocalSpriteDepth.Icon_Level, ParentTransform);
			m_pIcon_Level.SetPositionXY(pConfig.Pos_Level.V2);

			m_pIcon_LevelBorder = TK2DFactory.Get.CreateSprite(null, pConfig.Icon_LevelBorder, (float)LocalSpriteDepth.Icon_LevelBorder, ParentTransform);
			m_pIcon_LevelBorder.SetPositionXY(pConfig.Pos_LevelBorder.V2);

			// Create the Profile Icon for the User
			string			strIcon_Profile	= null;
			// An empty Id selects the NPC placeholder icon, and any other Id selects the regular
			// profile icon.
			if (pUserInfo.Id.IsEmpty)
			{
				strIcon_Profile = pConfig.Icon_NPCProfile;	
			}
			else
			{
				strIcon_Profile = pConfig.Icon_Profile;
			}
			
			m_pSprite_Profile = TK2DFactory.Get.CreateSprite(null, strIcon_Profile, (float)LocalSpriteDepth.Icon_Profile, ParentTransform);
			m_pSprite_Profile.SetPositionXY(pConfig.Pos_Profile.V2);
			
			// Create Profile Background
			// Only create this if the background display is visible
			if( bProfileBackgroundDisplayed == true )
			{
				// The profile icon is rescaled only when the border sprite is drawn around it.
				m_pSprite_Profile.SetScaleForSize( pConfig.ScaledSize_Profile.V2 );
				
				m_pSprite_ProfileBackground = TK2DFactory.Get.CreateSprite(null, pConfig.Icon_ProfileBorder, (float)LocalSpriteDepth.Icon_ProfileBorder, ParentTransform);
				m_pSprite_ProfileBackground.SetPositionXY(pConfig.Pos_ProfileBorder.V2);
			}
			
			// Try and switch to the social profile picture
			TryAndLoadSocialProfilePicture();

			// Level/Experience Display
			bool			bFullExperienceDisplay = (LevelManager.Get.ShouldDisplayFullExperience() == false);
			// The flag is the negation of ShouldDisplayFullExperience, so true builds the plain
			// level number and false builds the abbreviated XP text with its icon.
			if (bFullExperienceDisplay)
			{
				CreateLevelDisplay(pConfig);			
			}
			else
			{	
				CreateFullExperienceDisplay(pConfig);
			}

			if (bShowAssistance)
			{
				if( m_pUserInfo.Tasks != null )
				{
					var		pTasks	= m_pUserInfo.Tasks.Tasks;
					// ShowHelpFlag runs once per task with an empty HelperId; after the first call
					// it only re-shows the existing icon.
					for (int idx = 0; idx < pTasks.Count; ++idx)
					{
						if (pTasks[idx].HelperId.IsEmpty)
						{
							ShowHelpFlag();
						}
					}
				}
			}
			
			pScrollableMenu.AddEntry(this);
		}

		/// <summary>
		/// Only base depths with a matching number are mapped, for example Rectangle_Front gives
		/// 11; anything else falls back to Text, which is 0.
		/// </summary>
		public override int ResolveLocalSpriteDepth(MenuEntry_Base.LocalSpriteDepth eLocalSpriteDepth)
		{
			switch (eLocalSpriteDepth)
			{
				case MenuEntry_Base.LocalSpriteDepth.Text:
				{
					return (0);
				}
				case MenuEntry_Base.LocalSpriteDepth.Text_Outline:
				{
					return (1);
				}
				case MenuEntry_Base.LocalSpriteDepth.Button:
				{
					return (2);
				}
				case MenuEntry_Base.LocalSpriteDepth.Content:
				{
					return (3);
				}
				case MenuEntry_Base.LocalSpriteDepth.Border_Highlight:
				{
					return (4);
				}
				case MenuEntry_Base.LocalSpriteDepth.Rectangle_Front:
				{
					return (11);
				}
				case MenuEntry_Base.LocalSpriteDepth.Rectangle_Mid:
				{
					return (12);
				}
				case MenuEntry_Base.LocalSpriteDepth.Rectangle_Back:
				{
					return (13);
				}
				case MenuEntry_Base.LocalSpriteDepth.Background:
				{
					return (14);
				}				
				default:
				{
					return ((int)LocalSpriteDepth.Text);
				}
			}
		}		
		public void SetIconLevelColor(Color pColor)
		{
			m_pIcon_Level.SetColor(pColor);
		}
		/// <summary>
		/// Tracked coroutines are stopped first, so a pending picture download cannot call back
		/// into an entry whose sprites are being destroyed.
		/// </summary>
		public override void Destroy()
		{
			StopAllTrackedCoroutines();
			base.Destroy();

			MTLTK2D.SafeDestroy(ref m_pIcon_Assistance);
			MTLTK2D.SafeDestroy(ref m_pIcon_Party);
			MTLTK2D.SafeDestroy(ref m_pIcon_Level);
			MTLTK2D.SafeDestroy(ref m_pIcon_LevelBorder);
			RALREVANEngine.SafeDestroy(ref m_pText_Level);
			MTLTK2D.SafeDestroy(ref m_pSprite_Profile);
			MTLTK2D.SafeDestroy(ref m_pSprite_SocialProfile);
		}
	#endregion
		
	#region Public
		/// <summary>
		/// Nothing is shown while the local player's xp level is below the help unlock level; with
		/// a level of 4 and a threshold of 5 the method returns at once.
		/// </summary>
		public void ShowHelpFlag()
		{
			int		nLevel = LevelManager.Get.GetLevel("xp", true);
			if (nLevel < SocialHelpManager.Get.GetMaximumUnlockLevel_ToHelp())
				return;

			// Creating the sprite makes it visible, so Show is only needed when it already exists.
			if (m_pIcon_Assistance == null)
			{
				JSON_Menus_WB.JSON_Social	pConfig = JSONData.Get.Menus_WB.Social;
				m_pIcon_Assistance = TK2DFactory.Get.CreateSprite(null, pConfig.Icon_FriendNeedsHelp, (float)LocalSpriteDepth.Icon_Help, ParentTransform);
				m_pIcon_Assistance.SetPositionXY(pConfig.Pos_FriendNeedsHelp.V2);
			}
			else
			{
				m_pIcon_Assistance.Show();
			}
		}
		/// <summary>
		/// Hiding keeps the sprite so a later ShowHelpFlag can reuse it.
		/// </summary>
		public void HideHelpFlag()
		{
			if (m_pIcon_Assistance != null)
			{
				m_pIcon_Assistance.Hide();
			}
		}
		public void ShowPartyFlag()
		{
			if (m_pIcon_Party == null)
			{
				JSON_Menus_WB.JSON_Social	pConfig = JSONData.Get.Menus_WB.Social;
				m_pIcon_Party = TK2DFactory.Get.CreateSprite(null, pConfig.Icon_Party, (float)LocalSpriteDepth.Icon_Party, ParentTransform);
				m_pIcon_Party.SetPositionXY(pConfig.Pos_Party.V2);
			}
			else
			{	
				m_pIcon_Party.Show();
			}
		}
		public void HidePartyFlag()
		{
			if (m_pIcon_Party != null)
			{
				m_pIcon_Party.Hide();
			}
		}
	#endregion
	
	#region Private
		private void CreateLevelDisplay(JSON_Menus_WB.JSON_Social pConfig)
		{
			// The level is derived from the user's raw xp through the level requirements table for
			// the "xp" track.
			int		nLevel	= LevelRequirementsManager.Get.GetLevelForExperience(m_pUserInfo.Xp.Value, "xp");
			m_pText_Level = new RALREVANText(pConfig.TextConfig_UserLevel_Level, (float)LocalSpriteDepth.Text, ParentTransform, MTLTK2D.Get.CurrentRenderLayer, nLevel.ToString(), false);
		}
		private void CreateFullExperienceDisplay(JSON_Menus_WB.JSON_Social pConfig)
		{
			// The XP icon is parented to the text's transform, so its configured position is
			// relative to the text and it moves with it.
			string			strXP				= Util.Text.GetAbbreviatedNumber(m_pUserInfo.Xp.Value);
			m_pText_Level = new RALREVANText(pConfig.TextConfig_UserLevel_XP, (float)LocalSpriteDepth.Text, ParentTransform, MTLTK2D.Get.CurrentRenderLayer, strXP, false);
			m_pSprite_XP = TK2DFactory.Get.CreateSprite(null, ResourceSpecManager.Get.GetAsset("xp", "Social Menu Entry Icon"), (float)LocalSpriteDepth.Content, m_pText_Level.transform);
			m_pSprite_XP.SetPositionXY(pConfig.Pos_XPIcon.V2);
		}
		// Retrieve / cache profile pictures
		private void TryAndLoadSocialProfilePicture()
		{
			// Facebook is tried before Google Play, and a service is used only if the user has an
			// id for it and the service is logged in; otherwise the placeholder icon stays.
			SocialServiceManager					pSocialManager = SocialServiceManager.Get;
			string									strPlayerProfileID;
			Texture2D								pPlayerTexture;
			if (string.IsNullOrEmpty(m_pUserInfo.FacebookId) == false &&
			    pSocialManager.IsServiceLoggedIn(SocialServiceType.Facebook))
			{
				// Normal Facebook profile picture
				strPlayerProfileID = m_pUserInfo.FacebookId;
				if (UserInfoCache.Get.TryToGetTextureFromCache(strPlayerProfileID, out pPlayerTexture))
				{
					ReplaceProfilePicture(pPlayerTexture);
				}
				else
				{
					// The coroutine is tracked so Destroy can stop it; on completion it calls
					// SwitchToSocialProfile with the id and texture.
					RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pSocialManager.GetProfilePicture(SocialServiceType.Facebook, strPlayerProfileID, SwitchToSocialProfile), string.Empty));
				}
			}
			else if (string.IsNullOrEmpty(m_pUserInfo.GooglePlayId) == false &&
			         pSocialManager.IsServiceLoggedIn(SocialServiceType.GooglePlay))
			{
				// Normal Google Play profile picture
				strPlayerProfileID = m_pUserInfo.GooglePlayId;
				if (UserInfoCache.Get.TryToGetTextureFromCache(strPlayerProfileID, out pPlayerTexture))
				{
					Debug.Log("Found Profile Picture for : " + strPlayerProfileID);
					ReplaceProfilePicture(pPlayerTexture);
				}
				else
				{
					RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pSocialManager.GetProfilePicture(SocialServiceType.GooglePlay, m_pUserInfo.GooglePlayId, SwitchToSocialProfile), string.Empty));
				}
			}
		}
		/// <summary>
		/// Errors and null textures are ignored and the placeholder stays; a received texture is
		/// cached even if the placeholder is already gone, but it replaces the sprite only while
		/// the placeholder exists.
		/// </summary>
		private void SwitchToSocialProfile(string strServiceId, Texture2D pTexture, SocialServiceError pError)
		{
			if (pError == null)
			{
				if (pTexture != null)
				{
					Debug.Log("Retrieved, from server, Profile Picture for : " + strServiceId);
					UserInfoCache.Get.RegisterProfileTexture(strServiceId, pTexture);

					if (m_pSprite_Profile != null)
					{
						ReplaceProfilePicture( pTexture );
					}
				}
			}
		}

		/// <summary>
		/// A render layer is pushed so the new sprite is created on the same layer as the menu, and
		/// it is popped at the end to keep the layer stack balanced.
		/// </summary>
		private void ReplaceProfilePicture( Texture2D pTexture )
		{
			//	Go to profile layer temporarily
			if (Menu_Social.Get.AlwaysOnTop)
			{
				MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AlwaysOnTop);
			}
			else
			{
				MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);
			}
			
			// Create a new profile sprite
			m_pSprite_SocialProfile = TK2DFactory.Get.CreateSpriteFromTexture(pTexture, m_pSprite_Profile.GetLocalDepth(), m_pSprite_Profile.transform.parent);
			m_pSprite_SocialProfile.SetPositionXY(m_pSprite_Profile.GetPositionXY());
			// The on-screen size is kept; a placeholder with scale X 0.5 and size 100 by 100 gives
			// a target of 50 by 50.
			m_pSprite_SocialProfile.SetScaleForSize(m_pSprite_Profile.GetScaleX() * m_pSprite_Profile.GetSize());
			
			// Register the profile picture texture to allow it to be unloaded
			UserInfoCache.Get.RegisterTextureSprite(pTexture, m_pSprite_SocialProfile);
			
			// Remove the default sprite
			MTLTK2D.SafeDestroy(ref m_pSprite_Profile);

			//	Return to proper render layer
			MTLTK2D.Get.PopRenderLayer();
		}
	#endregion
	}
}
