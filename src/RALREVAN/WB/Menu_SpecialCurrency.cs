/*
 * A menu that lists special resources and lets the player buy one unit of each with a given cost.
 * Create lays out one display per resource code, each holding an icon, a count text, a plus button
 * and a cost list. The plus button either pays the cost and grants one unit, opens the resource
 * store, or shows floating text. Destroy removes these objects and the menu's floating texts. The
 * constructor records the newest instance as the static singleton.
 */
using UnityEngine;
using System.Collections.Generic;
using RALREVAN.TK2D;

namespace RALREVAN.WB
{
	public class Menu_SpecialCurrency : TK2D.Menu_Base
	{
		public Menu_SpecialCurrency()
		{
			s_instance = this;
		}
		~Menu_SpecialCurrency()
		{
			// Clears the singleton only while it still points at this object, so collecting an
			// older menu does not wipe a newer one.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		static Menu_SpecialCurrency()
		{

		}

		private static Menu_SpecialCurrency	s_instance;
		public static Menu_SpecialCurrency Get
		{
			get
			{
				return s_instance;
			}
		}

		/// <summary>
		/// Maps each resource code to the cost charged for one unit; OnClick_AddResource looks the
		/// cost up by the code stored on the pressed button.
		/// </summary>
		private Dictionary<string, ResourceCollection> m_dct_strResourceCode_to_pCost;
		private Dictionary<string, GameObject>	m_dct_strResource_to_pDisplayObject;
		private List<tk2dSprite>	m_lst_pSprites_SpecialResources = new List<tk2dSprite>();
		private List<TK2D.Button>	m_lst_pButtons_AddResource = new List<TK2D.Button>();
		private List<TK2D.UIResourceCostList> m_lst_pResourceCostDisplays = new List<TK2D.UIResourceCostList>();

		public void Create(Dictionary<string, ResourceCollection> dct_strResourceCode_to_pCost)
		{
			// Tears down any previous displays first, so calling Create again does not stack a
			// second set.
			Destroy();

			m_dct_strResourceCode_to_pCost = dct_strResourceCode_to_pCost;

			// Objects created from here until the PopRenderLayer call at the end go on the FarUI
			// layer; the push and pop must stay paired.
			TK2D.MTLTK2D.Get.PushRenderLayer((int)WorldRenderLayerIndex.FarUI);
			Create("Menu Special Currency", SpriteDepths.Get.Menu_SpecialCurrency_MinDepth, SpriteDepths.Get.Menu_SpecialCurrency_TouchInterceptor, JSONData.Get.Menus_WB.SpecialCurrency.MenuConfig);
			CreateCloseButton();

			SetText("Title", JSONData.Get.Menus_WB.SpecialCurrency.TextConfig_Title);
			SetText("Text_Description", JSONData.Get.Menus_WB.SpecialCurrency.TextConfig_Description);

			m_dct_strResource_to_pDisplayObject = new Dictionary<string, GameObject>();

			Vector2 v2DisplaySpacing = JSONData.Get.Menus_WB.SpecialCurrency.Spacing_SpecialResourceDisplay.V2;
			// Centres the row on the configured position. With 3 entries, spacing (100,0) and
			// centre (0,0), the start is (-100,0), so the displays sit at -100, 0 and 100.
			Vector2 v2StartPos = JSONData.Get.Menus_WB.SpecialCurrency.Pos_Center_SpecialResourceDisplay.V2 - (v2DisplaySpacing * (m_dct_strResourceCode_to_pCost.Count-1) / 2f);
			foreach (KeyValuePair<string, ResourceCollection> kvp in m_dct_strResourceCode_to_pCost)
			{
				GameObject pDisplayObject = TK2D.MTLTK2D.Get.CreateEmptyGameObject(kvp.Key, PositionParent);
				pDisplayObject.transform.SetPositionXY(v2StartPos);
				m_dct_strResource_to_pDisplayObject.Add(kvp.Key, pDisplayObject);

				tk2dSprite resourceIcon = TK2D.TK2DFactory.Get.CreateSprite(null, ResourceSpecManager.Get.GetAsset(kvp.Key, "Special Currency Menu Icon"), ResolveLocalSpriteDepth(LocalSpriteDepth.Rectangle_Back), pDisplayObject.transform);
				resourceIcon.SetPositionXY(Vector2.zero);
				m_lst_pSprites_SpecialResources.Add(resourceIcon);
				
				// Sets the count text, which is keyed "Text_Count_" plus the code, then shifts it
				// by the display's local position so it lines up with its display.
				UpdateResourceCount(kvp.Key);
				GetText("Text_Count_" + kvp.Key).TranslateXY(pDisplayObject.transform.GetLocalPositionXY());
				TK2D.Button pPlusButton = TK2D.TK2DFactory.Get.CreateButton(null, JSONData.Get.Menus_WB.SpecialCurrency.Asset_Button_AddResource_Normal, JSONData.Get.Menus_WB.SpecialCurrency.Asset_Button_AddResource_Pressed, null, null, ResolveLocalSpriteDepth(LocalSpriteDepth.Button), null, null, null, null, OnClick_AddResource, pDisplayObject.transform);
				pPlusButton.SetPositionXY(JSONData.Get.Menus_WB.SpecialCurrency.Pos_Button_AddResource.V2);
				// The button info carries the resource code, which is read back when the button is
				// clicked.
				pPlusButton.ButtonInfo = new Menu_Base.ButtonInfo(kvp.Key);
				m_lst_pButtons_AddResource.Add(pPlusButton);

				TK2D.UIResourceCostList pUIResourceCostList = new TK2D.UIResourceCostList(kvp.Value, JSONData.Get.Menus_WB.SpecialCurrency.ResourceGrid_Cost, 0, "Special Currency Resource Cost Icon", pDisplayObject.transform);
				m_lst_pResourceCostDisplays.Add(pUIResourceCostList);

				v2StartPos += v2DisplaySpacing;
			}

			TK2D.MTLTK2D.Get.PopRenderLayer();
		}
		override public void Destroy()
		{
			// Removes, by key, the floating texts that OnClick_AddResource may have shown, so they
			// do not outlive the menu.
			TK2D.FloatingTextPresentationManager.Get.DestroyText(RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey);
			TK2D.FloatingTextPresentationManager.Get.DestroyText(RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey);
			TK2D.FloatingTextPresentationManager.Get.DestroyText(JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext);

			TK2D.MTLTK2D.SafeDestroyAndClear(m_lst_pSprites_SpecialResources);
			TK2D.MTLTK2D.SafeDestroyAndClear(m_lst_pButtons_AddResource);
			RALREVANEngine.SafeDestroyAndClear(m_lst_pResourceCostDisplays);
			TK2D.FloatingTextManager.Get.DestroyText(RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey);

			base.Destroy();
		}
		override public bool ShouldCloseWhenWorldClicked()
		{
			return true;
		}

		override public void Update(float fDeltaTime)
		{
			base.Update(fDeltaTime);
		}
		override public void OnClick_Close(tk2dUIItem pItem)
		{
			Close();
		}
		private void OnClick_AddResource(tk2dUIItem pItem)
		{
			TK2D.Button pButton = pItem.GetComponent<TK2D.Button>();

			string strResource = (pButton.ButtonInfo as ButtonInfo).ButtonName;
			// With confirmation turned on, the first click only shows a "tap again" prompt and
			// returns; the next click goes on to the purchase.
			if (SettingsManager.Get.HardCurrencyConfirmation && pButton.IsFirstClick())
			{
				TK2D.FloatingTextPresentationManager.Get.PresentText(JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext, JSONData.Get.Tuning_WB.TapAgainToConfirm.TextKey.LocalizeKey(), JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext, pButton.transform.gameObject);
				return;
			}

			ResourceCollection pCost = m_dct_strResourceCode_to_pCost[strResource];
			// If the cost is affordable, it is applied and control falls through to grant one unit
			// below. Both other branches return, so nothing is granted in those cases.
			if (ResourceManager.Get.CanAffordTransaction(pCost, true))
			{
				ResourceManager.Get.ApplyTransaction(pCost, true);
			}
			else if (FeaturesManager.Get.IsFeatureEnabled("IAP"))
			{
				Close();
				// Opens the store on the first resource code in the cost.
				Menu_ResourceStore.Get.Create(new List<string>(pCost.GetResourceCodes())[0], "MissingResources", "SpecialCurrency");
				return;
			}
			else
			{
				var pIAP = RALREVAN.JSONData.Get.IAP_Base;
				TK2D.FloatingTextPresentationManager.Get.PresentText(pIAP.IAPDisabled_FloatTextKey, pIAP.IAPDisabled_NoResourceMessage.LocalizeKey(), pIAP.IAPDisabled_FloatTextKey, pButton.transform.gameObject, 10);
				TK2D.FloatingTextPresentationManager.Get.PresentText(pIAP.IAPDisabled_ResourceDetail_FloatTextKey, pIAP.IAPDisabled_ResourceDetailMessage.LocalizeKey(), pIAP.IAPDisabled_ResourceDetail_FloatTextKey, pButton.transform.gameObject, 0, "hc");
				return;
			}
		
			// Adds exactly one unit of the chosen resource, then refreshes its count text.
			ResourceManager.Get.AddResourceCount(strResource, 1, true);
			UpdateResourceCount(strResource);
		}

		private void UpdateResourceCount(string strResource)
		{
			// Uses the same FarUI layer as Create, so a refreshed count text stays on the menu's
			// layer.
			TK2D.MTLTK2D.Get.PushRenderLayer((int)WorldRenderLayerIndex.FarUI);
			SetText("Text_Count_" + strResource, JSONData.Get.Menus_WB.SpecialCurrency.TextConfig_ResourceCount, ResourceManager.Get.GetResourceCount(strResource, true).ToString());
			TK2D.MTLTK2D.Get.PopRenderLayer();
		}
	}
}
