/*
 * A name-entry menu built on Menu_Base. Create builds the title, the confirm/back/erase buttons,
 * two sliced sprites and a TextInputBox seeded with a default name. Update ticks the box and
 * refreshes the confirm button each frame. ConfirmInput is handed to the box as its callback. It
 * starts two tracked coroutines that talk through m_bAwaitingServerResponse and m_bNameSucceeded.
 * One sends the name to the server; the other waits for it, then sets m_bClose (turned into Close
 * by Update) or shows a failure and reopens the keyboard. When the box's MustInput is set, the
 * menu cannot be dismissed.
 */
using System;
using System.Collections;
using RALREVAN.TK2D;
using UnityEngine;

namespace RALREVAN.WB
{
	public class Menu_ChangeName : Menu_Base
	{
		/// <summary>
		/// Values run in order, so inserting an entry shifts all later ones: Scroller 0–12,
		/// ButtonErase 13, TextInputBox 14–16, ButtonDecal 17 up to Background 25, COUNT 26.
		/// </summary>
		public enum LocalSpriteDepth
		{
			UNSPECIFIED				= -1,

			Scroller_Min,
			Scroller_Max			= Scroller_Min + 12,
			ButtonErase,

			TextInputBox_Min,
			TextInputBox_Max		= TextInputBox_Min + 2,

			ButtonDecal,
			Button,
			Text,
			Text_Outline,
			Rectangle_Front,
			Rectangle_Mid,
			Rectangle_Back,
			TitleBackground,
			Background,

			COUNT,
			LAST = COUNT - 1
		}

		public Menu_ChangeName()
		{
			// The last constructed menu becomes the static instance returned by Get.
			s_instance = this;
		}

