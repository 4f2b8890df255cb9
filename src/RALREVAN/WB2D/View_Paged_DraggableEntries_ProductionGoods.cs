/*
 * Paged draggable menu for a production structure, with two modes. In collection mode every button
 * is enabled and draggable and shows the structure's collection tool asset, with no good, text,
 * decal or spine. Otherwise each button maps through the current page to one of the spec's
 * non-disabled goods. A button is enabled when its good is unlocked and draggable when its
 * ingredient transaction is affordable. When the spec shows ingredients, the text, decal and
 * dragging spine come from the good's first ingredient. IsDraggableEntryInBackground tests a
 * dragged button against the background in screen space, placed at the building's grid location.
 */
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.TK2D;
using RALREVAN.WB;

namespace RALREVAN.WB2D
{
	public class View_Paged_DraggableEntries_ProductionGoods : View_Paged_DraggableEntries_Base
	{
		ProductionStructure m_pProductionStructure;
		bool m_bIsCollection;
	    public View_Paged_DraggableEntries_ProductionGoods() { }
		
		public void Create(ProductionStructure pProductionStructure, 
			               int iNumEntriesToShow, 
			               int iDepth_Min, 
			               GameObject pParentObject, 
			               JSON_Menus_WB.JSON_View_Paged_DraggableEntries pViewConfig,
			               bool bIsCollection = false,
			               System.Action<int> OnDown_NonDraggable = null,
						   System.Action<int> OnUp_NonDraggable = null,
			               System.Action<int> OnDown_Draggable = null, 
			               System.Action<int> OnRelease_Draggable = null)
		{
			m_pProductionStructure = pProductionStructure;
			m_bIsCollection = bIsCollection;
			Create(iNumEntriesToShow, iDepth_Min, pParentObject, pViewConfig, OnDown_NonDraggable, OnUp_NonDraggable, OnDown_Draggable, OnRelease_Draggable);
		}
		
		/// <summary>
		/// Returns null in collection mode, and the overrides below check that mode before they
		/// call this.
		/// </summary>
		public ProductionGoodSpec GetProductionGoodSpec(int iButtonIndex)
		{
			if (m_bIsCollection)
			{
				return null;
			}
			List<ProductionGoodSpec> lstCanMakeGoods;
			lstCanMakeGoods = m_pProductionStructure.Spec.GoodSpecs;
			lstCanMakeGoods.RemoveAll(x => x.Disabled);
			// The index counts from the first page: with 4 buttons per page, button 1 on page 2 is
			// 1 + 4 * 2 = 9, which must be less than the number of goods left after removal.
			int iIndex = iButtonIndex + ViewConfig.MaxButtonsPerPage * CurrentPageIndex;
			return lstCanMakeGoods[iIndex];
        }
		
        /// <summary>
        /// Lower corner in the root's parent space: root (10,0) plus background position (0,20)
        /// minus half of size (100,40) gives (-40,0), so the rect is (-40,0,100,40).
        /// </summary>
        public Rect GetMinMaxRect()
        {
            var v2_size = Background.GetSize();
            var v2_min = RootObject.transform.GetLocalPositionXY() + Background.GetPositionXY() - v2_size / 2.0f;
            return new Rect(v2_min.x, v2_min.y, v2_size.x, v2_size.y);
        }
		
		protected override bool IsEnabled(int iButtonIndex)
		{
			if (m_bIsCollection)
			{
				return true;
			}
			return ProductionPipelineManager.Get.IsProductionResourceUnlocked(GetProductionGoodSpec(iButtonIndex).ID);
		}	
		
        protected override bool IsDraggable(int iButtonIndex)
        {
			if (m_bIsCollection)
			{
				return true;
			}
            return ResourceManager.Get.CanAffordTransaction(GetProductionGoodSpec(iButtonIndex).IngredientTransaction, false);
        }
		
        protected override string GetEnabledButtonAsset(int iButtonIndex)
		{
			if (m_bIsCollection)
			{
				return m_pProductionStructure.Spec.GetCollectionToolAsset();
			}
			
            var strProductionGoodSpecKey = GetProductionGoodSpec(iButtonIndex).ID;
			return ResourceSpecManager.Get.GetAsset(strProductionGoodSpecKey, "Production Structure Context Menu Icon");
        }
        protected override string GetDisabledButtonAsset(int iButtonIndex)
		{
			return GetEnabledButtonAsset(iButtonIndex);
        }
		
