/*
 * Reads one JSON object into a tree of plain data objects describing a world object's art:
 * texture, grid and snap sizes, named time tables, art assets, person sorting orders, markers,
 * touch grids, collision shapes, points, emitters, crossings and paths. The outer Deserialize
 * reads the size pairs and flag directly. For each collection it creates one nested-class instance
 * per JSON entry and passes that entry to the instance's own Deserialize, which fills it the same
 * way down to the leaf phase records. Each Deserialize writes only its own fields, and nothing is
 * shared between instances. Some entries are guarded: when absent or reading as "null" they are
 * skipped, leaving the field at its default or setting an empty array. Unguarded entries are read
 * without that check.
 */
using System;
using System.Collections.Generic;
using RALREVAN.Util;
using SimpleJSON;

namespace RALREVAN.WB
{
    public class JSON_WorldObjectArtSpec : JSON_BaseSimple
    {
		/// <summary>
		/// Holds two integer pairs, one for the normal orientation and one for the flipped one; the
		/// outer Deserialize stores each instance in FlippableMarkers under its JSON key.
		/// </summary>
		public class WorldObjectArtSpec_Markers : JSON_BaseSimple
		{
		    public int[] NormalPosition;
		    public int[] FlippedPosition;

		    #region Connect to Node
		    public override void Deserialize(JSONNode pNode)
		    {
		        // Only indexes 0 and 1 of each array are read, so a longer array is cut short: [3,
		        // 9, 1] gives {3, 9}.
		        NormalPosition = new int[] { pNode["NormalPosition"][0].AsInt, pNode["NormalPosition"][1].AsInt };
		        FlippedPosition = new int[] { pNode["FlippedPosition"][0].AsInt, pNode["FlippedPosition"][1].AsInt };
		    }
		    #endregion
		}

		/// <summary>
		/// The earliest and latest times are kept as the raw JSON strings; nothing here parses them
		/// or compares them with each other.
		/// </summary>
		public class WorldObjectArtSpec_TimesOfDay : JSON_BaseSimple
		{
		    public string EarliestTime;
		    public string LatestTime;

		    #region Connect to Node
		    public override void Deserialize(JSONNode pNode)
		    {
		        EarliestTime = pNode["EarliestTime"].Value;
		        LatestTime = pNode["LatestTime"].Value;
		    }
		    #endregion
		}

		/// <summary>
		/// Like TimesOfDay, the start and end are stored as unparsed strings, keyed by name in the
		/// outer TimeIntervals dictionary.
		/// </summary>
		public class WorldObjectArtSpec_TimeIntervals : JSON_BaseSimple
		{
		    public string StartTime;
		    public string EndTime;

		    #region Connect to Node
		    public override void Deserialize(JSONNode pNode)
		    {
		        StartTime = pNode["StartTime"].Value;
		        EndTime = pNode["EndTime"].Value;
		    }
		    #endregion
		}

		/// <summary>
		/// Describes one art asset entry. Phases and ActiveIntervals_List must be JSON arrays; the
		/// optional fields are read only when present and not "null".
		/// </summary>
		public class WorldObjectArtSpec_ArtAsset : JSON_BaseSimple
		{
		    public string Asset;
		    public string SubFolder;
		    public string Type;
		    public string Anim;
		    public string VisualID;

		    public WorldObjectArtSpec_ArtAssetPhaseInfo[] Phases;
		    /// <summary>
		    /// One phase name paired with a sorting depth; it has the same shape as the
		    /// PersonSortingOrder phase record but is a separate type.
		    /// </summary>
		    public class WorldObjectArtSpec_ArtAssetPhaseInfo : JSON_BaseSimple
		    {
		        public string Phase;
		        public int SortingDepth;

		        #region Connect to Node
		        public override void Deserialize(JSONNode pNode)
		        {
		            Phase = pNode["Phase"].Value;
		            SortingDepth = pNode["SortingDepth"].AsInt;
		        }
		        #endregion
		    }

		    /// <summary>
		    /// After Deserialize this is never null: it is an empty array when the key is missing
		    /// or "null".
		    /// </summary>
		    public string[] HighlightPhases;

		    public int[] PixelLocation_Center;
		    public string ColorProfile;
		    /// <summary>
		    /// ActiveIntervals and ActiveIntervals_List are read from separate keys, and nothing
		    /// checks that they agree.
		    /// </summary>
		    public string ActiveIntervals;
		    public string[] ActiveIntervals_List;
		    public bool Ground;

		    public bool Selectable;
		    /// <summary>
		    /// Unlike HighlightPhases, this stays null when the key is missing or "null", so
		    /// readers must check for null.
		    /// </summary>
		    public string[] LocationIDs;

		    public string DecalCategory;
		    public string[] SelectionEmitterIDs;

