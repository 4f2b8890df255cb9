/*
 * Lets the player spend currency to keep a consecutive streak, or sends them to the hard-currency
 * store when they cannot afford it.
 */
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using Dalvatia;

namespace Game
{
    public class Menu_SaveYourStreak : Dalvatia.Menu_SaveYourStreak
    {
        private static Menu_SaveYourStreak s_instance;
        public Menu_SaveYourStreak() { s_instance = this; }

        public static Menu_SaveYourStreak Get
        {
            get
            {
                return s_instance;
            }
        }

        ~Menu_SaveYourStreak() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

        protected override void OnClick_PurchaseSave(tk2dUIItem pItem)
        {
            // When affordable, the cost is applied first and an animation of the spent cost is
            // played from the purchase button's position. The menu then closes and the streak is
            // saved.
            if (ResourceManager.Get.CanAffordTransaction(m_pCost))
            {
                ResourceManager.Get.ApplyTransaction(m_pCost);

                RALREVAN.TK2D.DooberTransactionManager.DooberTransactionCreationSpec pSpec = new RALREVAN.TK2D.DooberTransactionManager.DooberTransactionCreationSpec(
                m_pCost,
                GetLocalPosition() + m_pButtonWithCost_SaveCost.RootObject.transform.GetLocalPositionXY(),
                0.3f,
                "Upgrade Doober End",
                "Upgrade Doober Shadow",
                "SpentHC_Screen",
                RALREVAN.TK2D.DooberTransaction.DooberPositionType.Screen);

                RALREVAN.WB.DooberTransactionManager.Get.CreateDooberTransaction(pSpec);

                Close();
                CumulativeFreeParkingManager.Get.SaveConsecutiveStreak();
            }
            else
            {
                // If the player cannot afford it, the store opens on "hc" with the "Purchase" and
                // "SaveYourStreak" contexts, and the streak is not saved.
                RALREVAN.WB.Menu_ResourceStore.Get.Create("hc", "Purchase", "SaveYourStreak");
            }
        }
    }
}
