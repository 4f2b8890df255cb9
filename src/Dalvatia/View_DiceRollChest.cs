using System;
using System.Collections;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.Spine;
using RALREVAN.TK2D;
using UnityEngine;

/****************************************************************
 * One chest of the Pick A Chest menu.
 ****************************************************************/
namespace Dalvatia
{
   /// <summary>
   /// A chest at one of the menu's chest positions: its skeleton over a clear button, and one
   /// reward list per resource of its reward, shown when the chest opens and handed to the menu.
   /// </summary>
   public class View_DiceRollChest : IDestroyable
   {
      /******************************
       * Constructor.
       ******************************/
      public View_DiceRollChest(GameObject pParentObject, int iDepth_Min, int iIndex, ResourceCollection pReward, Action<int> onDown)
      {
         m_pConfig = JSONData.Get.Menus.PickAChest.Chest;
         m_iIndex = iIndex;
         m_onDown = onDown;

         m_pRootObject = MTLTK2D.Get.CreateEmptyGameObject("View Dice Roll Chest", pParentObject);
         m_pRootObject.transform.SetPositionXY(JSONData.Get.Menus.PickAChest.PosArray_Chests[iIndex].V2);
         SetLocalMinDepth(iDepth_Min);

         m_pSkeleton_Chest = new RALREVANSkeleton2D(m_pConfig.Asset_Chest.String, (float)LocalSpriteDepth.Chest, m_pRootObject.transform);
         m_pSkeleton_Chest.SetPositionXY(m_pConfig.Pos_Chest.V2);
         m_pSkeleton_Chest.PlayAnimation(m_pConfig.AnimName_Idle, true, true);

         // The button is clear; only its collider is used, sized to the chest.
         m_pButton = TK2DFactory.Get.CreateButton(null, "WhiteSquare_MiddleCenter", "WhiteSquare_MiddleCenter", null, null,
            (int)LocalSpriteDepth.Button, OnDown, null, null, null, null, m_pRootObject.transform, true);
         m_pButton.SetPositionXY(m_pConfig.Pos_Chest.V2);
         m_pButton.SetScaleForSize(m_pConfig.Size_Button.V2);
         m_pButton.SetColor(new Color(0, 0, 0, 0));
         m_pButton.DisableCollider();

         // One list per resource, so the menu can spread the rewards out one by one.
         foreach (string strResourceCode in pReward.GetResourceCodes())
         {
            UIResourceCostList pResourceCostList = new UIResourceCostList(new ResourceCollection(strResourceCode, pReward.GetResourceCount(strResourceCode)),
               m_pConfig.ResourceGrid, (int)LocalSpriteDepth.Reward, ResourceAssetContext.Icon_BoardGame_TileReward, m_pRootObject.transform);
            pResourceCostList.ParentObject.transform.SetPositionXY(m_pConfig.Pos_Chest.V2);
            pResourceCostList.Hide();
            m_lst_pRewardVisuals.Add(pResourceCostList);
         }
      }

      /******************************
       * Destroy.
       ******************************/
      public void Destroy()
      {
         // The running scale coroutine ends itself once it sees the chest destroyed.
         m_bDestroyed = true;
         RALREVANEngine.SafeDestroyAndClear(m_lst_pRewardVisuals);
         RALREVANEngine.SafeDestroy(ref m_pSkeleton_Chest);
         MTLTK2D.SafeDestroy(ref m_pButton);
         RALREVANEngine.SafeDestroy(ref m_pRootObject);
      }

      public void EnableClick()
      {
         m_pButton.EnableCollider();
      }

      public void DisableClick()
      {
         m_pButton.DisableCollider();
      }

      public void SetLocalMinDepth(int iDepth_Min)
      {
         m_pRootObject.transform.SetLocalDepth(iDepth_Min);
      }