		    public int[] UI_PixelOffset;
		    

		    #region Connect to Node
		    public override void Deserialize(JSONNode pNode)
		    {
		        Asset = pNode["Asset"].Value;
		        SubFolder = pNode["SubFolder"].Value;
		        Type = pNode["Type"].Value;
		        Anim = pNode["Anim"].Value;

		        // When VisualID is missing or reads as "null", the field keeps its default of null
		        // rather than holding the text "null".
		        JSONNode tNode = pNode["VisualID"];
				if (tNode != null && (tNode.Value != "null")) 
				{
					VisualID = tNode.Value;
				}

		        // The direct cast makes Phases required: if the node is not a JSONArray, the cast
		        // throws InvalidCastException and the rest of the asset is not read.
		        JSONArray tPhaseArray = (JSONArray)pNode["Phases"];
		        Phases = new WorldObjectArtSpec_ArtAssetPhaseInfo[tPhaseArray.Count];
		        for (int i = 0; i < tPhaseArray.Count; i++)
		        {
		            Phases[i] = new WorldObjectArtSpec_ArtAssetPhaseInfo();
		            Phases[i].Deserialize(tPhaseArray[i]);
		        }

		        JSONNode tHighlightPhases = pNode["HighlightPhases"];
		        if (tHighlightPhases != null && (tHighlightPhases.Value != "null"))
		        {
		            // The local tPhaseArray is reused here for the highlight list; the Phases
		            // array has already been filled, so overwriting the local is harmless.
		            tPhaseArray = tHighlightPhases.AsArray;
		            HighlightPhases = new string[tPhaseArray.Count];
		            for (int j = 0; j < tPhaseArray.Count; j++)
		            {
		                HighlightPhases[j] = tPhaseArray[j].Value;
		            }
		        }
		        else
		        {
		            HighlightPhases = new string[0];
		        }

		        // Unguarded like the other pixel pairs: only elements 0 and 1 are read.
		        PixelLocation_Center = new int[] { pNode["PixelLocation_Center"][0].AsInt, pNode["PixelLocation_Center"][1].AsInt };
		        ColorProfile = pNode["ColorProfile"].Value;
		        ActiveIntervals = pNode["ActiveIntervals"].Value;

		        // Also a required array, for the same reason as Phases; an empty JSON array gives
		        // an empty string array.
		        JSONArray tActiveArray = (JSONArray)pNode["ActiveIntervals_List"];
		        ActiveIntervals_List = new string[tActiveArray.Count];
		        for (int k = 0 ; k < tActiveArray.Count ; k++)
		        {
		            ActiveIntervals_List[k] = tActiveArray[k].Value;
		        }

		        Ground = pNode["Ground"].AsBool;

		        // Selectable keeps its default of false when the key is missing or "null"; an
		        // explicit true or false overrides it.
		        tNode = pNode["Selectable"];
                if (tNode != null && (tNode.Value != "null"))
                {
                    Selectable = tNode.AsBool;
                }

                tNode = pNode["LocationIDs"];
                if (tNode != null && (tNode.Value != "null"))
                {
                    // A cast rather than AsArray, so a non-array value that passes the null check
                    // throws InvalidCastException.
                    JSONArray tArray = (JSONArray)tNode;
                    LocationIDs = new string[tArray.Count];
                    for (int j = 0; j < tArray.Count; j++)
                    {
                        LocationIDs[j] = tArray[j].Value;
                    }
                }

				tNode = pNode["DecalCategory"];
				if (tNode != null && (tNode.Value != "null"))
				{
					DecalCategory = tNode.Value;
				}

                // Stays null when absent, like LocationIDs; an empty JSON array gives a
                // zero-length array, not null.
                tNode = pNode["SelectionEmitterIDs"];
                if (tNode != null && (tNode.Value != "null"))
                {
                    JSONArray tArray = (JSONArray)tNode;
                    SelectionEmitterIDs = new string[tArray.Count];
                    for (int j = 0; j < tArray.Count; j++)
                    {
                        SelectionEmitterIDs[j] = tArray[j].Value;
                    }
                }

                // Stays null when absent; when present, only the first two elements are read.
                tNode = pNode["UI_PixelOffset"];
                if (tNode != null && (tNode.Value != "null"))
                {
                    UI_PixelOffset = new int[] { tNode[0].AsInt, tNode[1].AsInt };
                }
		    }
		    #endregion
		}

		/// <summary>
		/// Pairs a bottom pixel location and an elevation with per-phase sorting depths; the outer
		/// Deserialize keeps these in PersonSortingOrders in JSON order.
		/// </summary>
		public class WorldObjectArtSpec_PersonSortingOrder : JSON_BaseSimple
		{
		    public int[] BottomPixelLocation_Center;
		    public float Elevation;

