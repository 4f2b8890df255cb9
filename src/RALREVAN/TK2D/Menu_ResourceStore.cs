using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using RALREVAN;
using RALREVAN.MTX;
using RALREVAN.TK2D;
using RALREVAN.Util;

namespace RALREVAN.TK2D
{
	/// <summary>
	/// Menu class that represents our Store.
	/// </summary>
	public class Menu_ResourceStore : Menu_Base 
	{
		#region LocalSpriteDepth

		/// <summary>
		/// Local Sprite Depth of elements in the Menu_ResourceStore, listed by their frontmost pixel in isometric order.
		/// </summary>
		public enum LocalSpriteDepth
		{
			Scroller_Min = 0,											//!< Any scroller, going backward to Scroller_Max.
			Scroller_Max = 12,											//!< Any scroller, going backward from Scroller_Min.

			Text = 13,													//!< Text, including Text inside Buttons.
			Text_Outline = 14,											//!< Image Outline, not including any images already rendered in Text.
			ButtonDecal = 15,											//!< By being ahead of its Button (and of other Buttons), Button decals are capable of being animated independent of the Button itself.
			Button = 16,												//!< By being ahead of its other widgets (and of other Buttons), Buttons are capable of being sorted to not be occluded by certain elements.

			Rectangle_Front = 17,										//!< Rectangle background, closest frontward.

			Rectangle_Mid = 18,											//!< Rectangle background, variable distance from front, configurable in JSON.
			Rectangle_Back = 19,										//!< Rectangle background, furthest backward.

			View_ResourceAmount_Min = 20,								//!< Members of the View_ResourceAmount instances created by this Menu each create similar specialized widgets, and levels Min and Max to Menu_Base for this 7-widget block (will require updates in the future if this block of Sprites changes).
			View_ResourceAmount_Max = 26,								//!< ^^^ [View_ResourceAmount_Min, View_ResourceAmount_Max].

			TitleBackground = 27,										//!< Rendered in front of the main background but behind Title text and etcetera.
			Background = 28,											//!< Main background of the menu.

			COUNT,
			LAST = Background
		}

		/// <summary>
		/// Implements the methods within IPresentationScreenScripted which bind LocalSpriteDepths to
		/// proper Sprite positional depths.
		/// </summary>
		public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
		{
			switch (eLocalSpriteDepth)
			{
				case Menu_Base.LocalSpriteDepth.Scroller_Min:			return 0;

				case Menu_Base.LocalSpriteDepth.Scroller_Max:			return (int) LocalSpriteDepth.Scroller_Max;

				case Menu_Base.LocalSpriteDepth.ButtonDecal:			return (int) LocalSpriteDepth.ButtonDecal;
				case Menu_Base.LocalSpriteDepth.Button:					return (int) LocalSpriteDepth.Button;
				case Menu_Base.LocalSpriteDepth.Text:					return (int) LocalSpriteDepth.Text;
				case Menu_Base.LocalSpriteDepth.Text_Outline:			return (int) LocalSpriteDepth.Text_Outline;
				case Menu_Base.LocalSpriteDepth.Rectangle_Front:		return (int) LocalSpriteDepth.Rectangle_Front;
				case Menu_Base.LocalSpriteDepth.Rectangle_Mid:			return (int) LocalSpriteDepth.Rectangle_Mid;
				case Menu_Base.LocalSpriteDepth.Rectangle_Back:			return (int) LocalSpriteDepth.Rectangle_Back;
				case Menu_Base.LocalSpriteDepth.Background:				return (int) LocalSpriteDepth.Background;
			}

			return 0;
		}

		#endregion

		#region Members

		/// <summary>
		/// Only the most recently constructed store is reachable through Get.
		/// </summary>
		private static Menu_ResourceStore								s_instance;

		private string													m_strResourceCode;
		private bool													m_bAlwaysOnTop;
		/// <summary>
		/// Set on an entry click and cleared only when PurchaseItem finishes, so purchases never
		/// overlap.
		/// </summary>
		private bool													m_bHandlingTransaction;

