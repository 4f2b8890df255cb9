#region

using System.Collections;
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using Prime31;

#endregion

namespace RALREVAN.WB
{
	/// <summary>
	/// Help menu offering a support email or the support website; the one instance is reachable
	/// through Get.
	/// </summary>
	public class Menu_Help : RALREVAN.TK2D.Menu_Base
	{
		/// <summary>
		/// Local depth order for this menu, where a higher value is drawn further back. Text starts
		/// at 13, just past the scroller range.
		/// </summary>
		public enum LocalSpriteDepth
		{
			UNSPECIFIED = -1,
			//
			Scroller_Min = 0,
			Scroller_Max = 12,
			//
			Text,
			Text_Outline,
			ButtonDecal,
			Button,
			Rectangle_Front,
			Rectangle_Mid,
			Rectangle_Back,
			Background_Title,
			Background,
				
			COUNT,
			LAST = Background,
		};

		private enum ButtonID
		{
			Close,
			Back,
			ContactSupport,
			SupportWebsite
		};

		private enum TextID
		{
			Title,
			ContactSupport,
			SupportWebsite
		};

		// singleton instance
		static Menu_Help s_instance;

		private bool m_bEmailComposeIsOpen;
		private bool m_bEmailUnavailableAlertIsShowing;
		
		public Menu_Help()
		{
			s_instance = this;
		}

		/// <summary>
		/// Slots not listed, including Background_Title, fall back to Scroller_Min.
		/// </summary>
		public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
		{
			switch(eLocalSpriteDepth)
			{
				default:
				case Menu_Base.LocalSpriteDepth.Scroller_Min: return (int)LocalSpriteDepth.Scroller_Min;
				case Menu_Base.LocalSpriteDepth.Scroller_Max: return (int)LocalSpriteDepth.Scroller_Max;
					
				case Menu_Base.LocalSpriteDepth.Text: return (int)LocalSpriteDepth.Text;
				case Menu_Base.LocalSpriteDepth.Text_Outline: return (int)LocalSpriteDepth.Text_Outline;
					
				case Menu_Base.LocalSpriteDepth.ButtonDecal: return (int)LocalSpriteDepth.ButtonDecal;
				case Menu_Base.LocalSpriteDepth.Button: return (int)LocalSpriteDepth.Button;
					
				case Menu_Base.LocalSpriteDepth.Rectangle_Front: return (int)LocalSpriteDepth.Rectangle_Front;
				case Menu_Base.LocalSpriteDepth.Rectangle_Mid: return (int)LocalSpriteDepth.Rectangle_Mid;
				case Menu_Base.LocalSpriteDepth.Rectangle_Back: return (int)LocalSpriteDepth.Rectangle_Back;
					
				case Menu_Base.LocalSpriteDepth.Background: return (int)LocalSpriteDepth.Background;
			}
		}

		// singleton instance
		public static Menu_Help Get { get { return s_instance; } }

		/// <summary>
		/// Clears the singleton only when the garbage collector finalizes this object, not when the
		/// menu is destroyed.
		/// </summary>
		~Menu_Help()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		//=============================================================================
		// overrided Menu_Base functions
		//=============================================================================
		//>>--------------------------------------------------------------------------
		// create functions
		//--------------------------------------------------------------------------
		public virtual void Create()
		{
			Destroy();
			MTLTK2D.Get.PushRenderLayer(9);		
			JSON_Menus_WB.JSON_Help jsonData = JSONData.Get.Menus_WB.Help;
			
			// menu
			Create("Menu Help", SpriteDepths.Get.Menu_Help_MinDepth, SpriteDepths.Get.Menu_Help_TouchInterceptor, jsonData.MenuConfig);
			
			// decals
			CreateSlicedSprite(jsonData.SlicedSpriteConfig_TitleBackground);
			CreateSlicedSprite(jsonData.SlicedSpriteConfig_InsetBackground);
			
			// texts		
			SetText(TextID.Title.ToString(), jsonData.TextConfig_Title);
			
			// buttons
			CreateButton(ButtonID.Close.ToString(), jsonData.ButtonConfig_Close, OnClick_Close);
			CreateButton(ButtonID.Back.ToString(), jsonData.ButtonConfig_Back, OnClick_Back);
			
			//Contact support button
			Button pContactSupportButton = CreateButton(ButtonID.ContactSupport.ToString(), jsonData.ButtonConfig_ContactSupport, OnClick_ContactSupport);
			RALREVANText pContactTextField = SetText(TextID.ContactSupport.ToString(), jsonData.TextConfig_ContactSupport);
			pContactSupportButton.RegisterAnimation("Default", pContactTextField.transform, false, false);
			
			//Link to support website button
			Button pSupportWebsiteButton = CreateButton(ButtonID.SupportWebsite.ToString(), jsonData.ButtonConfig_SupportWebsite, OnClick_SupportWebsite);
			RALREVANText pSupportWebsiteTextField = SetText(TextID.SupportWebsite.ToString(), jsonData.TextConfig_SupportWebsite);
			pSupportWebsiteButton.RegisterAnimation("Default", pSupportWebsiteTextField.transform, false, false);
			
			// scroller
			ScrollableMenu pScroller =
				CreateScrollableMenu("Default", 
				                     jsonData.ScrollableMenuConfig,
				                     null, null, null, null, null, 
				                     null, null, 
				                     false, -1, null, false, null, false);				
			
			// The entry is created for its effect on the scroller; the reference is not kept.
			new MenuEntry_Help(pScroller);
			MTLTK2D.Get.PopRenderLayer();
		}
		//>>--------------------------------------------------------------------------
		// destroy functions
		//--------------------------------------------------------------------------		
		public override void Destroy()
		{
			//if the eamil compose dialog is open, and you close (in any means) this dialog then it needs to close this dialog
			//if the dialog is open. We dont want to be in the position where no email compose dialog is up but the
			//var indicating that it's up is showing otherwise

			m_bEmailComposeIsOpen = false;
			// Both flags are cleared on every destroy, so IsBusy_PostponeReload reports false once
			// the menu is gone.
			m_bEmailUnavailableAlertIsShowing = false;				
			
			base.Destroy();
		}
		