		static Menu_ChangeName s_instance;
		public static Menu_ChangeName Get { get { return s_instance; } }
		~Menu_ChangeName()
		{
			// Clears the static slot only if it still points here, so collecting an older menu
			// cannot wipe a newer one.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		// OVERRIDE
		public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
		{
			// Translates Menu_Base's shared depth names into this menu's own enum values; base
			// Scroller_Min maps to 0, equal to this enum's Scroller_Min.
			switch (eLocalSpriteDepth)
			{
				case Menu_Base.LocalSpriteDepth.Scroller_Min: return 0; // redundant, but keep it here for tings
				case Menu_Base.LocalSpriteDepth.Scroller_Max: return (int)LocalSpriteDepth.Scroller_Max;
			}

			switch (eLocalSpriteDepth)
			{
				case Menu_Base.LocalSpriteDepth.ButtonDecal:		return (int)LocalSpriteDepth.ButtonDecal;
				case Menu_Base.LocalSpriteDepth.Button:			return (int)LocalSpriteDepth.Button;
				case Menu_Base.LocalSpriteDepth.Text:				return (int)LocalSpriteDepth.Text;
				case Menu_Base.LocalSpriteDepth.Text_Outline:		return (int)LocalSpriteDepth.Text_Outline;
				case Menu_Base.LocalSpriteDepth.Rectangle_Front:	return (int)LocalSpriteDepth.Rectangle_Front;
				case Menu_Base.LocalSpriteDepth.Rectangle_Mid:	return (int)LocalSpriteDepth.Rectangle_Mid;
				case Menu_Base.LocalSpriteDepth.Rectangle_Back:	return (int)LocalSpriteDepth.Rectangle_Back;
				case Menu_Base.LocalSpriteDepth.Background:		return (int)LocalSpriteDepth.Background;
				// Any base value not listed above lands at depth 0, the same slot as Scroller_Min.
				default:								return 0;
			}
		}


		//====================================
		// Private
		//====================================
		//------------------------------------
		// Fields
		//------------------------------------
		// State
		bool m_bClose;
		/// <summary>
		/// True while DelayThenClose runs; it stops input box updates and Erase clicks.
		/// </summary>
		bool m_bClosing;
		/// <summary>
		/// Polled every frame by DelayThenClose until SendWorldNameToServer clears it.
		/// </summary>
		bool m_bAwaitingServerResponse;
		bool m_bNameSucceeded;

		// From Config
		JSON_Menus_WB.JSON_ChangeName m_pConfig;

		// Children
		Button m_pButton_Confirm;
		tk2dSprite m_pButtonDecal_Confirm;
		Button m_pButton_Back;
		Button m_pButton_Erase;

		tk2dSlicedSprite m_pSprite_TitleBackground;
		tk2dSlicedSprite m_pSprite_TextBox;

		TextInputBox m_pTextInputBox;


		//------------------------------------
		// Methods
		//------------------------------------
		public void Create(bool bMustName)
		{
			// State
			m_bClose = false;

			// Tears down any previous children first, so Create can be called again on the same
			// menu.
			Destroy(); 

			// Paired with the PopRenderLayer at the end of Create; everything built in between is
			// created after layer 9 is pushed.
			MTLTK2D.Get.PushRenderLayer(9);

			// JSON -> configs
			m_pConfig = JSONData.Get.Menus_WB.ChangeName;

			Create("Menu ChangeName",
				   SpriteDepths.Get.Menu_ChangeName_MinDepth,
					SpriteDepths.Get.Menu_ChangeName_TouchInterceptor,
					m_pConfig.MenuConfig);

			SetText("Text_Title",
					m_pConfig.TextConfig_Title,
					m_pConfig.TextKey_Title.LocalizeKey());

			m_pButton_Confirm = CreateButton("Button_Confirm",
										  m_pConfig.ButtonConfig_Confirm,
										  OnClick_Confirm);
			// Kept so RefreshConfirmButtonEnable can swap the decal's material along with the
			// button's.
			m_pButtonDecal_Confirm = GetButtonDecal("Button_Confirm");

			m_pButton_Back = CreateButton("Button_Back",
										  m_pConfig.ButtonConfig_Back,
										  OnClick_Close);

			// Uses the ButtonErase slot (13) instead of the Button mapping used by the other
			// buttons.
			m_pButton_Erase = CreateButton("Button_Erase",
										  m_pConfig.ButtonConfig_Erase,
										  OnClick_Erase,
										  fLocalDepth: (int)LocalSpriteDepth.ButtonErase);

			JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig configSprite = m_pConfig.SpriteConfig_TextBox;
			// The text box backing sits at Rectangle_Back (23) under PositionParent and is
			// destroyed in Destroy, not by the base class.
			m_pSprite_TextBox = TK2DFactory.Get.CreateSlicedSprite(strAtlasName: null,
																   strTextureName: configSprite.Asset,
																   borders: configSprite.Borders,
																   fDepth: (int)LocalSpriteDepth.Rectangle_Back,
																   pParentTransform: PositionParent.transform);
			m_pSprite_TextBox.anchor = configSprite.Anchor;
			m_pSprite_TextBox.SetPositionXY(configSprite.Pos.V2);
			m_pSprite_TextBox.SetDimensions(configSprite.Size.V2);
			m_pSprite_TextBox.SetColor(configSprite.Color.ToColor());

			JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig configTitleSprite = m_pConfig.SpriteConfig_TitleBackground;
			m_pSprite_TitleBackground = TK2DFactory.Get.CreateSlicedSprite(strAtlasName: null,
																		   strTextureName: configTitleSprite.Asset,
																		   borders: configTitleSprite.Borders,
																		   fDepth: (int)LocalSpriteDepth.TitleBackground,
																		   pParentTransform: PositionParent.transform);
			m_pSprite_TitleBackground.anchor = configTitleSprite.Anchor;
			m_pSprite_TitleBackground.SetPositionXY(configTitleSprite.Pos.V2);
			m_pSprite_TitleBackground.SetDimensions(configTitleSprite.Size.V2);

			// Default name choice: the current world name once the user has renamed. Otherwise a
			// social user name such as "Sam" replaces "<NAME>" in the localized social template.
			// With no social name, the plain localized default is used.
			string sDefaultText = null;
			if (IdentityManager.Get.UserHasChangedName)
				sDefaultText = IdentityManager.Get.WorldName;
			else
			{
				string sSocialName = SocialServiceManager.Get.GetUserName();
				if (!string.IsNullOrEmpty(sSocialName))
					sDefaultText = JSONData.Get.Tuning_WB.NameChange.Default_Social.LocalizeKey().Replace("<NAME>", sSocialName);
				else
					sDefaultText = JSONData.Get.Tuning_WB.NameChange.Default.LocalizeKey();
			}

			// The box takes its depths from TextInputBox_Min (14, range up to 16) and calls
			// ConfirmInput when input is confirmed.
			m_pTextInputBox = new TextInputBox(PositionParent,
													 (int)LocalSpriteDepth.TextInputBox_Min,
													 m_pConfig.TextInputBoxConfig,
													 ConfirmInput,
													 bMustName,
													 sDefaultText);
			m_pTextInputBox.UpdateNativeInput = true;

			// A mandatory name blocks touches to views below and hides Back, so the menu cannot be
			// left unnamed.
			if (m_pTextInputBox.MustInput)
				TouchInterceptor.DisallowTouchesToTouchableViewsBelowButton();

			m_pButton_Back.SetShow(!m_pTextInputBox.MustInput);

			// Sets the confirm button state before the first Update runs.
			RefreshConfirmButtonEnable();

			MTLTK2D.Get.PopRenderLayer();
		}
		// OVERRIDE
		public override void Destroy()
		{
			// Stops the tracked coroutines first so none resumes against the input box destroyed
			// below.
			StopAllTrackedCoroutines();

			// Reset so a rebuilt menu accepts input again.
			m_bClosing = false;

			RALREVANEngine.SafeDestroy(ref m_pTextInputBox);

			MTLTK2D.SafeDestroy(ref m_pSprite_TextBox);
			MTLTK2D.SafeDestroy(ref m_pSprite_TitleBackground);

			base.Destroy();
		}

		public override bool ShouldCloseWhenWorldClicked()
		{
			// While showing, a world click closes the menu only if naming is optional.
			if (Showing)
				return !m_pTextInputBox.MustInput;
			else
				return base.ShouldCloseWhenWorldClicked();
		}

		public override void Update(float fDeltaTime)
		{
			base.Update(fDeltaTime);
			if (Showing == false)
				return;

			// While closing, the box is not ticked, so no further input is taken during the server
			// wait.
			if (m_bClosing == false)
				m_pTextInputBox.Update(fDeltaTime);

			RefreshConfirmButtonEnable();

			// Clears the flag before Close so the close request is handled once.
			if (m_bClose)
			{
				m_bClose = false;
				Close();
			}
		}

		// OVERRIDE
		public override void Close()
		{
			StopAllTrackedCoroutines();
			base.Close();
		}

		public override void OnClick_Close(tk2dUIItem pItem)
		{
			if (m_pTextInputBox.MustInput == false)
				Close();
		}
		public void OnClick_Erase(tk2dUIItem pItem)
		{
			if (m_bClosing)
				return;

			m_pTextInputBox.ResetText();
		}

		// INTERFACE - Notifications
		public override void Notify_DeviceOrientationChanged()
		{
			base.Notify_DeviceOrientationChanged();

			// Lets the input box wait out the rotation before it relayouts.
			m_pTextInputBox.BeginRotationDelay();
		}

		protected override void OnClick_TouchInterceptor(tk2dUIItem pItem)
		{
			if (m_pTextInputBox.MustInput == false)
				base.OnClick_TouchInterceptor(pItem);
		}
		void OnClick_Confirm(tk2dUIItem pItem)
		{
			// Marks the input as finished; Create gave the box ConfirmInput as its callback.
			m_pTextInputBox.FinishedInput();
		}

		// Coroutines
		IEnumerator SendWorldNameToServer()
		{
			// Starts optimistic. Empty text or offline mode skip the server and count as success.
			m_bAwaitingServerResponse = true;
			m_bNameSucceeded = true;

			if (string.IsNullOrEmpty(m_pTextInputBox.Text) == false && RALREVAN.DebugOptions.Get.OfflineMode == false)
			{
				RALREVAN.ServerCommunication.GenericResponse setWorldNameResult = new RALREVAN.ServerCommunication.GenericResponse();
				// The current xp, soft and hard currency counts are sent along with the new name.
				long iXp = ResourceManager.Get.GetResourceCount("xp", true);
				long iSoftCurrency = ResourceManager.Get.GetResourceCount("sc", true);
				long iHardCurrency = ResourceManager.Get.GetResourceCount("hc", true);

				DisplayNameValidating();

				// Tracked, so Close and Destroy stop this request with the menu.
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(IdentityManager.Get.UpdateUser(m_pTextInputBox.Text,
																									bUserIsChanging:true,
																									result:setWorldNameResult,
																									iUserXp: iXp,
																									iSoftCurrency: iSoftCurrency,
																									iHardCurrency: iHardCurrency)));

				m_bAwaitingServerResponse = false;

				// Code 0 is success. Code 100 marks the name as rejected. Any other code goes to
				// HandleError while m_bNameSucceeded stays true, so the menu still closes.
				if (setWorldNameResult.responseCode != 0)
				{
					if (setWorldNameResult.responseCode == 100)
					{ 
						m_bNameSucceeded = false;
					}
					else
						GameLogic.Get.HandleError(setWorldNameResult.message);
				}
				else
				{
					GameLogic.Get.CurrentWorldName = m_pTextInputBox.Text;
					// Makes the next Create default to the identity's world name.
					IdentityManager.Get.UserHasChangedName = true;
				}
			}
			else
				m_bAwaitingServerResponse = false;
		}