		// Strings passed along for analytics purposes.
		private string													m_strPrimaryContext;
		private string													m_strSecondaryContext;

		// "Close" button and textures.
		private Button													m_pButton_Close;
		private tk2dSprite												m_pDecal_Close;
		private tk2dSlicedSprite										m_pBackground_Title;

		private List<View_ResourceStoreEntry>							m_lst_pResourceChoices;

		private JSON_Config												m_jConfig;

		#region JSON_Config

		public class JSON_Config : JSON_BaseSimple
		{
			// Complex struct that handles the localization keys for the Resource Store.
			public class JSON_TextKeys : JSON_BaseSimple
			{
				public string											Title;												//!< The title of the store. Example: "Franchise Coins for Sale!"
				public string[]											Choice_Titles;										//!< The one-sentence descriptions of each of the three resource packs. Example: ["Extra Shilling for Games", "Good Deal for Games", "Great Deal for Games!"];

				public JSON_TextKeys()
				{ }

				public override void Deserialize(SimpleJSON.JSONNode pNode)
				{ 
					Title =													pNode.GetString("Title");
					Choice_Titles =											pNode.GetStringArray("Choice_Titles");
				}
			}

			public JSON_AssetMap_TK2D.JSON_MenuConfig						MenuConfig;

			public RALREVANText.JSON_TextConfig									Title;
			public JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig				SpriteConfig_TitleBackground;						//!< The graphic which goes behind the Title text.
			public JSON_AssetMap_TK2D.JSON_ButtonConfig						ButtonConfig_Close;									//!< Close button configuration.

			public RALREVANText.JSON_TextConfig									TextConfig_PurchasesUnavailableDescription;			//!< Text config which displays when the user has no access to the store.
			public JSON_AssetMap_TK2D.JSON_ButtonConfig						ButtonConfig_PurchasesUnavailable_Settings;			//!< Button config for the button which brings you to Settings to change your account information.
			public RALREVANText.JSON_TextConfig									TextConfig_Button_PurchasesUnavailable_Settings;	//!< Text on that "Settings" button above.

			public View_ResourceStoreEntry.JSON_Config						EntryConfig;

			public Dictionary<string, JSON_TextKeys>						TextKeys;

			public JSON_Config()
			{ }

			public override void Deserialize(SimpleJSON.JSONNode pNode)
			{ 
				MenuConfig =											new JSON_AssetMap_TK2D.JSON_MenuConfig(false);
				MenuConfig.Deserialize(pNode["MenuConfig"]);

				ButtonConfig_Close =									pNode.GetObject<JSON_AssetMap_TK2D.JSON_ButtonConfig>("ButtonConfig_Close");

				TextConfig_PurchasesUnavailableDescription =			pNode.GetObject<RALREVANText.JSON_TextConfig>("TextConfig_PurchasesUnavailableDescription");
				ButtonConfig_PurchasesUnavailable_Settings =			pNode.GetObject<JSON_AssetMap_TK2D.JSON_ButtonConfig>("ButtonConfig_PurchasesUnavailable_Settings");
				TextConfig_Button_PurchasesUnavailable_Settings =		pNode.GetObject<RALREVANText.JSON_TextConfig>("TextConfig_Button_PurchasesUnavailable_Settings");

				SpriteConfig_TitleBackground =							pNode.GetObject_Optional<JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig>("SpriteConfig_TitleBackground", null);

				Title =													new RALREVANText.JSON_TextConfig(false);
				Title.Deserialize(pNode["Title"]);

				// EntryConfig stays null when the key is absent or literally "null". The purchase
				// entries need it, so a config without it only works on the unavailable path.
				if((pNode["EntryConfig"] != null) && (pNode["EntryConfig"].Value != "null"))
				{
					EntryConfig =										new View_ResourceStoreEntry.JSON_Config();
					EntryConfig.Deserialize(pNode["EntryConfig"]);
				}

				TextKeys =												new Dictionary<string, JSON_TextKeys>();
				// Every key under TextKeys must be unique; Dictionary.Add throws on a duplicate.
				foreach(KeyValuePair<string, SimpleJSON.JSONNode> pKey in pNode["TextKeys"].AsObject)
				{
					JSON_TextKeys pConfig_TextKeys =					new JSON_TextKeys();
					pConfig_TextKeys.Deserialize(pKey.Value);
					TextKeys.Add(pKey.Key, pConfig_TextKeys);
				}
			}
		}

