/*
 * Declares the screen layout values for several game views as nested classes of public fields.
 * These cover context menu offsets, card placement, the chest event screen, the tutorial, the
 * building view and the ship view. None of the classes declares reading code of its own; all of
 * them derive from JSON_Base. Each top-level field holds one nested group, so a loaded root
 * exposes values through paths such as Views.Card.Offset_BetweenCards.
 */
using System.Collections.Generic;
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.Util;
using static RALREVAN.TK2D.RALREVANText;

namespace Game {
	public class JSON_ScreenPositions_Game : JSON_Base {
        #region Serialized JSON

        public ScreenPositions_ContextMenus ContextMenus;
        public JSON_ScreenPositions_Game.ScreenPositions_Views Views;
        public ScreenPosition_ChestEvent ChestEvent;
        public ScreenPositions_Tutorial Tutorial;
        public JSON_ScreenPositions_Game.ScreenPositions_BuildingView BuildingView;
        public JSON_ScreenPositions_Game.ScreenPositions_ShipView ShipView;
        
        #endregion

        public class ScreenPositions_ContextMenus : JSON_Base {
            public ScreenPositions_ContextMenus_InteractWithObject InteractWithObject;

            public class ScreenPositions_ContextMenus_InteractWithObject : JSON_Base
            {
                public ScreenVector2 Offset_AchievementsButton;
            }
        }

        public class ScreenPositions_Views : JSON_Base {
            public ScreenPositions_Views_Card Card;


            #region Nested classes
            public class ScreenPositions_Views_Card : JSON_Base {
                public ScreenVector2 Offset_BetweenCards;
                public ScreenVector2 Destination_Cards;
                public ScreenVector2 Width_WordWrap_CardText;
            }
            #endregion
        }

        public class ScreenPosition_ChestEvent : JSON_Base
        {
            /// <summary>
            /// The chests are described by one starting position plus a shared size and spacing,
            /// not by a position for each chest.
            /// </summary>
            public ScreenVector2 Pos_FirstChest, Size_Chest, Spacing_Chests;
            public ScreenVector2 Pos_Button_Done, Size_Button_Done;
            public ScreenVector2 Pos_Background_AdditionalCost, Size_Background_AdditonalCost, Size_Chest_FromRandomEvent;
            public ScreenVector2 Pos_DooberTransaction;
            public string Asset_CommunityChest;
            /// <summary>
            /// Kept as a plain list of integers rather than a colour type; this class does not fix
            /// how many entries it holds.
            /// </summary>
            public List<int> Color_CostBackground;

            /// <summary>
            /// Reuses the resource cost grid layout type defined in JSON_ScreenPositions_TK2D.
            /// </summary>
            public JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid;

            /// <summary>
            /// Plain numbers next to the ScreenVector2 values: NumChests is an int count, while
            /// DisplayChestTime and MoveExponent are floats.
            /// </summary>
            public int NumChests;
            public float DisplayChestTime, MoveExponent;
        }

        public class ScreenPositions_Tutorial : JSON_Base
        {
            public ScreenFloat CardDragDisplacement;
        }

        public class ScreenPositions_BuildingView : JSON_Base
        {
            public ScreenVector2 Offset_EndPos_CardCancel;
        }

        public class ScreenPositions_ShipView : JSON_Base
        {
            /// <summary>
            /// JSON_TextConfig is resolved through the static import of RALREVANText above.
            /// </summary>
            public JSON_TextConfig TextConfig_PlaceholderText;
            public ScreenVector2 Offset_PlaceholderBackground, ExtraSize_PlaceholderBackground;
            public string Asset_HelpFlag;
        }
	}
}