		    public WorldObjectArtSpec_PersonSortingOrderPhaseInfo[] Phases;
		    public class WorldObjectArtSpec_PersonSortingOrderPhaseInfo : JSON_BaseSimple
		    {
		        public string Phase;
		        public int SortingDepth;

		        #region Connect to Node
		        public override void Deserialize(JSONNode pNode)
		        {
		            Phase = pNode["Phase"].Value;
		            SortingDepth = pNode["SortingDepth"].AsInt;
		        }
		        #endregion
		    }

		    #region Connect to Node
		    public override void Deserialize(JSONNode pNode)
		    {
		        // The pair is read first, then the float elevation, then the required Phases
		        // array; each phase entry is filled by its own Deserialize.
		        BottomPixelLocation_Center = new int[] { pNode["BottomPixelLocation_Center"][0].AsInt, pNode["BottomPixelLocation_Center"][1].AsInt };
		        Elevation = pNode["Elevation"].AsFloat;
		        JSONArray tPhaseArray = (JSONArray)pNode["Phases"];
		        Phases = new WorldObjectArtSpec_PersonSortingOrderPhaseInfo[tPhaseArray.Count];
		        for (int i = 0; i < tPhaseArray.Count; i++)
		        {
		            Phases[i] = new WorldObjectArtSpec_PersonSortingOrderPhaseInfo();
		            Phases[i].Deserialize(tPhaseArray[i]);
		        }
		    }
		    #endregion
		}

		/// <summary>
		/// Each circle is two integer pairs, a center and a point on the circle, read without
		/// guards.
		/// </summary>
		public class WorldObjectArtSpec_CollisionCircles : JSON_BaseSimple
		{
		    public int[] PixelCenter;
		    public int[] PixelOnCircle;

		    #region Connect to Node
		    public override void Deserialize(JSONNode pNode)
		    {
		        PixelCenter = new int[] { pNode["PixelCenter"][0].AsInt, pNode["PixelCenter"][1].AsInt };
		        PixelOnCircle = new int[] { pNode["PixelOnCircle"][0].AsInt, pNode["PixelOnCircle"][1].AsInt };
		    }
		    #endregion
		}

		/// <summary>
		/// A wall is one pair of integers from Points plus two flags; the flags read as false when
		/// their keys are absent.
		/// </summary>
		public class WorldObjectArtSpec_CollisionWalls : JSON_BaseSimple
		{
		    public int[] Points;
		    public bool BlockFromLeft;
		    public bool BlockFromRight;
		    #region Connect to Node
		    public override void Deserialize(JSONNode pNode)
		    {
		        // Only the first two entries of Points are read, so the field always holds exactly
		        // two ints.
		        Points = new int[] { pNode["Points"][0].AsInt, pNode["Points"][1].AsInt };
		        BlockFromLeft = pNode["BlockFromLeft"].AsBool;
		        BlockFromRight = pNode["BlockFromRight"].AsBool;
		    }
		    #endregion
		}

		/// <summary>
		/// One named point with grid and pixel centers, optional anim graphs, phases, elevation,
		/// custom properties and lists of visual IDs that switch it on or off.
		/// </summary>
		public class WorldObjectArtSpec_Points : JSON_BaseSimple
		{
		    public string ID;
		    public int[] Center;
		    public int[] PixelCenter;
		    public string WaitDuration;
		    public List<WorldObjectArtSpec_Points_AnimGraph> AnimGraphs;

		    public bool CanSpawnPed;

		    public WorldObjectArtSpec_Points_PhaseInfo[] Phases;
		    public class WorldObjectArtSpec_Points_PhaseInfo : JSON_BaseSimple
		    {
		        public string Phase;

		        #region Connect to Node
		        public override void Deserialize(JSONNode pNode)
		        {
		            Phase = pNode["Phase"].Value;
		        }
		        #endregion
		    }

		    /// <summary>
		    /// Maps the JSON key AnimationName onto Name, and the Direction text onto the enum.
		    /// </summary>
		    public class WorldObjectArtSpec_Points_AnimGraph : JSON_BaseSimple
		    {
		        public string Name;
		        public Direction_2D_Compass_8Way Direction;

		        #region Connect to Node
		        public override void Deserialize(JSONNode pNode)
		        {
		            Name = pNode["AnimationName"].Value;
		            // Enum.Parse is case-sensitive here and throws ArgumentException if the text
		            // matches no Direction_2D_Compass_8Way member, which stops the whole point
		            // from loading.
		            Direction = (Direction_2D_Compass_8Way)Enum.Parse(typeof(Direction_2D_Compass_8Way), pNode["Direction"].Value);
		        }
		        #endregion
		    }

		    public string[] EnableOn_VisualIDs;
		    public string[] DisableOn_VisualIDs;