		#endregion

		#endregion

		#region Constructor, De-constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public Menu_ResourceStore()																																									{ s_instance = this; }

		/// <summary>
		/// Default de-constructor.
		/// </summary>
		~Menu_ResourceStore()																																										{ if (ReferenceEquals(s_instance, this)) s_instance = null; }

		#endregion

		#region Accessors

		/// <summary>
		/// Accessor for Resource Store menu as a Singleton.
		/// </summary>
		public static Menu_ResourceStore Get																																						{ get { return s_instance; } }

		#endregion

		#region Creation

		/// <summary>
		/// Builds a "Buy More X" menu where X is any of the Economy resource strings.
		/// </summary>
		public virtual void Create(string strResourceCode, string strPrimaryContext, string strSecondaryContext = null, bool bAlwaysOnTop = false)
		{
			// Destroy any pre-existing menu.
			Destroy();

			// Set as on-top.
			m_bAlwaysOnTop =																						bAlwaysOnTop;

			// Store the resource code.
			m_strResourceCode =																						strResourceCode;
			m_strPrimaryContext =																					strPrimaryContext;
			// Empty or null secondary context falls back to the primary one, so analytics always
			// receive two values.
			m_strSecondaryContext =																					(string.IsNullOrEmpty(strSecondaryContext) == true) ? m_strPrimaryContext : strSecondaryContext;

			// Push the correct render layer.
			MTLTK2D.Get.PushRenderLayer((m_bAlwaysOnTop == false) ? (int) MTLTK2D.RenderLayer.InAppPurchaseButtons : (int) MTLTK2D.RenderLayer.PopUpMenu);

			// Load our JSON config and the text keys for this resource.
			m_jConfig =																								JSONData.Get.Menus_TK2D.ResourceStore;
			// strResourceCode must be a key under TextKeys, or the dictionary indexer throws
			// before any widget exists.
			JSON_Config.JSON_TextKeys pTextKeys =																										m_jConfig.TextKeys[strResourceCode];

			// Build the menu as per the JSON data.
			Create																										("Menu Resource Store",
																														SpriteDepths.Get.Menu_ResourceStore_MinDepth,
																														SpriteDepths.Get.Menu_ResourceStore_TouchInterceptor,
																														m_jConfig.MenuConfig);
			// Setup text from our JSON config.
			SetText(																																	"Title",
																														m_jConfig.Title,
																														pTextKeys.Title
																														.LocalizeKey());

			// Create the background image for the title if there should be one.
			if(m_jConfig.SpriteConfig_TitleBackground != null)
			{
				// TitleBackground (27) sits in front of Background (28) but behind the text and
				// buttons.
				m_pBackground_Title =																													TK2DFactory.Get.CreateSlicedSprite(null,
																														m_jConfig.SpriteConfig_TitleBackground.Asset,
																														m_jConfig.SpriteConfig_TitleBackground.Borders,
																														(int) LocalSpriteDepth.TitleBackground,
																														PositionParent.transform);
				m_pBackground_Title.SetPositionXY(m_jConfig.SpriteConfig_TitleBackground.Pos.V2);
				m_pBackground_Title.SetDimensions(m_jConfig.SpriteConfig_TitleBackground.Size.V2);
			}

			// Create the Close button.
			m_pButton_Close =																														TK2DFactory.Get.CreateButton(null,
																														m_jConfig.ButtonConfig_Close.Asset_Normal,
																														m_jConfig.ButtonConfig_Close.Asset_Pressed,
																														null,
																														null,
																														(int) LocalSpriteDepth.Button,
																														null,
																														null,
																														null,
																														null,
																														OnClick_Close,
																														PositionParent.transform,
																														false);

			// Set Button size and position.
			if(m_jConfig.ButtonConfig_Close.Size != null)
			{
				m_pButton_Close.SetScaleForSize(m_jConfig.ButtonConfig_Close.Size.V2);
			}
			m_pButton_Close.SetPositionXY(m_jConfig.ButtonConfig_Close.Pos.V2);

			// Attach decal to the Button.
			m_pDecal_Close =																														TK2DFactory.Get.CreateSprite(null,
																														m_jConfig.ButtonConfig_Close.Asset_Decal,
																														(int) LocalSpriteDepth.ButtonDecal,
																														PositionParent.transform);
			// The decal uses Offset_Decal as its own position under PositionParent, not an offset
			// applied to the button.
			m_pDecal_Close.SetPositionXY(m_jConfig.ButtonConfig_Close.Offset_Decal.V2);
			if(m_jConfig.ButtonConfig_Close.Size_Decal != null)
			{
				m_pDecal_Close.SetScaleForSize(m_jConfig.ButtonConfig_Close.Size_Decal.V2);
			}
			else
			{
				// The decal is sized by Size_Decal when given, otherwise by a plain scale.
				m_pDecal_Close.SetScaleXY(m_jConfig.ButtonConfig_Close.Asset_Decal_Scale);
			}

			// Registering the decal makes it animate together with the close button when pressed.
			m_pButton_Close.RegisterAnimation("Default", m_pDecal_Close.transform, false);

			// If purchasing is disabled, display info for the user about that situation and display the settings button.
			// Otherwise, load our shop buttons.
			bool bPurchaseUnavailable =																												DebugOptions.Get.NoResourceStoreProducts;
			// The store shows the unavailable view if the debug flag is set or if the last request
			// ended with billing unavailable.
			bPurchaseUnavailable |=																													(MTXManager.Get.RequestResult == MTXManager.MTXRequestResult.Fail_BillingUnavailable);

			if(bPurchaseUnavailable == true)
			{
				Button pButton_Settings =																											CreateButton(
																														"Button_Settings",
																														m_jConfig.ButtonConfig_PurchasesUnavailable_Settings,
																														OnClick_Settings,
																														null,
																														null,
																														null,
																														null,
																														null,
																														null);

				RALREVANText pText_ButtonSettings =																										SetText(
																														"Text_Settings",
																														m_jConfig.TextConfig_Button_PurchasesUnavailable_Settings);
				// The text joins the settings button's animation so it moves with the press.
				pButton_Settings.RegisterAnimation("Default", pText_ButtonSettings.transform, false);

				SetText(																															"Text_PurchaseUnavailableDescription",
																														m_jConfig.TextConfig_PurchasesUnavailableDescription);
			}
			else
			{
				CreatePurchaseEntriesDisplay();
			}

			// Change the render layer back.
			MTLTK2D.Get.PopRenderLayer();
		}

