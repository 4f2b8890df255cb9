/*
 * Game building spec that reads two optional true/false properties and sets the person scaling
 * context to "Default".
 */
using RALREVAN;
using RALREVAN.WB;

using System.Collections.Generic;

namespace Game
{
    public class BuildingSpec_Game : BuildingSpec
    {
        private bool m_bCanHostParties = false;
        private bool m_bMonorailFriendly = false;

        public BuildingSpec_Game(Dictionary<string, string> properties)
            : base(properties)
        {
            // The dictionary keys must match the property names exactly, including spaces.
            m_bCanHostParties = properties.GetBool_Optional("Can Host Parties");
            m_bMonorailFriendly = properties.GetBool_Optional("Monorail Friendly");

            PersonScalingContext = "Default";
        }

        public bool CanHostParties { get { return m_bCanHostParties; } }
        public bool MonorailFriendly { get { return m_bMonorailFriendly; } }
    }
}
