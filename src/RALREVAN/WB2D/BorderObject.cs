namespace RALREVAN.WB2D
{
    public class BorderObject : RALREVAN.WB.BorderObject
    {
        public BorderObject()
        {
        }

		/// <summary>
		/// The border takes its depth from the neighbouring building with the lowest macro depth,
		/// skipping expansion neighbours; if there are no building neighbours, the depth stays as
		/// it was.
		/// </summary>
		public override void RefreshMacroDepth()
		{
			if ( m_lst_Neighbors != null )
			{
				int iNumNeighbors				= m_lst_Neighbors.Count;

				bool bSetFromValidNeighbor 		= false;
				for ( int ii = 0; ii < iNumNeighbors; ++ii )
				{
					RALREVAN.WB.BorderObject.Neighbor	pNeighbor	= m_lst_Neighbors[ii];
					if ( pNeighbor.IsExpansion == true )
					{
						continue; // Skip expansions
					}

					RALREVAN.WB.BuildingObject pBuilding				= RALREVAN.WB.WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID(m_lst_Neighbors[ii].UniqueId) as RALREVAN.WB.BuildingObject;
					if ( pBuilding != null )
					{
						// If we already set from a valid neighbor, and this neighbor has a lower depth, then continue the depth from the closer one
						if ( bSetFromValidNeighbor == true && pBuilding.MacroSortingDepth > MacroSortingDepth )
						{
							continue;
						}
						bSetFromValidNeighbor 		= true;

						MacroSortingDepth 			= pBuilding.MacroSortingDepth;
						m_iMicroDepth				= GetMicroDepthFromBuilding(pBuilding);
					}
				}
			}
		}

		protected override void HandleBuildingRegistration(int iBuildingInstance)
		{
			RALREVAN.WB.BuildingObject pBuilding = RALREVAN.WB.WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID(iBuildingInstance) as RALREVAN.WB.BuildingObject;
			if ( pBuilding != null )
			{
				MacroSortingDepth	= pBuilding.MacroSortingDepth;
				m_iMicroDepth		= GetMicroDepthFromBuilding(pBuilding);
			}
		}

		/// <summary>
		/// -1 draws the border below the building. Any other position gets a value above every
		/// micro depth a world object uses, so the border draws on top.
		/// </summary>
		private int GetMicroDepthFromBuilding(RALREVAN.WB.BuildingObject pBuildingObject)
		{
			Vector2i vBuildingMin 	= pBuildingObject.GridLocation;
			Vector2i vBuildingMax 	= pBuildingObject.GetCurrentSize() + vBuildingMin;

			// Lower than the min on either but not both
			if ( GridLocation.y < vBuildingMin.y && GridLocation.x < vBuildingMax.x ||
				 GridLocation.x < vBuildingMin.x && GridLocation.y < vBuildingMax.y )
			{
				return -1;
			}
			else
			{
				return SpriteDepths.Get.NUM_MICRO_DEPTHS_PER_WORLD_OBJECT + 1; // Make this higher to force an upper depth
			}
		}
    }
}