		/// <summary>
		/// Destroys this Menu.
		/// </summary>
		public override void Destroy()
		{
			// Stop all tracked Coroutine& instances.
			StopAllTrackedCoroutines();

			// Clear the Resource Store entry choices.
			RALREVANEngine.SafeDestroyAndClear(m_lst_pResourceChoices);

			// Destroy the close button and texture.
			MTLTK2D.SafeDestroy(ref m_pButton_Close);
			MTLTK2D.SafeDestroy(ref m_pDecal_Close);
			MTLTK2D.SafeDestroy(ref m_pBackground_Title);

			// Call the base destruction method.
			base.Destroy();
		}

		/// <summary>
		/// The "Pop-Up" menus close when the world is pressed.
		/// </summary>
		public override bool ShouldCloseWhenWorldClicked()
		{
			return true;
		}
		
		/// <summary>
		/// Handles the "Close" button click.
		/// </summary>
		public override void OnClick_Close(tk2dUIItem pItem)
		{
			// Close runs without checking whether a purchase is in progress.
			Close();
		}

		#endregion

		#region Purchase Flow

		public void CreatePurchaseEntriesDisplay()
		{
			// Destroy the Settings button and its text.
			DestroyButton("Button_Settings");
			// Clearing the unavailable widgets first lets this method also replace that view with
			// the product entries after billing becomes available.
			ClearText("Text_Settings");
			ClearText("Text_PurchaseUnavailableDescription");
			
			// Push the correct render layer.
			MTLTK2D.Get.PushRenderLayer((m_bAlwaysOnTop == false) ? (int) MTLTK2D.RenderLayer.InAppPurchaseButtons : (int) MTLTK2D.RenderLayer.PopUpMenu);

			// Create the entries based upon this Resource Store's resource string.
			m_lst_pResourceChoices =																												new List<View_ResourceStoreEntry>(
																														m_jConfig.EntryConfig.NumberOfColumns * m_jConfig.EntryConfig.NumberOfRows);

			// There is one slot per grid cell. Cell i reads product i of this resource, so the
			// resource list needs at least columns × rows products.
			for(int iIndex = 0; iIndex < m_jConfig.EntryConfig.NumberOfColumns * m_jConfig.EntryConfig.NumberOfRows; iIndex++)
			{
				// Get the Economy Context Product from the string.
				JSON_IAP_Base.JSON_Product pJSON_Product =																							RALREVAN.JSONData.Get.IAP_Base.IAP_Resources[m_strResourceCode][iIndex];
				// The quantity is a long but is cast to int for the entry view.
				long lQuantity =																													MTXManager.Get.GetQuantityFromEconomyContext(pJSON_Product.EconomyContext_Product);

				// Get the MTXProduct from the Economy Context Product.
				MTXProduct pProduct;
				// Products the manager can't resolve are skipped, so the list may hold fewer
				// entries than grid cells.
				if(MTXManager.Get.GetProduct(pJSON_Product.ProductIds[Device.BundleId], out pProduct) == MTXManager.MTXRequestResult.Success)
				{
					m_lst_pResourceChoices.Add(																										new View_ResourceStoreEntry(
																														m_jConfig.EntryConfig,
																														m_strResourceCode,
																														iIndex,
																														pProduct,
																														(int) lQuantity,
																														PositionParent.transform, (int) LocalSpriteDepth.View_ResourceAmount_Min,
																														OnClick_Entry));
				}
			}

			MTLTK2D.Get.PopRenderLayer();
		}