		protected override string GetText(int iButtonIndex)
		{
			if (m_bIsCollection)
			{
				return null;
			}
			if (ShouldShowIngredient())
			{
				var strProductionIngredientKey = GetSingleProductionIngredient(GetProductionGoodSpec(iButtonIndex));
				// Shows the player's current count of the ingredient resource, not the amount the
				// good needs.
				return ResourceManager.Get.GetResourceCount(strProductionIngredientKey, false).ToString();
			}
			else
			{
				// The amount comes from the player's xp level and is shown only when above 1, so
				// goods that make one unit have no text.
				var iAmount = GetProductionGoodSpec(iButtonIndex).GetAmountCreatedForLevel(WB.LevelManager.Get.GetLevel("xp", false));
				if (iAmount > 1)
				{
					return iAmount.ToString();
				}
			}
			return null;
		}
		protected override string GetDecalAsset(int iButtonIndex)
		{
			if (m_bIsCollection)
			{
				return null;
			}
			if (ShouldShowIngredient())
			{
				var strProductionIngredientKey = GetSingleProductionIngredient(GetProductionGoodSpec(iButtonIndex));
				return ResourceSpecManager.Get.GetAsset(strProductionIngredientKey, "Production Structure Context Menu Decal Icon");
			}
			return null;
		}

        protected override string GetSpineAsset(int iButtonIndex)
		{
			if (m_bIsCollection)
			{
				return null;
			}
			if (ShouldShowIngredient())
			{
				var strProductionIngredientKey = GetSingleProductionIngredient(GetProductionGoodSpec(iButtonIndex));
				return ResourceSpecManager.Get.GetAsset(strProductionIngredientKey, "Production Structure Context Menu Dragging Spine Asset");
			}
			else
			{
				// Without ingredient display, the spine asset comes from the base view.
				return base.GetSpineAsset(iButtonIndex);
			}
		}
		
		public override bool IsDraggableEntryInBackground(int iIndex)
		{
			// The button's lower corner is its drag position minus half its size.
			Vector2 v2_ts_min = m_lst_pEntries[iIndex].Button.DragPosition;
            Vector2 v2_size = m_lst_pEntries[iIndex].Button.GetSize();
            v2_ts_min.x = v2_ts_min.x - v2_size.x * 0.5f;
            v2_ts_min.y = v2_ts_min.y - v2_size.y * 0.5f;

            Vector2 v2_bg_size = Background.GetSize();
            // The background's lower corner starts at the building's screen position, then adds
            // the parent, root and background offsets, then subtracts half the background size.
            Vector2 v2_bg_min = WorldView.Get.GetScreenPositionFromGridLocation(m_pProductionStructure.BuildingObject.GridLocation.ToV2());
            v2_bg_min += ParentObject.transform.GetLocalPositionXY();
            v2_bg_min += RootObject.transform.GetLocalPositionXY();
            v2_bg_min += Background.GetPositionXY();
            v2_bg_min.x = v2_bg_min.x - v2_bg_size.x * 0.5f;
            v2_bg_min.y = v2_bg_min.y - v2_bg_size.y * 0.5f;

            // An axis counts as overlapping when either edge of the button lies within the
            // background's span: with the background at x 0 to 100 and the button at 90 to 130,
            // the left edge at 90 is inside.
            bool bXOverlaps = false;
            if (v2_ts_min.x  >= v2_bg_min.x && v2_ts_min.x <= (v2_bg_min.x + v2_bg_size.x) ||
                (v2_ts_min.x + v2_size.x >= v2_bg_min.x && (v2_ts_min.x + v2_size.x) <= (v2_bg_min.x + v2_bg_size.x)))
            {
                bXOverlaps = true;
            }

            bool bYOverlaps = false;
			if (v2_ts_min.y >= v2_bg_min.y && v2_ts_min.y <= (v2_bg_min.y + v2_bg_size.y) ||
                (v2_ts_min.y + v2_size.y >= v2_bg_min.y && (v2_ts_min.y + v2_size.y) <= (v2_bg_min.y + v2_bg_size.y)))
            {
                bYOverlaps = true;
            }

            // The button is over the background only when both axes overlap.
            return bYOverlaps && bXOverlaps;
		}
		
		bool ShouldShowIngredient()
		{
			return m_pProductionStructure.Spec.ShowIngredient;
		}
		
		/// <summary>
		/// Returns the key of the first ingredient in enumeration order, or null when the good has
		/// no ingredients.
		/// </summary>
		string GetSingleProductionIngredient(ProductionGoodSpec pProductionGoodSpec)
		{
			foreach (var pIngredient in pProductionGoodSpec.Ingredients)
			{
				return pIngredient.Key;
			}
			return null;
		}
	}
}
