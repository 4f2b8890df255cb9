/*
 * String constants that name the touch group of each bubble type, so every caller uses the same
 * spelling for a group.
 */
using UnityEngine;

namespace RALREVAN.WB2D
{
    public class TouchGroups
    {
        public const string Bubble_ProductionGood = "ProductionGood";
        public const string Bubble_PeriodicResources = "PeriodicResources";
        public const string Bubble_InteractiveDecoration = "InteractiveDecoration";
        public const string Bubble_SpeechBubble = "SpeechBubble";
        public const string Bubble_BuildingUpgrade = "BuildingUpgrade";
        public const string Bubble_HelpFlag = "HelpFlag";
        public const string Bubble_BuildingState = "BuildingState";
    }
}