		/// <summary>
		/// Gets the price (in USCents) for a MTXProduct. NOTE: ASSUMES GOOGLE PLAY.
		/// </summary>
		protected long GetProductPriceInUSCents_PostCut(MTXProduct pProduct)
		{
			// Get the product data from the Resource Store product in the JSON Config.
			ResourceCollection pResources;
			MTXProduct pProduct_Resource;
			JSON_IAP_Base.JSON_Product pProduct_Resource_JSON;
			MTXManager.Get.ResolveProductIDToProductData(pProduct.ProductId, out pResources, out pProduct_Resource, out pProduct_Resource_JSON);

			// Resolve how much said resource costs, in USCents (after-cut)
			ResourceCollection pResources_USCents_PostCut =															EconomyManager.Get.GetResourceCollection(
																														pProduct_Resource_JSON.EconomyContext_Cost_PostCut_Android,
																														null);
			// The count is read under "cents" from the Android post-cut cost context.
			return pResources_USCents_PostCut.GetResourceCount("cents");
		}

		/// <summary>
		/// Coroutine which kicks off a purchase request from MTX systems and handles it from ground-to-finish.
		/// </summary>
		protected virtual IEnumerator PurchaseItem(MTXProduct pProduct, int iResourceQuantity)
		{
			MTXManager.VerifyResult pVerifyResult = null;
			Coroutine cor_VerifyPurchase = null;

			// Store a reference to the MTXManager.
			MTXManager pMTXManager =																			MTXManager.Get;

			// Wait for the process to run to completion.
			yield return RALREVANEngine.Get.StartCoroutine(pMTXManager.TrackCoroutine(pMTXManager.BeginPurchase(pProduct), string.Empty));

			// Check to see if the request was successful. If it was, send the verification request.
			// Otherwise, throw an error message indicating that we failed.
			if(pMTXManager.RequestResult == MTXManager.MTXRequestResult.Success)
			{
				ResourceCollection pResources =															new ResourceCollection(m_strResourceCode, iResourceQuantity);
				pVerifyResult =																			new MTXManager.VerifyResult();
				// Verification runs as its own coroutine on the engine, so it keeps going after
				// this menu is destroyed.
				cor_VerifyPurchase =																	RALREVANEngine.Get.StartCoroutine(MTXManager.Get.TrackCoroutine(pMTXManager.VerifyPurchase(pProduct, pResources, pVerifyResult), string.Empty));
			}
			else
			{
				// On a failed purchase, no verify result is created, so neither analytics event
				// fires below.
				Debug.LogErrorFormat("Purchase request failed with result {0}", pMTXManager.RequestResult);
			}

			// Destroy this menu no matter what.
			Destroy();
			
			// Fire off either an IAP success or an IAP cheat.
			if(pVerifyResult != null)
			{
				// Wait for our verification request to go through before continuing.
				if(cor_VerifyPurchase != null)
				{
					// Verification is started before Destroy and waited on afterwards, so the menu
					// closes without waiting for the server.
					yield return cor_VerifyPurchase;
				}

				// Log if we had success.
				if(pVerifyResult.result == MTXManager.VerifyResult.Result.VerificationSucceeded)
				{
					// Fields read here survive Destroy, since Destroy does not reset them.
					LogEvent_IAPSuccess(pProduct, m_strResourceCode, iResourceQuantity, m_strPrimaryContext, m_strSecondaryContext);
				}
				else if(pVerifyResult.result == MTXManager.VerifyResult.Result.VerificationFailed)
				{
					// Results other than succeeded or failed log no event.
					LogEvent_IAPCheat(pProduct, m_strResourceCode, iResourceQuantity, m_strPrimaryContext, m_strSecondaryContext);
				}
			}

			// Free the transaction boolean now that we've fired off the IAP success or IAP cheat event.
			m_bHandlingTransaction =														false;
		}

