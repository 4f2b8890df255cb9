/*
 * Assigns a constant integer to each save context the base class asks for. The seventeen values
 * cover 0 through 16, each used once. They are not in declaration order: TrackedActions takes 8,
 * while WorldState, WorldObjects_Default and QueueableActions take 5 to 7.
 */
using RALREVAN;
using UnityEngine;

namespace Game
{
    public class SaveGameContexts : global::RALREVAN.WB.SaveGameContexts_WB
    {
        // *** Singleton ***
        private static SaveGameContexts s_instance;

        public SaveGameContexts()
        {
            s_instance = this;
        }

        static SaveGameContexts() { }

        public static SaveGameContexts Get
        {
            get { return s_instance; }
        }

        ~SaveGameContexts()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        /// <summary>
        /// Each property returns a constant. Two contexts given the same number could not be told
        /// apart by it, so a new context needs an unused value.
        /// </summary>
        public override int SaveUpgradeVersion { get { return 0; } }
        public override int Resources { get { return 1; } }
        public override int Time { get { return 2; } }
        public override int AnalyticData { get { return 3; } }
        public override int Transactions { get { return 4; } }
        public override int TrackedActions { get { return 8; } }

        public override int WorldState { get { return 5; } }
        public override int WorldObjects_Default { get { return 6; } }
        public override int QueueableActions { get { return 7; } }
        public override int Persons { get { return 9; } }
        public override int Cars { get { return 10; } }
        public override int ResourceOrders { get { return 11; } }

        public override int LevelUp { get { return 12; } }
        public override int PlayerMarket { get { return 13; } }
        public override int Social { get { return 14; } }
        public override int Misc { get { return 15; } }
        public override int Misc_ForeignWorld { get { return 16; } }
    }
}