		    public float Elevation;
		    public Dictionary<string, string> CustomProperties;

		    #region Connect to Node
		    public override void Deserialize(JSONNode pNode)
		    {
		        ID = pNode["ID"].Value;
		        Center = new int[] { pNode["Center"][0].AsInt, pNode["Center"][1].AsInt };
		        PixelCenter = new int[] { pNode["PixelCenter"][0].AsInt, pNode["PixelCenter"][1].AsInt };
		        // WaitDuration is kept as text; it is not parsed into a number or time span here.
		        WaitDuration = pNode["WaitDuration"].Value;

		        JSONNode tNamedAnimGraphs = pNode["AnimGraphs"];
		        if (tNamedAnimGraphs != null && (tNamedAnimGraphs.Value != "null"))
		        {
		            JSONArray tArray = tNamedAnimGraphs.AsArray;
		            // AnimGraphs stays null both when the key is absent and when the array is
		            // empty, so readers must test for null rather than for Count == 0.
		            if (tArray.Count > 0)
		            {
		                AnimGraphs = new List<WorldObjectArtSpec_Points_AnimGraph>(tArray.Count);
						foreach (JSONNode tChild in tArray)
		                {
		                    WorldObjectArtSpec_Points_AnimGraph tEntry = new WorldObjectArtSpec_Points_AnimGraph();
                            tEntry.Deserialize(tChild);
		                    AnimGraphs.Add(tEntry);
		                }
		            }
		        }

		        CanSpawnPed = pNode["CanSpawnPed"].AsBool;
		        // Phases is required and read by cast, as in the other spec classes.
		        JSONArray tPhaseArray = (JSONArray)pNode["Phases"];
		        Phases = new WorldObjectArtSpec_Points_PhaseInfo[tPhaseArray.Count];
		        for (int i = 0; i < tPhaseArray.Count; i++)
		        {
		            Phases[i] = new WorldObjectArtSpec_Points_PhaseInfo();
		            Phases[i].Deserialize(tPhaseArray[i]);
		        }

		        Elevation = pNode["Elevation"].AsFloat;

		        // A fresh dictionary is made on every call, so after a successful Deserialize it
		        // is never null, even when the JSON object has no pairs.
		        CustomProperties = new Dictionary<string, string>();
		        foreach (KeyValuePair<string, JSONNode> tPair in pNode["CustomProperties"].AsObject)
		        {
		            // Each value is stored as its Value text. Add throws ArgumentException if the
		            // same key is added twice.
		            CustomProperties.Add(tPair.Key, tPair.Value.Value);
		        }

		        // Both visual-ID lists become empty arrays when missing or "null", so they are
		        // never null after Deserialize.
		        JSONNode tNode = pNode["EnableOn_VisualIDs"];
		        if (tNode != null && (tNode.Value != "null"))
		        {
		            JSONArray tEnableOnArray = tNode.AsArray;
		            int tNumEnableOn = tEnableOnArray.Count;
		            EnableOn_VisualIDs = new string[tNumEnableOn];
		            for (int i = 0; i < tNumEnableOn; i++)
                    {
                        EnableOn_VisualIDs[i] = tEnableOnArray[i].Value;
                    }
		        }
		        else
		        {
		            EnableOn_VisualIDs = new string[0];
		        }

		        tNode = pNode["DisableOn_VisualIDs"];
                if (tNode != null && (tNode.Value != "null"))
                {
                    // The locals keep their enable-list names but here hold the
                    // DisableOn_VisualIDs array and its count.
                    JSONArray tEnableOnArray = tNode.AsArray;
                    int tNumEnableOn = tEnableOnArray.Count;
                    DisableOn_VisualIDs = new string[tNumEnableOn];
                    for (int i = 0; i < tNumEnableOn; i++)
                    {
                        DisableOn_VisualIDs[i] = tEnableOnArray[i].Value;
                    }
                }
                else
                {
                    DisableOn_VisualIDs = new string[0];
                }
		    }
		    #endregion
		}

		/// <summary>
		/// One emitter: an ID, an effect ID, grid and pixel centers, required phases, an elevation
		/// and string custom properties.
		/// </summary>
		public class WorldObjectArtSpec_Emitters : JSON_BaseSimple
		{
		    public string ID;
		    public string EffectID;
		    public int[] Center;
		    public int[] PixelCenter;

		    public WorldObjectArtSpec_Emitters_PhaseInfo[] Phases;
		    public class WorldObjectArtSpec_Emitters_PhaseInfo : JSON_BaseSimple
		    {
		        public string Phase;

		        #region Connect to Node
		        public override void Deserialize(JSONNode pNode)
		        {
		            Phase = pNode["Phase"].Value;
		        }
		        #endregion
		    }

