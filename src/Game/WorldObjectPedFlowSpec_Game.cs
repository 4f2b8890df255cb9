/*
 * Game-side pedestrian flow spec with no added behaviour. It is built from structure proto data or
 * with the base's default constructor.
 */
using RALREVAN;
using RALREVAN.WB;
using Proto.Structure;

namespace Game
{
    public class WorldObjectPedFlowSpec_Game : WorldObjectPedFlowSpec
    {
        public WorldObjectPedFlowSpec_Game(StructureData protoData)
            : base(protoData)
        {
        }

        public WorldObjectPedFlowSpec_Game()
        {
        }
    }
}
