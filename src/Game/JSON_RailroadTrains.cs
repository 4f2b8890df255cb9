/*
 * Reads railroad train tuning from a SimpleJSON node into a tree of plain objects: the global
 * motion numbers, a bounce animation config, named visual presentations and the rail paths. Each
 * nested class overrides Deserialize and reads only its own keys. It hands child nodes to the
 * child types either directly or through the GetObject and dictionary helpers, so one Deserialize
 * call on the root fills the whole tree. The objects share no state once loaded. Only the path
 * point flags get explicit fallbacks in this file.
 */
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.WB2D;
using RALREVAN.Util;
using SimpleJSON;
using RALREVAN;

namespace Game {
    public class JSON_RailroadTrains : JSON_BaseSimple {
        public int DefaultTrainAppear;
        public float Speed, MinSpeed, AccelerationTime, DecelerationTime;
        public JSON_Tuning_WB2D.JSON_AnimatedViewConfig BounceAnimationConfig;
        /// <summary>
        /// Keyed by the property names found under "Presentations"; each value is filled by
        /// JSON_TrainPresentation.Deserialize.
        /// </summary>
        public Dictionary<string, JSON_TrainPresentation> Presentations;
        public JSON_TrainPaths RailroadTrainPaths;


        #region Serialization / deserialization
        public override void Deserialize(JSONNode pNode) {
            DefaultTrainAppear = pNode.GetInt("DefaultTrainAppear");
            Speed = pNode.GetFloat("Speed");
            MinSpeed = pNode.GetFloat("MinSpeed");
            AccelerationTime = pNode.GetFloat("AccelerationTime");
            DecelerationTime = pNode.GetFloat("DecelerationTime");

            // Unlike most children, the bounce config is constructed here and then fed its node,
            // rather than being created by a GetObject helper; the constructor receives false.
            BounceAnimationConfig = new JSON_Tuning_WB2D.JSON_AnimatedViewConfig(false);
            BounceAnimationConfig.Deserialize(pNode["BounceAnimationConfig"]);

            Presentations = pNode.GetStringToObjectDictionary<JSON_TrainPresentation>("Presentations");
            // Created and filled directly from the "RailroadTrainPaths" node, the same way as the
            // bounce config.
            RailroadTrainPaths = new JSON_TrainPaths();
            RailroadTrainPaths.Deserialize(pNode["RailroadTrainPaths"]);
        }
        #endregion

        public class JSON_TrainPresentation : JSON_BaseSimple {
            public Dictionary<string, JSON_TrainPart> TrainParts;

            /// <summary>
            /// Seven separately named state presentations, each read from the key of the same name;
            /// they are not kept in a dictionary, so adding a state means adding both a field and a
            /// read line.
            /// </summary>
            public JSON_StatePresentation IdleState, FulfillOrderState,
                                          LeaveState, ReturnState, StoppingState,
                                          IdleReturnedState, CollectionState;

            #region Serialization / deserialization
            public override void Deserialize(JSONNode pNode) {
                TrainParts = pNode.GetStringToObjectDictionary<JSON_TrainPart>("TrainParts");

                IdleState = pNode.GetObject<JSON_StatePresentation>("IdleState");
                FulfillOrderState = pNode.GetObject<JSON_StatePresentation>("FulfillOrderState");
                LeaveState = pNode.GetObject<JSON_StatePresentation>("LeaveState");
                ReturnState = pNode.GetObject<JSON_StatePresentation>("ReturnState");
                StoppingState = pNode.GetObject<JSON_StatePresentation>("StoppingState");
                IdleReturnedState = pNode.GetObject<JSON_StatePresentation>("IdleReturnedState");
                CollectionState = pNode.GetObject<JSON_StatePresentation>("CollectionState");
            }
            #endregion

            /// <summary>
            /// Maps string names under "Assets" to ScreenString values.
            /// </summary>
            public class JSON_TrainPart : JSON_BaseSimple {
                public Dictionary<string, ScreenString> Assets;

                #region Serialization / deserialization
                public override void Deserialize(JSONNode pNode) {
                    Assets = pNode.GetStringToObjectDictionary<ScreenString>("Assets");
                }
                #endregion
            }