		IEnumerator DelayThenClose()
		{
			// Set at once so Update stops ticking the box while the server answers.
			m_bClosing = true;

			while (m_bAwaitingServerResponse)
				yield return CoroutineCaches.NextFrame;

			if (m_bNameSucceeded)
			{
				// Clears the "validating" message shown by DisplayNameValidating.
				GetText("NameValidated").SetText(string.Empty);

				// Need to give the headspace spewed forth from all this TEXT INPUT thing and its bajillion (metric) OnClicks
				yield return new WaitForSeconds(0.5f);

				// Update sees this flag on a later frame and calls Close.
				m_bClose = true;
			}
			else
			{
				// Rejected name: input resumes, the failure message shows, and the keyboard
				// reopens for another try.
				m_bClosing = false;
				ResetAndDisplayFailedName();
			}
		}


		void RefreshConfirmButtonEnable()
		{
			MTLTK2D.Get.PushRenderLayer(9);

			// Confirm is disabled while the text is empty or the box shows its unselected text:
			// both sprites switch to the alternate material and the collider is turned off.
			if (m_pTextInputBox.Text == string.Empty || m_pTextInputBox.ShowingUnselectedText)
			{
				m_pButton_Confirm.GetNormalSprite().SwitchToAlternateMaterial();
				m_pButtonDecal_Confirm.SwitchToAlternateMaterial();
				m_pButton_Confirm.DisableCollider();
			}
			else
			{
				m_pButton_Confirm.GetNormalSprite().SwitchToBaseMaterial();
				m_pButtonDecal_Confirm.SwitchToBaseMaterial();
				m_pButton_Confirm.EnableCollider();
			}

			MTLTK2D.Get.PopRenderLayer();
		}

		void DisplayNameValidating()
		{
			MTLTK2D.Get.PushRenderLayer(9);

			SetText("NameValidated",
				m_pConfig.NameValidatingDisplay,
				m_pConfig.TextKey_NameValidating.LocalizeKey());

			MTLTK2D.Get.PopRenderLayer();
		}

		void ResetAndDisplayFailedName()
		{
			MTLTK2D.Get.PushRenderLayer(9);

			SetText("NameValidated",
				m_pConfig.NameFailedDisplay,
				m_pConfig.TextKey_NameFailed.LocalizeKey());

			MTLTK2D.Get.PopRenderLayer();

			m_pTextInputBox.ShowKeyboard();
			m_pTextInputBox.ResetFinishedInput();
		}

		void ConfirmInput()
		{
			// Requests a save of the Misc context before the name is sent.
			GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc);
			// Started before DelayThenClose: Unity runs a coroutine up to its first yield inside
			// StartCoroutine, so the awaiting flag is already true when DelayThenClose first
			// checks it.
			RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SendWorldNameToServer()));
			RALREVANEngine.Get.StartCoroutine(TrackCoroutine(DelayThenClose()));
		}
	}
}
