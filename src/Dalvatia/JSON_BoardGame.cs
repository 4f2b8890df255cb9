/*
 * Loads the board-game tuning block from a parsed SimpleJSON tree into public fields that other
 * code reads once Deserialize has run. The top-level Deserialize reads scalars directly and hands
 * each nested JSON object to a newly created helper, which reads its own keys. The helpers are the
 * nested Tuning_ and JSON_ classes here, plus ScreenVector2, ScreenFloat and JSON_TextConfig.
 * Keyed sections become dictionaries keyed by the JSON member names, and array sections become C#
 * arrays in JSON order. The dictionaries and arrays built here are created anew on every call, so
 * a second Deserialize replaces earlier data rather than merging with it.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using SimpleJSON;
using RALREVAN;
using RALREVAN.Util;
using RALREVAN.TK2D;
using static RALREVAN.TK2D.RALREVANText;

namespace Dalvatia
{
    /// <summary>
    /// Parsed board-game settings; none of the fields hold meaningful values until Deserialize has
    /// filled them from the "BoardGame"-style JSON node passed in.
    /// </summary>
    public class JSON_BoardGame : JSON_BaseSimple
    {
        public int 								NumVisibleBoardTiles;
        public Tuning_Backplate 				Backplate;
        public float 							Time_DiceSlide;
        public float 							DiceSpeedMultiplier;
        public float							BoardMovementSpeedMultiplier;
        public float							Time_BoardView_Transition;
        public float							Time_PostMove_Delay;
        public ScreenVector2					BoardGameTransition_WorldGridPos;
        /// <summary>
        /// One Tuning_BoardMove per member of the JSON "BoardMovement" object, keyed by that
        /// member's name exactly as written in the data.
        /// </summary>
        public Dictionary<string, Tuning_BoardMove> BoardMovement;
        public float							BoardTileGlow_Crossfade;
        public float							PassingGoWaitTime;
        public Tuning_SwipeInput				SwipeInput;
        /// <summary>
        /// Tile identifiers in the same order as the JSON "BoardTiles" array, so an index here
        /// matches the index in the data.
        /// </summary>
        public string[]							BoardTiles;

        /// <summary>
        /// Each key maps to the text entries for that key, kept in JSON array order; an empty JSON
        /// array gives a zero-length array rather than a missing key.
        /// </summary>
        public Dictionary<string, JSON_BoardTileText[]>			BoardTileText;
        public Dictionary<string, JSON_TextConfig>              BoardTileTextConfigs;
        public Dictionary<string, ScreenFloat> 					BoardTileFontVerticalSpacing;
        public Dictionary<string, ScreenVector2> 				BoardTileTextLocations;
        public List<int> 										BoardTileTextColor;
        public ScreenNineGridBorders							Borders_BoardTileBackground;
        public ScreenFloat										Height_BoardTileBackground;
        /// <summary>
        /// Jagged: the outer index is the position in the JSON "ForcedRolls" array, and each inner
        /// array holds that element's forced-roll entries in order.
        /// </summary>
        public JSON_ForcedRoll[][]								ForcedRolls;
        /// <summary>
        /// Tile key to required level, read with AsInt, so a non-numeric value becomes 0.
        /// </summary>
        public Dictionary<string, int>							BoardTilesLevelRequirements;
        public Dictionary<string, string>						TextKeys;

        public JSON_ScreenPositions								ScreenPositions;
        public JSON_WorldPositions								WorldPositions;
        

        public JSON_BoardGame()
        {
			
        }

		/// <summary>
		/// Reads every section in a fixed order; the object and array sections are cast explicitly,
		/// so each of them must be present in the data with the right JSON type or the cast throws.
		/// </summary>
		public override void Deserialize(JSONNode pNode)
		{
            // SimpleJSON's AsInt and AsFloat fall back to 0 when a value cannot be parsed, so a
            // missing scalar silently reads as zero instead of failing.
            NumVisibleBoardTiles	= pNode["NumVisibleBoardTiles"].AsInt;
            Backplate				= new Tuning_Backplate();	Backplate.Deserialize(pNode["Backplate"]);
            Time_DiceSlide			= pNode["Time_DiceSlide"].AsFloat;
            DiceSpeedMultiplier		= pNode["DiceSpeedMultiplier"].AsFloat;
            BoardMovementSpeedMultiplier	= pNode["BoardMovementSpeedMultiplier"].AsFloat;
            Time_BoardView_Transition = pNode["Time_BoardView_Transition"].AsFloat;
            Time_PostMove_Delay		= pNode["Time_PostMove_Delay"].AsFloat;
            BoardGameTransition_WorldGridPos = new ScreenVector2(); BoardGameTransition_WorldGridPos.Deserialize(pNode["BoardGameTransition_WorldGridPos"]);
			BoardMovement = new Dictionary<string, Tuning_BoardMove>();

            // The cast to JSONClass throws if the node under "BoardMovement" is not a JSON object,
            // which makes this section mandatory.
            JSONClass boardMovementClass = (JSONClass)pNode["BoardMovement"];
            foreach (var boardMovementPair in boardMovementClass)
            {
                // The entry is added first and then filled through the dictionary lookup; keys
                // come from a single JSON object, so Add never sees the same key twice from here.
                BoardMovement.Add(boardMovementPair.Key, new Tuning_BoardMove());
                BoardMovement[boardMovementPair.Key].Deserialize(boardMovementPair.Value);
            }

			BoardTileGlow_Crossfade = pNode["BoardTileGlow_Crossfade"].AsFloat;
			
			PassingGoWaitTime = pNode["PassingGoWaitTime"].AsFloat;
			
            SwipeInput = new Tuning_SwipeInput(); SwipeInput.Deserialize(pNode["SwipeInput"]);

			{
				// Sized from the JSON array so the copy loop below fills every slot; a non-array
				// node makes the cast throw.
				JSONArray tileArray = (JSONArray)pNode["BoardTiles"];
				BoardTiles = new string[tileArray.Count];
				for(int i = 0; i < tileArray.Count; ++i)
				{
					BoardTiles[i] = tileArray[i].Value;
				}
			}
			
			{
				BoardTileText = new Dictionary<string, JSON_BoardTileText[]>();

				JSONClass textTypesClass = (JSONClass)pNode["BoardTileText"];
				foreach(var textTypesPair in textTypesClass)
				{
					// Every value inside "BoardTileText" must itself be an array, since the cast
					// throws on any other node type.
					JSONArray tileText = (JSONArray)textTypesPair.Value;
					
                    JSON_BoardTileText[] textObjects = new JSON_BoardTileText[tileText.Count];

                    for (int i = 0; i < tileText.Count; ++i)
                    {
                        JSON_BoardTileText textObject = new JSON_BoardTileText();
                        textObject.Deserialize(tileText[i]);
                        textObjects[i] = textObject;

                    }
                    BoardTileText.Add(textTypesPair.Key, textObjects);
				}
			}
			
            {			
	            // Same pattern as the other keyed sections: one JSON_TextConfig per member, each
	            // reading its own keys from the member's value.
	            BoardTileTextConfigs = new Dictionary<string, JSON_TextConfig>();
	
				JSONClass configsClass = (JSONClass)pNode["BoardTileTextConfigs"];
				foreach(var configsPair in configsClass)
				{
					JSON_TextConfig config = new JSON_TextConfig();
					config.Deserialize(configsPair.Value);
					BoardTileTextConfigs.Add(configsPair.Key, config);
				}
			}

            {
                // Each member value is read as a ScreenFloat; keys are kept exactly as written in
                // the JSON.
                BoardTileFontVerticalSpacing = new Dictionary<string, ScreenFloat>();

                JSONClass configsClass = (JSONClass)pNode["BoardTileFontVerticalSpacing"];
                foreach (var configsPair in configsClass)
                {
                    ScreenFloat verticalSep = new ScreenFloat();
                    verticalSep.Deserialize(configsPair.Value);
                    BoardTileFontVerticalSpacing.Add(configsPair.Key, verticalSep);
                }
            }

            {
                // Each member value is read as a ScreenVector2 and stored under its JSON key.
                BoardTileTextLocations = new Dictionary<string, ScreenVector2>();

                JSONClass configsClass = (JSONClass)pNode["BoardTileTextLocations"];
                foreach (var configsPair in configsClass)
                {
                    ScreenVector2 location = new ScreenVector2();
                    location.Deserialize(configsPair.Value);
                    BoardTileTextLocations.Add(configsPair.Key, location);
                }
            }

            // These three use node helper methods instead of the manual loops used elsewhere in
            // this method.
            BoardTileTextColor = pNode.GetIntList("BoardTileTextColor");
            Borders_BoardTileBackground = pNode.GetObject<ScreenNineGridBorders>("Borders_BoardTileBackground");
            Height_BoardTileBackground = pNode.GetObject<ScreenFloat>("Height_BoardTileBackground");

            {
                // Two nested arrays become a jagged array; for data [[a,b],[c]] the result is
                // ForcedRolls[0] = {a,b} and ForcedRolls[1] = {c}.
                JSONArray forcedRolls = (JSONArray)pNode["ForcedRolls"];
                ForcedRolls = new JSON_ForcedRoll[forcedRolls.Count][];
                for(int i = 0; i < forcedRolls.Count; ++i)
                {
                    JSONArray subRolls = (JSONArray)forcedRolls[i];
                    // Each inner array is sized separately, so rows can have different lengths,
                    // including zero.
                    ForcedRolls[i] = new JSON_ForcedRoll[subRolls.Count];
                    for (int j = 0; j < subRolls.Count; ++j)
                    {
                        ForcedRolls[i][j] = new JSON_ForcedRoll();
                        ForcedRolls[i][j].Deserialize(subRolls[j]);
                    }
                }
            }

            {
                BoardTilesLevelRequirements = new Dictionary<string, int>();

                JSONClass boardTileLevelClass = (JSONClass)pNode["BoardTilesLevelRequirements"];
                foreach (var boardTilePair in boardTileLevelClass)
                {
                    // The value's AsInt result is stored, so "5" and 5 both give 5, and text that
                    // isn't a number gives 0.
                    BoardTilesLevelRequirements.Add(boardTilePair.Key, boardTilePair.Value.AsInt);
                }
            }

            {
                TextKeys = new Dictionary<string, string>();

                JSONClass textKeysClass = (JSONClass)pNode["TextKeys"];
                foreach (var textKeyPair in textKeysClass)
                {
                    // The JSONNode value converts implicitly to string, so each stored entry is
                    // the node's text value.
                    TextKeys.Add(textKeyPair.Key, textKeyPair.Value);
                }
            }

            // Both position blocks are parsed last, and each helper reads its own nested keys.
            ScreenPositions = new JSON_ScreenPositions();   ScreenPositions.Deserialize(pNode["ScreenPositions"]);
            WorldPositions = new JSON_WorldPositions();     WorldPositions.Deserialize(pNode["WorldPositions"]);
        }

        /// <summary>
        /// Show and hide durations plus an alpha value for the backplate, each read as a float that
        /// defaults to 0 if unparseable.
        /// </summary>
        public class Tuning_Backplate : JSON_BaseSimple
        {
            public float		Time_Show;
            public float		Time_Hide;
            public float		Alpha;

            public Tuning_Backplate()
            {

            }

            public override void Deserialize(JSONNode pNode)
            {
                Time_Show			= pNode["Time_Show"].AsFloat;
                Time_Hide	= pNode["Time_Hide"].AsFloat;
                Alpha			= pNode["Alpha"].AsFloat;
            }
        }

		/// <summary>
		/// Timing and easing values for one entry of BoardMovement; a new instance is built for
		/// each key in that section.
		/// </summary>
		public class Tuning_BoardMove : JSON_BaseSimple
        {
			public float		TotalAvatarHopTime;
			public float		AvatarMovementExponent;
			public float		MoveDelayTime;
			public float	    CameraMovementTime;
			public float		CameraMovementExponent;
			public float		TotalAvatarHopWaitTime;

			public Tuning_BoardMove()
			{
				
			}

            /// <summary>
            /// Each of the six values is read independently with AsFloat, so a missing key yields 0
            /// for that value alone.
            /// </summary>
            public override void Deserialize(JSONNode pNode)
            {
				TotalAvatarHopTime = pNode["TotalAvatarHopTime"].AsFloat;
                AvatarMovementExponent = pNode["AvatarMovementExponent"].AsFloat;
                MoveDelayTime = pNode["MoveDelayTime"].AsFloat;
                CameraMovementTime = pNode["CameraMovementTime"].AsFloat;
                CameraMovementExponent = pNode["CameraMovementExponent"].AsFloat;
                TotalAvatarHopWaitTime = pNode["TotalAvatarHopWaitTime"].AsFloat;
			}
		}

		/// <summary>
		/// Limits read for swipe detection: a maximum touch time, a maximum angle from up, and a
		/// minimum displacement given as a ScreenVector2.
		/// </summary>
		public class Tuning_SwipeInput : JSON_BaseSimple
		{
			public float			Time_MaxTouchDuration;
			public float			Angle_MaxAngleFromUp;
			public ScreenVector2	Distance_MinTouchDisplacement;
			
			public Tuning_SwipeInput()
			{
				
			}
			
			public override void Deserialize(JSONNode pNode)
			{
				Time_MaxTouchDuration = pNode["Time_MaxTouchDuration"].AsFloat;
				Angle_MaxAngleFromUp = pNode["Angle_MaxAngleFromUp"].AsFloat;
				// The displacement is a nested object, so a ScreenVector2 is created and fills
				// itself from that node.
				Distance_MinTouchDisplacement = new ScreenVector2();	Distance_MinTouchDisplacement.Deserialize(pNode["Distance_MinTouchDisplacement"]);
			}
		}

        /// <summary>
        /// One entry in a ForcedRolls row, naming a board tile and two flags.
        /// </summary>
        public class JSON_ForcedRoll : JSON_BaseSimple
        {
            public string           BoardTile;
            public bool             ForceDoubles;
            public bool             ForceNonDoubles;

            public JSON_ForcedRoll() { }

            /// <summary>
            /// Both flags are read with AsBool independently of each other; this method does not
            /// reconcile them.
            /// </summary>
            public override void Deserialize(JSONNode pNode)
            {
                BoardTile = pNode["BoardTile"].Value;
                ForceDoubles = pNode["ForceDoubles"].AsBool;
                ForceNonDoubles = pNode["ForceNonDoubles"].AsBool;
            }
        }

        /// <summary>
        /// One text entry for a board tile; its fields are read through the node helper methods
        /// rather than direct indexing.
        /// </summary>
        public class JSON_BoardTileText : JSON_BaseSimple
        {
            public string FontSize;
            public string TextLocation;
            public string TextKey;
            public TMPro.TextAlignmentOptions Alignment;
            public float Rotation;

            public JSON_BoardTileText() { }

            public override void Deserialize(JSONNode pNode)
            {
                FontSize        = pNode.GetString("FontSize");
                TextLocation    = pNode.GetString("TextLocation");
                TextKey         = pNode.GetString("TextKey");
                // Alignment is parsed into TextMeshPro's TextAlignmentOptions enum by the GetEnum
                // helper.
                Alignment       = pNode.GetEnum<TextAlignmentOptions>("Alignment");
                Rotation        = pNode.GetFloat("Rotation");
            }

        }

        /// <summary>
        /// Screen-space layout values and asset names for the board view, mostly stored as
        /// ScreenVector2.
        /// </summary>
        public class JSON_ScreenPositions : JSON_BaseSimple
        {
            public ScreenVector2 TileStep_DefaultAdjust;

            public ScreenVector2 Size_Button_Cancel;
            public ScreenVector2 Pos_XPDoober_Start;

            public string Asset_Button_Cancel_Normal;
            public string Asset_Button_Cancel_Pressed;

            public ScreenVector2 Pos_Button_Cancel;

            public string Asset_Cancel_Overlay;
            public ScreenVector2 Pos_Cancel_Overlay;
            public float Overlay_Roataion;

            public JSON_TextConfig TextConfig_Cancel;

            public JSON_ScreenPositions()
            {
                
            }

            /// <summary>
            /// Fields are read in a different order from their declarations; each key is
            /// independent, so the order has no effect.
            /// </summary>
            public override void Deserialize(JSONNode pNode)
            {
                TileStep_DefaultAdjust = new ScreenVector2();
                TileStep_DefaultAdjust.Deserialize(pNode["TileStep_DefaultAdjust"]);

                Pos_Button_Cancel = new ScreenVector2();
                Pos_Button_Cancel.Deserialize(pNode["Pos_Button_Cancel"]);

                Size_Button_Cancel = new ScreenVector2();
                Size_Button_Cancel.Deserialize(pNode["Size_Button_Cancel"]);

                Pos_XPDoober_Start = new ScreenVector2();
                Pos_XPDoober_Start.Deserialize(pNode["Pos_XPDoober_Start"]);

                // Asset names use the implicit JSONNode-to-string conversion, so each stored name
                // is the node's text value.
                Asset_Button_Cancel_Normal = pNode["Asset_Button_Cancel_Normal"];
                Asset_Button_Cancel_Pressed = pNode["Asset_Button_Cancel_Pressed"];
                
                Asset_Cancel_Overlay = pNode["Asset_Cancel_Overlay"];
                Overlay_Roataion = pNode["Overlay_Roataion"].AsFloat;

                // Pos_Cancel_Overlay is optional: it is only created when the key exists and its
                // value is not the text "null", so otherwise it stays null and readers must check
                // for that.
                JSONNode hackOverlayPos = pNode["Pos_Cancel_Overlay"];
                if (hackOverlayPos != null && hackOverlayPos != "null")
                {
                    Pos_Cancel_Overlay = new ScreenVector2();
                    Pos_Cancel_Overlay.Deserialize(hackOverlayPos);
                }
            }
        }

        /// <summary>
        /// World-space positions, scales and offsets for the board view, camera, avatar, dice and
        /// property pieces, all stored as ScreenVector3.
        /// </summary>
        public class JSON_WorldPositions : JSON_BaseSimple
        {
            public ScreenVector3 BoardView_Pos;
            public ScreenVector3 BoardView_TransitionOffset;
            public ScreenVector3 BoardView_MinScale;

            public ScreenVector3 BoardCamera;
            public ScreenVector3 BoardAvatar_Start;
            public ScreenVector3 BoardAvatar_Scale;
            public ScreenVector3 BoardAvatar_HopHeight;

            public ScreenVector3 DiceRoll_StartPosition;
            public ScreenVector3 DiceRoll_Separation;

            public ScreenVector3 DiceMove_EndPosition;
            public ScreenVector3 DiceMove_EndScale;
            public ScreenVector3 DiceMove_Separation;

            public ScreenVector3 House_CenterPos;
            public ScreenVector3 Hotel_CenterPos;
            public ScreenVector3 Property_Separation;
            public ScreenVector3 Property_Scale;

            public JSON_WorldPositions()
            {

            }

            /// <summary>
            /// Each field gets a fresh ScreenVector3 that reads its own node, so values from a
            /// previous call are never reused.
            /// </summary>
            public override void Deserialize(JSONNode pNode)
            {
                BoardView_Pos = new ScreenVector3(); BoardView_Pos.Deserialize(pNode["BoardView_Pos"]);
                BoardView_TransitionOffset = new ScreenVector3(); BoardView_TransitionOffset.Deserialize(pNode["BoardView_TransitionOffset"]);
                BoardView_MinScale = new ScreenVector3(); BoardView_MinScale.Deserialize(pNode["BoardView_MinScale"]);

                BoardCamera = new ScreenVector3(); BoardCamera.Deserialize(pNode["BoardCamera"]);

                BoardAvatar_Start = new ScreenVector3(); BoardAvatar_Start.Deserialize(pNode["BoardAvatar_Start"]);
                BoardAvatar_Scale = new ScreenVector3(); BoardAvatar_Scale.Deserialize(pNode["BoardAvatar_Scale"]);
                BoardAvatar_HopHeight = new ScreenVector3(); BoardAvatar_HopHeight.Deserialize(pNode["BoardAvatar_HopHeight"]);

                DiceRoll_StartPosition = new ScreenVector3(); DiceRoll_StartPosition.Deserialize(pNode["DiceRoll_StartPosition"]);
                DiceRoll_Separation = new ScreenVector3(); DiceRoll_Separation.Deserialize(pNode["DiceRoll_Separation"]);

                DiceMove_EndPosition = new ScreenVector3(); DiceMove_EndPosition.Deserialize(pNode["DiceMove_EndPosition"]);
                DiceMove_EndScale = new ScreenVector3(); DiceMove_EndScale.Deserialize(pNode["DiceMove_EndScale"]);
                DiceMove_Separation = new ScreenVector3(); DiceMove_Separation.Deserialize(pNode["DiceMove_Separation"]);

                House_CenterPos = new ScreenVector3(); House_CenterPos.Deserialize(pNode["House_CenterPos"]);
                Hotel_CenterPos = new ScreenVector3(); Hotel_CenterPos.Deserialize(pNode["Hotel_CenterPos"]);
                Property_Separation = new ScreenVector3(); Property_Separation.Deserialize(pNode["Property_Separation"]);
                Property_Scale = new ScreenVector3(); Property_Scale.Deserialize(pNode["Property_Scale"]);
            }
        }
    }
}
