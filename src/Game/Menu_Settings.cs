/*
 * Extends the base settings menu with a button that connects or disconnects the Facebook social
 * service. Create builds the button, an icon and a label grouped under one root object, then sets
 * the label from the current login state. A click starts a tracked coroutine that disables the
 * button, shows a progress label, waits for the identity manager's login or logout, then restores
 * the label and the button. Destroy stops those coroutines before releasing the icon, so none of
 * them resumes against a torn-down menu.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using RALREVAN;
using RALREVAN.Social;
using RALREVAN.TK2D;
using RALREVAN.WB;
using UnityEngine;
using IdentityManager = RALREVAN.WB.IdentityManager;

namespace Game
{
	public class Menu_Settings : RALREVAN.WB.Menu_Settings
	{
		public static Menu_Settings Get
		{
			get
			{
				return s_instance;
			}
		}

		public Menu_Settings()
		{
			s_instance = this;
		}

		~Menu_Settings()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public override void Create()
		{
			base.Create();
			// All sprites and text made during Create go between this push and the PopRenderLayer
			// at the end, keeping the push and pop balanced.
			MTLTK2D.Get.PushRenderLayer(9);
			m_pConfig = JSONData.Get.Menus_Game.Settings;
			m_pButton_Facebook = base.CreateButton("Button_Facebook", m_pConfig.ButtonConfig_Facebook, new Action<tk2dUIItem>(OnClick_FacebookButton), null, null, null, null, null, null);
			// The "facebook" string is only a first value; RefreshFacebookText later in Create
			// replaces it with the localized connect or disconnect text.
			base.SetText("Text_Facebook", m_pConfig.TextConfig_FacebookButton, "facebook", null);
			// The root sits at the button's configured position under PositionParent, and the icon
			// and label are parented to it, so their own positions are offsets from the button.
			GameObject pFacebookRoot = new GameObject();
			pFacebookRoot.transform.SetParent(PositionParent.transform);
			pFacebookRoot.transform.SetPositionXY(m_pConfig.ButtonConfig_Facebook.Pos.V2);
			pFacebookRoot.transform.SetLocalDepth(23f);
			pFacebookRoot.transform.SetScaleXY(1f, 1f);
			m_pSprite_FacebookIcon = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_FacebookIcon, 0f, pFacebookRoot.transform);
			m_pSprite_FacebookIcon.SetPositionXY(m_pConfig.Pos_FacebookIcon.V2);
			GetText("Text_Facebook").transform.SetParent(pFacebookRoot.transform);
			GetText("Text_Facebook").transform.SetPositionXY(m_pConfig.TextConfig_FacebookButton.Pos.V2);
			GetText("Text_Facebook").transform.SetScaleXY(1f, 1f);
			// The button's "Default" animation is registered on the root, so it acts on the group
			// holding the icon and label together.
			GetButton("Button_Facebook").RegisterAnimation("Default", pFacebookRoot.transform, false, false);
			GameObject pGameCenterRoot = new GameObject();
			pGameCenterRoot.transform.SetParent(PositionParent.transform);
			pGameCenterRoot.transform.SetPositionXY(m_pConfig.ButtonConfig_GameCenter.Pos.V2);
			pGameCenterRoot.transform.SetLocalDepth(23f);
			pGameCenterRoot.transform.SetScaleXY(1f, 1f);
			RefreshFacebookText();
			MTLTK2D.Get.PopRenderLayer();
		}

		public override void Destroy()
		{
			// Tracked coroutines are stopped first so a pending connect or disconnect cannot
			// re-enable the button or set its text after the icon and base menu are gone.
			StopAllTrackedCoroutines();
			MTLTK2D.SafeDestroy(ref m_pSprite_FacebookIcon);
			base.Destroy();
		}

		private void OnClick_FacebookButton(tk2dUIItem pItem)
		{
			// The action is chosen from the login state at click time: logged out starts a
			// connect, logged in starts a disconnect.
			if (!SocialServiceManager.Get.IsServiceLoggedIn(SocialServiceType.Facebook))
			{
				// Wrapping in TrackCoroutine is what lets StopAllTrackedCoroutines in Destroy
				// cancel the flow.
				RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(this.Handle_Click_Settings_FacebookConnect(), string.Empty));
			}
			else
			{
				RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(this.Handle_Click_Settings_FacebookDisconnect(), string.Empty));
			}
		}

		/// <summary>
		/// The label is read from the live login state, so calling it after a login or logout shows
		/// the outcome rather than the intended action.
		/// </summary>
		private void RefreshFacebookText()
		{
			MTLTK2D.Get.PushRenderLayer(9);
			if (!SocialServiceManager.Get.IsServiceLoggedIn(SocialServiceType.Facebook))
			{
				base.SetText("Text_Facebook", m_pConfig.TextConfig_FacebookButton, m_pConfig.TextKey_FacebookButton_Connect.LocalizeKey(), null);
			}
			else
			{
				base.SetText("Text_Facebook", m_pConfig.TextConfig_FacebookButton, m_pConfig.TextKey_FacebookButton_Disconnect.LocalizeKey(), null);
			}
			MTLTK2D.Get.PopRenderLayer();
		}

		private IEnumerator Handle_Click_Settings_FacebookConnect()
		{
			// The collider stays disabled until the login finishes, so repeated taps cannot start
			// a second login while one is pending.
			m_pButton_Facebook.DisableCollider();
			MTLTK2D.Get.PushRenderLayer(9);
			base.SetText("Text_Facebook", m_pConfig.TextConfig_FacebookButton, m_pConfig.TextKey_FacebookButton_Connecting.LocalizeKey(), null);
			MTLTK2D.Get.PopRenderLayer();
			SocialResult pResult = new SocialResult();
			// The login coroutine fills pResult, which is read only after the yield returns.
			yield return RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(IdentityManager.Get.LoginToAuthenticator(SocialServiceType.Facebook, pResult), string.Empty));
			this.RefreshFacebookText();
			this.m_pButton_Facebook.EnableCollider();
			if (!pResult.Succeeded)
			{
				// A failed login shows the sign-in-cancelled menu after the label and button are
				// already restored.
				RALREVAN.WB.Menu_FacebookSignInCancelled.Get.Create();
			}
			yield break;
		}

		private IEnumerator Handle_Click_Settings_FacebookDisconnect()
		{
			// The disconnect flow follows the connect flow but has no result check, so no error
			// menu is shown.
			m_pButton_Facebook.DisableCollider();
			MTLTK2D.Get.PushRenderLayer(9);
			base.SetText("Text_Facebook", m_pConfig.TextConfig_FacebookButton, m_pConfig.TextKey_FacebookButton_Disconnecting.LocalizeKey(), null);
			MTLTK2D.Get.PopRenderLayer();
			yield return RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(IdentityManager.Get.LogoutOfAuthenticator(SocialServiceType.Facebook), string.Empty));
			this.RefreshFacebookText();
			this.m_pButton_Facebook.EnableCollider();
			yield break;
		}

		private static Menu_Settings s_instance;

		private JSON_Menus_Game.JSON_Settings m_pConfig;

		private RALREVAN.TK2D.Button m_pButton_Facebook;

		private tk2dSprite m_pSprite_FacebookIcon;
	}
}
