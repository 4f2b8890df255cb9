/*
 * Base for world editor menus. It declares the notification hooks and scroll-mode switch that
 * subclasses implement. Create opens the menu under a fixed name and depth, then builds the
 * subclass interface, then hides every building's bubbles. Close shows those bubbles again before
 * the base close runs, so Create and Close must be paired.
 */
using UnityEngine;

namespace RALREVAN.WB2D
{
	public abstract class Menu_WorldEditor_Base : TK2D.Menu_Base
	{
		public abstract void		SwitchToScrollMode						();
		public abstract void		Notify_CancelPlacement					();
		public abstract void		Notify_ConfirmPlacement					();
		public abstract void		Notify_EraseRoadFinished				();
		public abstract void		Notify_EraseSurfaceFinished				();
		public abstract void		Notify_DragDrawStarted					();
		public abstract void		Notify_RoadErasedWithClick				();
		public abstract void		Notify_SurfaceErasedWithClick			();

		protected abstract void		CreateInterface							();

		protected					Menu_WorldEditor_Base					()
		{
		}

		public virtual void			Create									()
		{
			Create("Menu World Editor", SpriteDepths.Get.Menu_WorldEditor_MinDepth);

			CreateInterface();

			// Hide all bubbles.
			foreach (WB.BuildingObject pBuilding in WB.WorldObjectOrganizer.Get.Buildings)
				(pBuilding.BaseView as BuildingView_2D).HideBubbles();
		}
		public override void		Close									()
		{
			// Show all bubbles again.
			foreach (WB.BuildingObject pBuilding in WB.WorldObjectOrganizer.Get.Buildings)
				(pBuilding.BaseView as BuildingView_2D).ShowBubbles();

			base.Close();
		}
		public override void		Destroy									()
		{
			base.Destroy();
		}
	}
}