      /******************************
       * OpenChest.  Plays the open animation and scale, and shows the rewards.
       ******************************/
      public void OpenChest()
      {
         m_bOpenAnimationDone = false;
         m_bOpenScaleDone = false;
         m_pSkeleton_Chest.PlayAnimation(m_pConfig.AnimName_Open, true, false, OnOpenAnimationComplete);

         foreach (UIResourceCostList pResourceCostList in m_lst_pRewardVisuals)
         {
            pResourceCostList.Show();
         }

         RALREVANEngine.Get.StartCoroutine(Handle_Scale(m_pSkeleton_Chest.GetTransform(), m_pConfig.ScaleCurve_Open, m_pConfig.Duration_ScaleCurve_Open, OnOpenScaleComplete));
      }

      public bool IsFinishedOpening()
      {
         return m_bOpenAnimationDone && m_bOpenScaleDone;
      }

      /******************************
       * RelinquishRewardVisuals.  The caller owns the reward lists from here on.
       ******************************/
      public void RelinquishRewardVisuals(out List<UIResourceCostList> lst_pRewardVisuals)
      {
         lst_pRewardVisuals = m_lst_pRewardVisuals;
         m_lst_pRewardVisuals = new List<UIResourceCostList>();
      }

      /******************************
       * StartScaleOut.  Scales the whole chest away; bImmediate ends it on the first frame.
       ******************************/
      public void StartScaleOut(bool bImmediate = false)
      {
         m_bScaleOutDone = false;
         RALREVANEngine.Get.StartCoroutine(Handle_Scale(m_pRootObject.transform, m_pConfig.ScaleCurve_Out, bImmediate ? 0.0f : m_pConfig.Duration_ScaleCurve_Out, OnScaleOutComplete));
      }

      public bool IsFinishedScalingOut()
      {
         return m_bScaleOutDone;
      }

      /******************************
       * Handle_Scale.  Scales pTransform by the curve over fDuration; a zero duration jumps to
       * the curve's end.
       ******************************/
      IEnumerator Handle_Scale(Transform pTransform, string strCurve, float fDuration, Action onComplete)
      {
         AnimationCurve pCurve = InspectorTuning.Get.GetCurve(strCurve);
         float fTime = 0.0f;
         while (!m_bDestroyed)
         {
            float fT = (fDuration > 0.0f) ? Mathf.Clamp01(fTime / fDuration) : 1.0f;
            pTransform.SetScaleXY(pCurve.Evaluate(fT));
            if (fT == 1.0f)
            {
               onComplete();
               yield break;
            }
            yield return CoroutineCaches.NextFrame;
            fTime += RALREVANEngine.Get.DeltaTime;
         }
      }

      void OnDown(tk2dUIItem pItem)
      {
         m_onDown(m_iIndex);
      }

      void OnOpenAnimationComplete()
      {
         m_bOpenAnimationDone = true;
         if (!m_bDestroyed)
         {
            m_pSkeleton_Chest.PlayAnimation(m_pConfig.AnimName_OpenIdle, true, true);
         }
      }

      void OnOpenScaleComplete()
      {
         m_bOpenScaleDone = true;
      }

      void OnScaleOutComplete()
      {
         m_bScaleOutDone = true;
      }

      /******************************
       * LocalSpriteDepth.  Within the chest's root; the rewards sit in front of the chest.
       ******************************/
      public enum LocalSpriteDepth
      {
         Reward = 0,
         Chest = 2,
         Button = 4,
      }

      JSON_Menus.JSON_PickAChest.JSON_Chest m_pConfig = null;
      int m_iIndex = 0;
      Action<int> m_onDown = null;
      GameObject m_pRootObject = null;
      RALREVANSkeleton2D m_pSkeleton_Chest = null;
      Button m_pButton = null;
      List<UIResourceCostList> m_lst_pRewardVisuals = new List<UIResourceCostList>();
      bool m_bOpenAnimationDone = false;
      bool m_bOpenScaleDone = false;
      bool m_bScaleOutDone = false;
      bool m_bDestroyed = false;
   }
}