		/**
		 * @brief Override of the base function to close the window when the world is clicked.
		 * @return True.
		 * 
		 * @see Menu_Base:ShouldCloseWhenWorldClicked().
		 */
		public override bool ShouldCloseWhenWorldClicked()
		{
			return true;
		}

		//this bool is for other managers, such as the script update manager, that need to know if the dialogs for email compose or no email found still exist
		//when it comes to deleting dialog chains... supporty only needs to wait if there is a busy email or no email dialog, so this fx checks for that

		public bool IsBusy_PostponeReload()
		{
			//if there is an email compose dialog or an "unable to find email dialog go ahead and always make this true
			if(m_bEmailComposeIsOpen || m_bEmailUnavailableAlertIsShowing)
				return true;
			
			return false;
		}
		//=============================================================================
		// Event methods
		//=============================================================================	
		//Close button
		private void OnClick_Close(tk2dUIItem pItem)
		{
			// The settings menu prefab is never explictly hidden, so Help always returns to settings
			Menu_Settings.Get.Destroy();
			// Close also destroys the settings menu beneath, while Back returns to it.
			Close();
		}
		
		//Back button
		private void OnClick_Back(tk2dUIItem pItem)
		{
			Close();
		}
		
		//Contact support button
		private void OnClick_ContactSupport(tk2dUIItem pItem)
		{		
			RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_OnClick_ContactSupport()));
		}
		
		//support website button
		private void OnClick_SupportWebsite(tk2dUIItem pItem)
		{
			Application.OpenURL(JSONData.Get.Tuning_WB.CustomerService.URL_SupportWebsite);
		}

		private IEnumerator Handle_OnClick_ContactSupport()
		{
			// Missing social ids become "None" and a missing user id becomes empty, so Replace
			// never receives a null value.
			string strSocialId = SocialServiceManager.Get.GetServiceId(Social.SocialServiceType.GooglePlay) ?? "None";
			string strFacebookID = SocialServiceManager.Get.GetServiceId(Social.SocialServiceType.Facebook) ?? "None";
			string strWorldName = IdentityManager.Get.WorldName;
			string strWorldID = ConnectionManager.Get.UserId ?? string.Empty;
			string strXP = Util.Text.ConvertToStringWithDecimalSeparators(ResourceManager.Get.GetResourceCount("xp", false));
			string strAppVersion = JSONData.Get.BuildVersion.VersionNumbers.Timestamp;
			string strDeviceModel = Util.Device.GetDeviceModel();
			string strOS = SystemInfo.operatingSystem;

			JSON_Tuning_WB.JSON_CustomerService pJson = JSONData.Get.Tuning_WB.CustomerService;

			// Each placeholder in the localized body is swapped for account and device details.
			// Placeholders missing from the text are simply skipped.
			string strBody = Extensions_String.LocalizeKey(pJson.EmailAndroid_ContactSupport_Body_TextKey)
				.Replace("<GOOGLE_PLAY_ID>", strSocialId)
				.Replace("<FACEBOOK_ID>", strFacebookID)
				.Replace("<WORLDNAME>", strWorldName)
				.Replace("<WORLD_ID>", strWorldID)
				.Replace("<XP>", strXP)
				.Replace("<APP_VERSION>", strAppVersion)
				.Replace("<DEVICE_MODEL>", strDeviceModel)
				.Replace("<OS>", strOS);

			// Opens the Android email composer through Prime31 Etcetera. The final false argument
			// sends the body as plain text rather than HTML.
			EtceteraAndroid.showEmailComposer(pJson.Email_ContactSupport_To, Extensions_String.LocalizeKey(pJson.Email_ContactSupport_Subject_TextKey), strBody, false); //new one supports GMail
		
			yield break;
		}

		//button event for whne no mail account available, drop bool that says its up
		private void OnClick_AlertOKButton(string strButton)
		{
			// Unsubscribes on the first click, so one registration handles exactly one alert
			// dismissal.
			EtceteraAndroidManager.alertButtonClickedEvent -= OnClick_AlertOKButton;
			m_bEmailUnavailableAlertIsShowing = false;
		}
	}
}
