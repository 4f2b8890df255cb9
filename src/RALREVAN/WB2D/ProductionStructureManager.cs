/*
 * Supplies the 2D production structure type to the base manager. It creates the structure either
 * from a building, with a fresh unique ID and the spec looked up by ID, or from a mode and
 * serialized protobuf bytes.
 */
using Google.Protobuf;

using RALREVAN.WB;
using RALREVAN.WB2D;

namespace RALREVAN.WB2D
{
	public class ProductionStructureManager : RALREVAN.WB.ProductionStructureManager
	{
		private static ProductionStructureManager	s_instance;


		public ProductionStructureManager()
		{
			s_instance = this;
		}
		public static new ProductionStructureManager	Get				{ get { return s_instance; } }
		~ProductionStructureManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}


		protected override RALREVAN.WB.ProductionStructure	CreateProductionStructure( BuildingObject pBuildingObject, string strProductionStructureID )
		{
			return new ProductionStructure( pBuildingObject, NextUniqueID, RALREVAN.WB.ProductionPipelineManager.Get.GetProductionStructureSpec( strProductionStructureID ) );
		}

		protected override RALREVAN.WB.ProductionStructure	CreateProductionStructure( int iMode, ByteString pBytes, string strProductionStructureID )
		{
			// The ID string is not used here; the state comes entirely from the mode and the
			// bytes.
			return new ProductionStructure( iMode, pBytes );
		}
	}
}
