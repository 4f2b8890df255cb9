/*
 * Extends the simple tax reward tile so that, for the FreeParking reward type only, the HUD
 * resource display is moved to render layer 10 while the tile is open and put back when it is
 * destroyed. Other reward types leave the HUD untouched.
 */
using System.Runtime.CompilerServices;
using RALREVAN;
using RALREVAN.TK2D;
using Dalvatia;

namespace Game
{
	public class Menu_SimpleTaxRewardTile : Dalvatia.Menu_SimpleTaxRewardTile
	{
		public static Menu_SimpleTaxRewardTile Get
		{
			get
			{
				return s_instance;
			}
		}

		public Menu_SimpleTaxRewardTile()
		{
			s_instance = this;
		}

		~Menu_SimpleTaxRewardTile()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public override void Create(Dalvatia.Menu_SimpleTaxRewardTile.TaxRewardType eType, ResourceCollection pAmountToAddToFreeParking)
		{
			// The base Create runs first because RewardType is read from the base after it has
			// stored eType.
			base.Create(eType, pAmountToAddToFreeParking);
			if (base.RewardType == Dalvatia.Menu_SimpleTaxRewardTile.TaxRewardType.FreeParking)
			{
				HUD.Get.SetResourceDisplayRenderLayer(10);
			}
		}

		public override void Destroy()
		{
			// The reset comes before base.Destroy, keeping it paired with the layer change made in
			// Create for the same reward type.
			if (base.RewardType == Dalvatia.Menu_SimpleTaxRewardTile.TaxRewardType.FreeParking)
			{
				HUD.Get.ResetResourceDisplayRenderLayer();
			}
			base.Destroy();
		}

		private static Menu_SimpleTaxRewardTile s_instance;
	}
}