		    public float Elevation;
		    public Dictionary<string, string> CustomProperties;

		    #region Connect to Node
		    public override void Deserialize(JSONNode pNode)
		    {
		        ID = pNode["ID"].Value;
		        EffectID = pNode["EffectID"].Value;
		        Center = new int[] { pNode["Center"][0].AsInt, pNode["Center"][1].AsInt };
		        PixelCenter = new int[] { pNode["PixelCenter"][0].AsInt, pNode["PixelCenter"][1].AsInt };

		        // A cast means the Phases key must hold a JSON array, as elsewhere.
		        JSONArray tPhaseArray = (JSONArray)pNode["Phases"];
		        Phases = new WorldObjectArtSpec_Emitters_PhaseInfo[tPhaseArray.Count];
		        for (int i = 0; i < tPhaseArray.Count; i++)
		        {
		            Phases[i] = new WorldObjectArtSpec_Emitters_PhaseInfo();
		            Phases[i].Deserialize(tPhaseArray[i]);
		        }

		        Elevation = pNode["Elevation"].AsFloat;

		        // This is built the same way as the Points custom properties: always a new
		        // dictionary, with each value read as its Value text.
		        CustomProperties = new Dictionary<string, string>();
		        foreach (KeyValuePair<string, JSONNode> tPair in pNode["CustomProperties"].AsObject)
		        {
		            CustomProperties.Add(tPair.Key, tPair.Value.Value);
		        }
		    }
		    #endregion
		}

		/// <summary>
		/// A crossing: an ID, two pixel locations each with a separate center pair, required
		/// phases, and optional enable and disable visual-ID lists.
		/// </summary>
		public class WorldObjectArtSpec_Crossings : JSON_BaseSimple
		{
		    public string ID;
		    public int[] PixelLocation1;
		    public int[] PixelLocation2;

		    public int[] PixelLocation1_Center;
		    public int[] PixelLocation2_Center;

		    public WorldObjectArtSpec_Crossings_PhaseInfo[] Phases;
		    public class WorldObjectArtSpec_Crossings_PhaseInfo : JSON_BaseSimple
		    {
		        public string Phase;

		        #region Connect to Node
		        public override void Deserialize(JSONNode pNode)
		        {
		            Phase = pNode["Phase"].Value;
		        }
		        #endregion
		    }

		    public string[] EnableOn_VisualIDs;
		    public string[] DisableOn_VisualIDs;

		    #region Connect to Node
		    public override void Deserialize(JSONNode pNode)
		    {
		        // ID is read through the string conversion of JSONNode, while the other classes
		        // use .Value for their IDs.
		        ID = (string)pNode["ID"];
		        // All four location pairs are unguarded and keep only elements 0 and 1.
		        PixelLocation1 = new int[] { pNode["PixelLocation1"][0].AsInt, pNode["PixelLocation1"][1].AsInt };
		        PixelLocation2 = new int[] { pNode["PixelLocation2"][0].AsInt, pNode["PixelLocation2"][1].AsInt };
		        PixelLocation1_Center = new int[] { pNode["PixelLocation1_Center"][0].AsInt, pNode["PixelLocation1_Center"][1].AsInt };
		        PixelLocation2_Center = new int[] { pNode["PixelLocation2_Center"][0].AsInt, pNode["PixelLocation2_Center"][1].AsInt };

		        JSONArray tPhaseArray = (JSONArray)pNode["Phases"];
		        Phases = new WorldObjectArtSpec_Crossings_PhaseInfo[tPhaseArray.Count];
		        for (int k = 0; k < tPhaseArray.Count; k++)
		        {
		            Phases[k] = new WorldObjectArtSpec_Crossings_PhaseInfo();
		            Phases[k].Deserialize(tPhaseArray[k]);
		        }

		        // The same enable and disable handling as Points: an empty array when missing or
		        // "null", never null afterwards.
		        JSONNode tNode = pNode["EnableOn_VisualIDs"];
		        if (tNode != null && (tNode.Value != "null"))
		        {
		            JSONArray tEnableOnArray = tNode.AsArray;
		            int tNumEnableOn = tEnableOnArray.Count;
		            EnableOn_VisualIDs = new string[tNumEnableOn];
		            for (int i = 0; i < tNumEnableOn; i++)
		            {
		                EnableOn_VisualIDs[i] = tEnableOnArray[i].Value;
		            }
		        }
		        else
		        {
		            EnableOn_VisualIDs = new string[0];
		        }

		        tNode = pNode["DisableOn_VisualIDs"];
		        if (tNode != null && (tNode.Value != "null"))
		        {
		            JSONArray tEnableOnArray = tNode.AsArray;
		            int tNumEnableOn = tEnableOnArray.Count;
		            DisableOn_VisualIDs = new string[tNumEnableOn];
		            for (int i = 0; i < tNumEnableOn; i++)
		            {
		                DisableOn_VisualIDs[i] = tEnableOnArray[i].Value;
		            }
		        }
		        else
		        {
		            DisableOn_VisualIDs = new string[0];
		        }
		    }
		    #endregion
		}