            public class JSON_StatePresentation : JSON_BaseSimple {
                /// <summary>
                /// Each string key maps to an array, so one key can carry several Animation/Looping
                /// entries, kept in JSON array order.
                /// </summary>
                public Dictionary<string, JSON_Animation[]> AssetAnimations;

                #region Serialization / deserialization
                public override void Deserialize(JSONNode pNode) {
                    AssetAnimations = pNode.GetStringToObjectArrayDictionary<JSON_Animation>("AssetAnimations");
                }
                #endregion

                public class JSON_Animation : JSON_BaseSimple {
                    public string Animation;
                    public bool Looping;

                    #region Serialization / deserialization
                    public override void Deserialize(JSONNode pNode) {
                        Animation = pNode.GetString("Animation");
                        Looping = pNode.GetBool("Looping");
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Holds the spawn point and, for each string key under "RailroadPathsForStates", one path
        /// definition.
        /// </summary>
        public class JSON_TrainPaths : JSON_BaseSimple {
            public JSON_TrainPathPoint SpawnPoint;
            public Dictionary<string, JSON_TrainPathForState> RailroadPathsForStates;

            #region Serialization / deserialization
            public override void Deserialize(JSONNode pNode) {
                SpawnPoint = pNode.GetObject<JSON_TrainPathPoint>("SpawnPoint");
                RailroadPathsForStates = pNode.GetStringToObjectDictionary<JSON_TrainPathForState>("RailroadPathsForStates");
            }
            #endregion

            public class JSON_TrainPathPoint : JSON_BaseSimple {
                /// <summary>
                /// Read from a JSON array by index; for example [3, 5] gives (3, 5), and elements
                /// past index 1 are ignored.
                /// </summary>
                public Vector2 GridPosition;
                public float SortingOrderValue;
                public bool ShouldAccelerate;
                public bool ShouldDecelerate;

                #region Serialization / deserialization
                public override void Deserialize(JSONNode pNode) {
                    // The raw nodes are fetched first because the two flags are optional and
                    // tested below, while GridPosition and SortingOrderValue are read
                    // unconditionally.
                    JSONArray l_vGridPos = pNode["GridPosition"].AsArray;

                    JSONNode l_NodeSortingOrderValue = pNode["SortingOrderValue"];
                    JSONNode l_NodeShouldAccelerate = pNode["ShouldAccelerate"];
                    JSONNode l_NodeShouldDecelerate = pNode["ShouldDecelerate"];

                    GridPosition = new Vector2(l_vGridPos[0].AsFloat, l_vGridPos[1].AsFloat);
                    SortingOrderValue = l_NodeSortingOrderValue.AsFloat;

                    // A flag counts as absent when its node compares equal to null or to the
                    // string "null"; it then falls back to false, the same result as an explicit
                    // false in the data.
                    if(l_NodeShouldAccelerate != null && l_NodeShouldAccelerate != "null") {
                        ShouldAccelerate = l_NodeShouldAccelerate.AsBool;
                    } else {
                        // default
                        ShouldAccelerate = false;
                    }

                    if(l_NodeShouldDecelerate != null && l_NodeShouldDecelerate != "null") {
                        ShouldDecelerate = l_NodeShouldDecelerate.AsBool;
                    } else {
                        // default
                        ShouldDecelerate = false;
                    }
                }
                #endregion
            }

            public class JSON_TrainPathForState : JSON_BaseSimple {
                /// <summary>
                /// Points are kept in JSON array order.
                /// </summary>
                public JSON_TrainPathPoint[] RailroadPath;
                /// <summary>
                /// Per-part grid offsets keyed by string, read as Vector2 values.
                /// </summary>
                public Dictionary<string, Vector2> SortingGridOffsetForTrainParts;

                #region Serialization / deserialization
                public override void Deserialize(JSONNode pNode) {
                    RailroadPath = pNode.GetObjectArray<JSON_TrainPathPoint>("RailroadPath");
                    SortingGridOffsetForTrainParts = pNode.GetStringToVector2Dictionary("SortingGridOffsetForTrainParts");
                }
                #endregion
            }
        }
    }
}