		#region Analytics

		protected virtual string GetAnalyticsProductType()
		{
			// Codes other than these three return null.
			if(m_strResourceCode == "sc")		return "SoftCurrency";
			if(m_strResourceCode == "hc")		return "HardCurrency";
			if(m_strResourceCode == "mc")		return "MediumCurrency";

			return null;
		}

		protected virtual void LogEvent_IAPSuccess(MTXProduct pProduct, string strResourceType, int iResourceQuantity, string strPrimaryContext, string strSecondaryContext)
		{
			// Nothing by default. Should be overridden by derived classes.
		}

		protected virtual void LogEvent_IAPCheat(MTXProduct pProduct, string strResourceType, int iResourceQuantity, string strPrimaryContext, string strSecondaryContext)
		{
			// Nothing by default. Should be overridden by derived classes.
		}

		#endregion

		#endregion

		#region Events

		private void OnClick_Entry(int iIndex)
		{
			// Lock in so as to avoid double-click issues.
			if(m_bHandlingTransaction == false)
			{
				// Flip bool to lock in another purchase attempt.
				m_bHandlingTransaction =																										true;

				// Get the Entry and raw resource information.
				View_ResourceStoreEntry pEntry =																								m_lst_pResourceChoices[iIndex];
				// The quantity comes from the JSON list at this index again, not from the entry.
				long lQuantity =																												MTXManager.Get.GetQuantityFromEconomyContext(RALREVAN.JSONData.Get.IAP_Base.IAP_Resources[m_strResourceCode][iIndex].EconomyContext_Product);

				// Start a purchase if this store is functional.
				RALREVANEngine.Get.StartCoroutine(MTXManager.Get.TrackCoroutine(PurchaseItem(pEntry.Product, (int) lQuantity), string.Empty));
			}
		}

		private void OnClick_Settings(tk2dUIItem pItem)
		{
			// Send the player to the device's add-account menu.
			Device.StartAddAccountMenu();
		}

		#endregion
	}
}