		/// <summary>
		/// A path: an ordered list of node names, an integer weight, phases, visual-ID switches and
		/// active intervals.
		/// </summary>
		public class WorldObjectArtSpec_Paths : JSON_BaseSimple
		{
		    public string[] Nodes;
		    public int Weight;

		    public WorldObjectArtSpec_Paths_PhaseInfo[] Phases;
		    public class WorldObjectArtSpec_Paths_PhaseInfo : JSON_BaseSimple
		    {
		        public string Phase;

		        #region Connect to Node
		        public override void Deserialize(JSONNode pNode)
		        {
		            Phase = pNode["Phase"].Value;
		        }
		        #endregion
		    }

		    public string[] EnableOn_VisualIDs;
		    public string[] DisableOn_VisualIDs;
		    public string ActiveIntervals;
		    public string[] ActiveIntervals_List;

		    #region Connect to Node
		    public override void Deserialize(JSONNode pNode)
		    {
		        // The local tPhaseArray is reused for three different arrays: Nodes first, then
		        // Phases, then ActiveIntervals_List. Each is fully copied before the next
		        // assignment, so the reuse does not mix their contents.
		        JSONArray tPhaseArray = (JSONArray)pNode["Nodes"];
		        Nodes = new string[tPhaseArray.Count];
		        for (int i = 0; i < tPhaseArray.Count; i++)
		        {
		            Nodes[i] = tPhaseArray[i].Value;
		        }

		        // Weight is read from the JSON as an int; an absent key reads as 0 in SimpleJSON.
		        Weight = pNode["Weight"].AsInt;

		        tPhaseArray = (JSONArray)pNode["Phases"];
		        Phases = new WorldObjectArtSpec_Paths_PhaseInfo[tPhaseArray.Count];
		        for (int i = 0; i < tPhaseArray.Count; i++)
		        {
		            Phases[i] = new WorldObjectArtSpec_Paths_PhaseInfo();
		            Phases[i].Deserialize(tPhaseArray[i]);
		        }

		        JSONNode tNode = pNode["EnableOn_VisualIDs"];
		        if (tNode != null && (tNode.Value != "null"))
		        {
		            JSONArray tEnableOnArray = tNode.AsArray;
		            int tNumEnableOn = tEnableOnArray.Count;
		            EnableOn_VisualIDs = new string[tNumEnableOn];
		            for (int i = 0; i < tNumEnableOn; i++)
		            {
		                EnableOn_VisualIDs[i] = tEnableOnArray[i].Value;
		            }
		        }
		        else
		        {
		            EnableOn_VisualIDs = new string[0];
		        }

		        tNode = pNode["DisableOn_VisualIDs"];
		        if (tNode != null && (tNode.Value != "null"))
		        {
		            JSONArray tEnableOnArray = tNode.AsArray;
		            int tNumEnableOn = tEnableOnArray.Count;
		            DisableOn_VisualIDs = new string[tNumEnableOn];
		            for (int i = 0; i < tNumEnableOn; i++)
		            {
		                DisableOn_VisualIDs[i] = tEnableOnArray[i].Value;
		            }
		        }
		        else
		        {
		            DisableOn_VisualIDs = new string[0];
		        }

		        // The same split as in ArtAsset: a raw string and a required list read
		        // independently.
		        ActiveIntervals = pNode["ActiveIntervals"].Value;

		        tPhaseArray = (JSONArray)pNode["ActiveIntervals_List"];
				ActiveIntervals_List = new string[tPhaseArray.Count];
		        for (int k = 0 ; k < tPhaseArray.Count ; k++)
		        {
		            ActiveIntervals_List[k] = tPhaseArray[k].Value;
		        }
		    }
		    #endregion
		}

        /// <summary>
        /// Top-level spec fields. The three size pairs and Flippable are always assigned by
        /// Deserialize; each collection below is left null when its key is missing or "null".
        /// </summary>
        public int[]                TextureSize_4x;
        public int[]                GridSize;
		public int[]                SnapSize;
		public bool                 Flippable;
        public Dictionary<string,WorldObjectArtSpec_TimesOfDay>     TimesOfDay;
        public Dictionary<string,WorldObjectArtSpec_TimeIntervals>  TimeIntervals;
		public WorldObjectArtSpec_ArtAsset[]                        ArtAssets;
		public WorldObjectArtSpec_PersonSortingOrder[]              PersonSortingOrders;
		public Dictionary<string,WorldObjectArtSpec_Markers>        FlippableMarkers;
		public Dictionary<string,int[][]>   					    GridTouchDetection;
		public WorldObjectArtSpec_CollisionCircles[]                CollisionCircles;
        public Dictionary<string,int[]>     						CollisionWallPoints;
        public WorldObjectArtSpec_CollisionWalls[]                  CollisionWalls;
        public WorldObjectArtSpec_Points[]                          Points;
        public WorldObjectArtSpec_Emitters[]                        Emitters;
        public WorldObjectArtSpec_Crossings[]                       Crossings;
        public WorldObjectArtSpec_Paths[]                           Paths;

