/*
 * Declares how world objects, their views, road views, and pedestrian flow point and flow specs
 * are created, with concrete subclasses supplying each abstract method. Callers reach the active
 * subclass through the static Get accessor, which returns the most recently constructed factory.
 */
using Structure = Proto.Structure;
using System.Collections.Generic;

namespace RALREVAN.WB
{
	public abstract class WorldObjectFactory : GameComponent
	{
		private static WorldObjectFactory s_instance;

		public abstract WorldObject CreateWorldObject(WorldObjectSpec pSpec);

		public abstract WorldObject CreateWorldObject(int iMode, WorldObjectData pData);

		public abstract WorldObject CreateWorldObject(BuildingStorageData pData);

		/// <summary>
		/// The default builds a BuildingSpec straight from the property map; subclasses may
		/// override it to return their own spec.
		/// </summary>
		public virtual BuildingSpec CreateBuildingSpec(System.Collections.Generic.Dictionary<string,string> properties)
		{
			return new BuildingSpec(properties);
		}

		public abstract WorldObjectView CreateWorldObjectView(WorldObjectSpec pSpec, WorldObject pObject, bool bPlacing);
		public abstract WorldObjectView CreateRoadView(RoadSpec pSpec);

		public abstract WorldObjectPedFlowPointSpec CreateWorldObjectPedFlowPointSpec(Structure.Point pProtoPoint, Vector2i vTextureSize_4x);
		public abstract WorldObjectPedFlowPointSpec CreateWorldObjectPedFlowPointSpec(UnityEngine.Vector2 vGridLocation, int iPointID, bool bCanSpawnPed, float fElevation = 0f);

		public abstract WorldObjectPedFlowSpec CreateWorldObjectPedFlowSpec(Structure.StructureData json, string strArtConfigName);
		public abstract WorldObjectPedFlowSpec CreateWorldObjectPedFlowSpec();

		public WorldObjectFactory()
		{
			// Construction registers this object as the shared factory. The finalizer below clears
			// it only while it still refers to this object.
			s_instance = this;
		}

		public static WorldObjectFactory Get
		{
			get
			{
				return s_instance;
			}
		}

		~WorldObjectFactory()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
	}
}
