/*
 * Handles the confirm button of the object placement tool as a coroutine, and keeps a process-wide
 * instance reference. Placement is first tried without a resource transaction. If that fails but
 * the spot is valid, the coroutine waits on the resource transaction manager and then retries with
 * the alternate cost spent. Afterwards it may hand the placed object to the interaction tool, show
 * resource-shortage text on the button, or show a cannot-place message in the world that a tap
 * pushes toward fading.
 */
using RALREVAN.TK2D;
using System.Collections;

namespace RALREVAN.WB2D
{
	/// <summary>
	/// MenuClickHandler receives messages from the 2D menuing system and handles them.
	/// </summary>
	public abstract class MenuClickHandler : RALREVAN.WB.MenuClickHandler
	{
		/// <summary>
		/// Each constructor call overwrites this, so Get returns the most recently constructed
		/// handler.
		/// </summary>
		private static MenuClickHandler		s_instance;
		public MenuClickHandler()
		{
			s_instance = this;
		}

		public static new MenuClickHandler	Get				{ get { return s_instance; } }
		~MenuClickHandler()
		{
			// Cleared only if this finalized instance is still the stored one, so a newer
			// handler's reference survives when an older one is collected.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}


		#region Util

		public IEnumerator		Handle_Click_PlaceObjectTool_Confirm( Button pButton )
		{
			Tool_PlaceObject pTool = ToolManager.Get.GetTool< Tool_PlaceObject >();
			WB.WorldObject pObjectCreatedOrMoved;
			bool bWasRelocation;
			bool bImmediateConstruction;
			// The first attempt passes false with a zero cost; if it succeeds, the transaction
			// branch is skipped entirely.
			if ( pTool.ConfirmPlacement( false, 0, out pObjectCreatedOrMoved, out bWasRelocation, out bImmediateConstruction ) == true )
			{
				ToolManager.Get.DeactivateAllToolsExcept< Tool_WorldEditor >();
				// After a placement with no transaction, the object is selected only if it is
				// newly created rather than moved, is not built immediately, and the tutorial
				// approves.
				if ( pObjectCreatedOrMoved != null
					&& bWasRelocation == false
					&& bImmediateConstruction == false
					&& WB.TutorialManager.Get.ShouldSelectWorldObjectAfterPlacement( pObjectCreatedOrMoved ) == true )
				{
					ToolManager.Get.GetTool< Tool_InteractWithObject >().Configure( pObjectCreatedOrMoved );
					ToolManager.Get.ActivateTool< Tool_InteractWithObject >();
				}
			}
			else if ( pTool.CanObjectBePlacedAtCurrentLocation() == true )
			{
				ResourceCollection pTransaction = pTool.GetPlacementTransaction();
				WB.ResourceTransactionManager.ResourceTransactionResult pResult = new WB.ResourceTransactionManager.ResourceTransactionResult();
				// Suspends until the transaction coroutine finishes, because that coroutine fills
				// pResult, which is read right after.
				yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( WB.ResourceTransactionManager.Get.AttemptResourceTransactionOrOfferAlternateTransaction(
						pTransaction
						, "Default"
						, pResult
						, "BuildingPlacement"
						, false
						)
					, string.Empty ) );

				if ( pResult.State == WB.ResourceTransactionManager.TransactionResults.Success )
				{
					if ( pTool.ConfirmPlacement( true, pResult.AlternateCostSpent
							, out pObjectCreatedOrMoved, out bWasRelocation, out bImmediateConstruction ) == true )
					{
						ToolManager.Get.DeactivateAllToolsExcept< Tool_WorldEditor >();
						// Unlike the first branch, after a paid placement only a relocation
						// prevents selecting the object.
						if ( bWasRelocation == false )
						{
							ToolManager.Get.GetTool< Tool_InteractWithObject >().Configure( pObjectCreatedOrMoved );
							ToolManager.Get.ActivateTool< Tool_InteractWithObject >();
						}
					}
				}
				else if ( FeaturesManager.Get.IsFeatureEnabled( "IAP" ) == false
					&& pResult.State == WB.ResourceTransactionManager.TransactionResults.Failed )
				{
					var	pData = RALREVAN.JSONData.Get.IAP_Base;

					TK2D.FloatingTextPresentationManager.Get.PresentText(
						pData.IAPDisabled_FloatTextKey
						, Extensions_String.LocalizeKey( pData.IAPDisabled_NoResourceMessage )
						, pData.IAPDisabled_FloatTextKey
						, pButton.gameObject
						, 10
						, null
						, null
						, null
						, null
						, null
						, null );

					TK2D.FloatingTextPresentationManager.Get.PresentText(
						pData.IAPDisabled_ResourceDetail_FloatTextKey
						, Extensions_String.LocalizeKey( pData.IAPDisabled_ResourceDetailMessage )
						, pData.IAPDisabled_ResourceDetail_FloatTextKey
						, pButton.gameObject
						, 0
						, pTransaction.GetOnlyResource()
						, null
						, null
						, null
						, null
						, null );
				}
			}
			else
			{
				FloatingText pText = FloatingTextPresentationManager.Get.PresentText(
					"PlaceObject_CannotPlace"
					, pTool.GetCannotPlaceText()
					, "PlaceObject_CannotPlace"
					, WorldView.Get.FloatingWorldTextRoot
					, SpriteDepths.Get.InGame_FloatingTextMinDepth
					, null
					, null
					, null
					, null
					, null
					, new System.Action<tk2dUIItem>( OnClick_CannotPlaceText ) );
				// Places the text at the tool's current grid cell and scales it by the inverse
				// world text scale so it keeps its on-screen size.
				pText.SetPositionXY( WorldView.Get.GetWorldPositionFromGridLocation( pTool.CurrentGridLocation ) );
				pText.SetScale( WorldView.Get.GetInverseWorldTextScale() );
			}
		}

		private void	OnClick_CannotPlaceText( tk2dUIItem pItem )
		{
			FloatingText pText = FloatingTextManager.Get.GetText( "PlaceObject_CannotPlace", null, null );
			FloatingTextPresentationManager.PresentationConfig pConfig = FloatingTextPresentationManager.Get.GetTextPresentationConfig( "PlaceObject_CannotPlace" );
			// Jumps the timer forward to the fade-out delay so a tap starts the fade; a timer
			// already past that point is left alone.
			if ( pConfig.Timer < pConfig.FadeOutDelay )
			{
				pConfig.Timer = pConfig.FadeOutDelay;
			}
		}

		#endregion
	}
}
