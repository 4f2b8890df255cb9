/*
 * Parses production presentation settings from JSON into a dictionary keyed by the names in the
 * ProductionPresentations object. Each entry reads toggleable visual groups, per-stage production
 * visuals, idle visuals, progress-keyed presentations and collection presentations. It also builds
 * two flat lists of visual names while reading. JSON_Presentation is shared by progress and
 * collection steps and holds animations, groups to show and hide, and a delay. Parsing runs
 * top-down: each level creates its children and then calls their Deserialize in turn.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.Util;
using SimpleJSON;

namespace RALREVAN.WB2D {
	public class JSON_ProductionPresentation_WB2D : JSON_BaseSimple {

		public Dictionary<string, JSON_ProductionPresentation> ProductionPresentations;

		//********************************************************
		public override void Deserialize(JSONNode pNode) {

			// Every collection is created anew on each call, here and in the nested Deserialize
			// methods, so a repeated call replaces earlier data.
			ProductionPresentations = new Dictionary<string, JSON_ProductionPresentation>();

			// The explicit casts here and below expect a JSON object or array under each named
			// key.
			JSONClass cls_ProductionPresentations = (JSONClass) pNode["ProductionPresentations"];
			foreach (KeyValuePair<string, JSONNode> kvp in cls_ProductionPresentations) {
				
				ProductionPresentations.Add(kvp.Key, new JSON_ProductionPresentation());
				ProductionPresentations[kvp.Key].Deserialize(kvp.Value);
			}
		}

		//********************************************************
		public class JSON_ProductionPresentation : JSON_BaseSimple {

			public Dictionary<string, List<string>> ToggleableVisuals;
			public List<List<string>> VisualsDuringProduction;
			public List<string> VisualsDuringIdle;
			public List<JSON_ProgressPresentation> ProgressPresentation;
			public List<JSON_Presentation> CollectionPresentation;

			/// <summary>
			/// Derived during Deserialize rather than read. AllVisuals joins all ToggleableVisuals
			/// lists in the order the object yields its keys and keeps duplicates, e.g.
			/// {"a":["x","y"],"b":["y"]} gives x, y, y. AllProductionVisuals flattens
			/// VisualsDuringProduction the same way. Idle visuals go into neither list.
			/// </summary>
			public List<string> AllVisuals;
			public List<string> AllProductionVisuals;
		
			//********************************************************
			public override void Deserialize(JSONNode pNode) {

				ToggleableVisuals = new Dictionary<string, List<string>>();
				AllProductionVisuals = new List<string>();
				AllVisuals = new List<string>();

				JSONClass cls_ToggleableVisuals = (JSONClass) pNode["ToggleableVisuals"];
				foreach (KeyValuePair<string, JSONNode> kvp in cls_ToggleableVisuals) {
					
					ToggleableVisuals.Add(kvp.Key, new List<string>());

					var arr_Visuals = (JSONArray) kvp.Value;
					for (int i = 0; i < arr_Visuals.Count; i++) {
						
						ToggleableVisuals[kvp.Key].Add(arr_Visuals[i].Value);
						AllVisuals.Add(arr_Visuals[i].Value);
					}
				}

				// Each inner array becomes one list, so VisualsDuringProduction[i] matches index i
				// of the outer JSON array.
				VisualsDuringProduction = new List<List<string>>();
				JSONArray arr_VisualsDuringProduction = (JSONArray)pNode["VisualsDuringProduction"];
				for (int i = 0; i < arr_VisualsDuringProduction.Count; i++) {
					
					VisualsDuringProduction.Add(new List<string>());

					var arr_Inner = (JSONArray) arr_VisualsDuringProduction[i];
					for (int j = 0; j < arr_Inner.Count; j++) {
						
						VisualsDuringProduction[i].Add(arr_Inner[j].Value);
						AllProductionVisuals.Add(arr_Inner[j].Value);
					}
				}

				VisualsDuringIdle = new List<string>();
				JSONArray arr_VisualsDuringIdle = (JSONArray)pNode["VisualsDuringIdle"];
				for (int i = 0; i < arr_VisualsDuringIdle.Count; i++) {
					
					VisualsDuringIdle.Add(arr_VisualsDuringIdle[i].Value);
				}

				// Progress steps keep their JSON order; nothing here sorts them by Progress.
				ProgressPresentation = new List<JSON_ProgressPresentation>();
				JSONArray arr_ProgressPresentation = (JSONArray)pNode["ProgressPresentation"];
				for (int i = 0; i < arr_ProgressPresentation.Count; i++) {
					
					ProgressPresentation.Add(new JSON_ProgressPresentation());
					ProgressPresentation[i].Deserialize(arr_ProgressPresentation[i]);
				}

				CollectionPresentation = new List<JSON_Presentation>();
				JSONArray arr_CollectionPresentation = (JSONArray)pNode["CollectionPresentation"];
				for (int i = 0; i < arr_CollectionPresentation.Count; i++) {
					
					CollectionPresentation.Add(new JSON_Presentation());
					CollectionPresentation[i].Deserialize(arr_CollectionPresentation[i]);
				}
			}

			//********************************************************
			public class JSON_Presentation : JSON_BaseSimple {

				public List<JSON_PresentationAnimation> Animations;
				public List<string> VisualGroups;
				public List<string> VisualGroupsToHide;
				public float Delay;
			
				//********************************************************
				public override void Deserialize(JSONNode pNode) {

					// Animations come through GetObjectList_Optional, while the two group arrays
					// below are cast and read directly.
					Animations = pNode.GetObjectList_Optional<JSON_PresentationAnimation>("Animations");

					VisualGroups = new List<string>();
					JSONArray arr_VisualGroups = (JSONArray)pNode["VisualGroups"];
					for (int i = 0; i < arr_VisualGroups.Count; i++) {
						
						VisualGroups.Add(arr_VisualGroups[i].Value);
					}

					VisualGroupsToHide = new List<string>();
					// The same local is reused for the hide list, but the two result lists stay
					// separate.
					arr_VisualGroups = (JSONArray)pNode["VisualGroupsToHide"];
					for (int i = 0; i < arr_VisualGroups.Count; i++) {
						
						VisualGroupsToHide.Add(arr_VisualGroups[i].Value);
					}

					Delay = pNode["Delay"].AsFloat;
				}

				public class @JSON_PresentationAnimation : JSON_BaseSimple {

					public string AnimationName;
					public bool Looping;
				
					public override void Deserialize(JSONNode pNode) {

						AnimationName = pNode["AnimationName"].Value;
						Looping = pNode["Looping"].AsBool;
					}
				}
			}

			//********************************************************
			public class @JSON_ProgressPresentation : JSON_BaseSimple {

				public float Progress;
				public List<JSON_Presentation> VisualPresentations;
			
				//********************************************************
				public override void Deserialize(JSONNode pNode) {

					// Progress is read as a float and paired with the presentations listed under
					// it, each parsed as a full JSON_Presentation.
					Progress = pNode["Progress"].AsFloat;

					VisualPresentations = new List<JSON_Presentation>();
					JSONArray arr_ProgressPresentation = (JSONArray)pNode["VisualPresentations"];
					for (int i = 0; i < arr_ProgressPresentation.Count; i++) {
						
						VisualPresentations.Add(new JSON_Presentation());
						VisualPresentations[i].Deserialize(arr_ProgressPresentation[i]);
					}
				}
			}
		}
	}
}
