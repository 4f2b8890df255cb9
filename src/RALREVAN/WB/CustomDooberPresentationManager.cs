/*
 * Adds a world-builder presentation for collecting a player-market sale. The soft-currency amount
 * in the collected resources is shown as exploding, floating and seeking doobers, using the
 * default tuning spec. The singleton is cleared in the finalizer only if it still points at this
 * instance.
 */
using System.Linq;
using RALREVAN;
using RALREVAN.Util;
using RALREVAN.TK2D;
using UnityEngine;

namespace RALREVAN.WB
{
    public class CustomDooberPresentationManager : TK2D.CustomDooberPresentationManager
    {
        #region Singleton
        static CustomDooberPresentationManager s_instance;
        public CustomDooberPresentationManager()
        {
            s_instance = this;
        }
        public new static CustomDooberPresentationManager Get
        {
            get
            {
                return s_instance;
            }
        }
        ~CustomDooberPresentationManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        #endregion

        #region CustomDooberPresentation
        public void CreatePresentation_PlayerMarketCollectSellPrice(
            ResourceCollection pResources, Vector2 vPos_Spawn)
        {
            string strResourceCode = "sc";
            long lTotalSoftCurrencyToCollect = pResources.GetResourceCount(strResourceCode);

            string strCustomDooberPresentationKey = "PlayerMarket_CollectSellPrice";
            var pSpec = JSONData.Get.Tuning_WB.CustomDooberPresentation_Explode_Float_Seek_Default;
            // Caps the visible doobers at ten while still passing the full amount: 3 units show 3
            // doobers, and 250 show 10.
            int iNumCustomDoobersDisplayed = System.Math.Min(10, (int)lTotalSoftCurrencyToCollect);
            CreatePresentation_Explode_Float_Seek(
                strResourceCode,
                lTotalSoftCurrencyToCollect,
                iNumCustomDoobersDisplayed,
                strCustomDooberPresentationKey,
                pSpec,
                vPos_Spawn);
        }
        #endregion
    }
}