        /// <summary>
        /// The collections are independent and read in a fixed order; none refers to another while
        /// loading.
        /// </summary>
        public override void Deserialize(JSONNode pNode)
        {
            JSONNode tNode = null;

            // TextureSize_4x, GridSize and SnapSize have no guard, and only elements 0 and 1 of
            // each are read.
            tNode = pNode["TextureSize_4x"];
            TextureSize_4x = new int[] { tNode[0].AsInt, tNode[1].AsInt };

            tNode = pNode["GridSize"];
            GridSize = new int[] { tNode[0].AsInt, tNode[1].AsInt };

            tNode = pNode["SnapSize"];
            SnapSize = new int[] { tNode[0].AsInt, tNode[1].AsInt };

            Flippable = pNode["Flippable"].AsBool;

            // Each named entry becomes its own object: {"Night": {"EarliestTime": "a",
            // "LatestTime": "b"}} gives TimesOfDay["Night"] holding "a" and "b".
            tNode = pNode["TimesOfDay"];
            if (tNode != null && (tNode.Value != "null"))
            {
                JSONClass tObj = (JSONClass)tNode;
                TimesOfDay = new Dictionary<string, WorldObjectArtSpec_TimesOfDay>(tObj.Count);
                foreach (KeyValuePair<string, JSONNode> tPair in tObj)
                {
                    // The new instance is added first and then looked up by the same key to fill
                    // it. Add throws ArgumentException if a key is already present.
                    TimesOfDay.Add(tPair.Key, new WorldObjectArtSpec_TimesOfDay());
                    TimesOfDay[tPair.Key].Deserialize(tPair.Value);
                }
            }

            tNode = pNode["TimeIntervals"];
            if (tNode != null && (tNode.Value != "null"))
            {
                JSONClass tObj = (JSONClass)tNode;
                TimeIntervals = new Dictionary<string, WorldObjectArtSpec_TimeIntervals>(tObj.Count);
                foreach (KeyValuePair<string, JSONNode> tPair in tObj)
                {
                    TimeIntervals.Add(tPair.Key, new WorldObjectArtSpec_TimeIntervals());
                    TimeIntervals[tPair.Key].Deserialize(tPair.Value);
                }
            }

            // Array collections keep JSON order, so index i in ArtAssets matches entry i in the
            // JSON.
            tNode = pNode["ArtAssets"];
            if (tNode != null && (tNode.Value != "null"))
            {
                JSONArray tArray = (JSONArray)tNode;
                ArtAssets = new WorldObjectArtSpec_ArtAsset[tArray.Count];
                for (int i = 0; i < tArray.Count; i++)
                {
                    ArtAssets[i] = new WorldObjectArtSpec_ArtAsset();
                    ArtAssets[i].Deserialize(tArray[i]);
                }
            }

            tNode = pNode["PersonSortingOrders"];
            if (tNode != null && (tNode.Value != "null"))
            {
                JSONArray tArray = (JSONArray)tNode;
                PersonSortingOrders = new WorldObjectArtSpec_PersonSortingOrder[tArray.Count];
                for (int i = 0; i < tArray.Count; i++)
                {
                    PersonSortingOrders[i] = new WorldObjectArtSpec_PersonSortingOrder();
                    PersonSortingOrders[i].Deserialize(tArray[i]);
                }
            }

            // This is filled like TimesOfDay, but each value becomes a Markers instance.
            tNode = pNode["FlippableMarkers"];
            if (tNode != null && (tNode.Value != "null"))
            {
                JSONClass tObj = (JSONClass)tNode;
                FlippableMarkers = new Dictionary<string, WorldObjectArtSpec_Markers>(tObj.Count);
                foreach (KeyValuePair<string, JSONNode> tPair in tObj)
                {
                    FlippableMarkers.Add(tPair.Key, new WorldObjectArtSpec_Markers());
                    FlippableMarkers[tPair.Key].Deserialize(tPair.Value);
                }
            }
            
            // Every key maps to a jagged array of pairs: {"A": [[1, 2], [3, 4]]} gives
            // GridTouchDetection["A"] = { {1, 2}, {3, 4} }. An empty inner list gives a
            // zero-length outer array for that key.
            tNode = pNode["GridTouchDetection"];
            if (tNode != null && (tNode.Value != "null"))
            {
            	JSONClass tObj = (JSONClass)tNode;
                GridTouchDetection = new Dictionary<string,int[][]>(tObj.Count);
                foreach (KeyValuePair<string, JSONNode> tPair in tObj)
                {
                	JSONArray tArray = (JSONArray)(tPair.Value);
                	GridTouchDetection.Add( tPair.Key, new int[tArray.Count][] );
                	for(int i=0; i < tArray.Count; ++i)
                	{
                    	// Each inner entry keeps only its first two ints, so [5, 6, 7] becomes {5,
                    	// 6}.
                    	GridTouchDetection[tPair.Key][i] = new int[] { tArray[i][0].AsInt, tArray[i][1].AsInt };
                	}
                }
            }

            tNode = pNode["CollisionCircles"];
            if (tNode != null && (tNode.Value != "null"))
            {
                JSONArray tArray = (JSONArray)tNode;
                CollisionCircles = new WorldObjectArtSpec_CollisionCircles[tArray.Count];
                for (int i = 0; i < tArray.Count; i++)
                {
                    CollisionCircles[i] = new WorldObjectArtSpec_CollisionCircles();
                    CollisionCircles[i].Deserialize(tArray[i]);
                }
            }

            // Each key maps directly to one pair: {"P1": [10, 20]} gives CollisionWallPoints["P1"]
            // = {10, 20}.
            tNode = pNode["CollisionWallPoints"];
            if (tNode != null && (tNode.Value != "null"))
            {
                JSONClass tObj = (JSONClass)tNode;
                CollisionWallPoints = new Dictionary<string, int[]>(tObj.Count);

                foreach (KeyValuePair<string, JSONNode> tPair in tObj)
                {
                    JSONArray tArray = (JSONArray)(tPair.Value);
                    CollisionWallPoints.Add(tPair.Key, new int[] {tArray[0].AsInt, tArray[1].AsInt});
                }
            }

            // The walls array is filled in JSON order, one CollisionWalls instance per entry.
            tNode = pNode["CollisionWalls"];
            if (tNode != null && (tNode.Value != "null"))
            {
                JSONArray tArray = (JSONArray)tNode;
                CollisionWalls = new WorldObjectArtSpec_CollisionWalls[tArray.Count];
                for (int i = 0; i < tArray.Count; i++)
                {
                    CollisionWalls[i] = new WorldObjectArtSpec_CollisionWalls();
                    CollisionWalls[i].Deserialize(tArray[i]);
                }
            }

            // Each point's own Deserialize can throw, for example on an unknown direction name.
            // When that happens the Points array is left partly filled, and the later collections
            // are not read.
            tNode = pNode["Points"];
            if (tNode != null && (tNode.Value != "null"))
            {
                JSONArray tArray = (JSONArray)tNode;
                Points = new WorldObjectArtSpec_Points[tArray.Count];
                for (int i = 0; i < tArray.Count; i++)
                {
                    Points[i] = new WorldObjectArtSpec_Points();
                    Points[i].Deserialize(tArray[i]);
                }
            }

            // Emitters are filled in JSON order, one instance per entry, like the other array
            // collections.
            tNode = pNode["Emitters"];
            if (tNode != null && (tNode.Value != "null"))
            {
                JSONArray tArray = (JSONArray)tNode;
                Emitters = new WorldObjectArtSpec_Emitters[tArray.Count];
                for (int i = 0; i < tArray.Count; i++)
                {
                    Emitters[i] = new WorldObjectArtSpec_Emitters();
                    Emitters[i].Deserialize(tArray[i]);
                }
            }

            tNode = pNode["Crossings"];
            if (tNode != null && (tNode.Value != "null"))
            {
                JSONArray tArray = (JSONArray)tNode;
                Crossings = new WorldObjectArtSpec_Crossings[tArray.Count];
                for (int i = 0; i < tArray.Count; i++)
                {
                    Crossings[i] = new WorldObjectArtSpec_Crossings();
                    Crossings[i].Deserialize(tArray[i]);
                }
            }

            // Paths is the last collection read; like the others, it stays null when its key is
            // missing or "null".
            tNode = pNode["Paths"];
            if (tNode != null && (tNode.Value != "null"))
            {
                JSONArray tArray = (JSONArray)tNode;
                Paths = new WorldObjectArtSpec_Paths[tArray.Count];
                for (int i = 0; i < tArray.Count; i++)
                {
                    Paths[i] = new WorldObjectArtSpec_Paths();
                    Paths[i].Deserialize(tArray[i]);
                }
            }
        }
    }
}
