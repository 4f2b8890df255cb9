/*
 * Reads menu layout and text settings from SimpleJSON trees into plain objects for three screens:
 * a timed cargo shipment port, its send-away-early prompt, and a settings menu. Each class
 * overrides Deserialize(JSONNode) and fills its fields by creating a child object and passing it
 * the matching sub-node, so one call on the outermost object walks the whole tree from the top
 * down. The two port classes build per-context dictionaries by iterating JSON objects. The
 * settings class mixes entries it always reads with optional ones behind null guards. Values are
 * stored exactly as read; nothing is computed or validated beyond what the child Deserialize calls
 * do.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using SimpleJSON;


using RALREVAN.Util;

namespace RALREVAN.WB
{
	public partial class JSON_Menus_WB : JSON_BaseSimple
	{
		/// <summary>
		/// Port screen configuration split by context name. The TextKeysByContext entries are
		/// always read. The positioning map and Contexts are read only when their keys are present
		/// and not null.
		/// </summary>
		public class JSON_TimedCargoShipmentPort : JSON_BaseSimple
		{
			/// <summary>
			/// Maps a port context name to another context name, stored as plain strings. Stays
			/// null when the JSON key is missing or null.
			/// </summary>
			public Dictionary<string, string> PortContextToPositioningContext;
			/// <summary>
			/// Localisation keys for each context, built from the nested JSON_TextKeys type below.
			/// </summary>
			public Dictionary<string, JSON_TextKeys> TextKeysByContext;
			/// <summary>
			/// Full layout per context. Stays null when "Contexts" is missing or null, so readers
			/// must check it before use.
			/// </summary>
			public Dictionary<string, JSON_Config> Contexts;
			
			public JSON_TimedCargoShipmentPort()
				: base()
			{
			}
			
			/// <summary>
			/// Fills the three dictionaries in a fixed order. Each dictionary is replaced by a new
			/// instance, so calling this twice drops the earlier entries instead of merging them.
			/// </summary>
			public override void Deserialize(JSONNode pNode)
			{
				// Unlike the other two sections, this one has no null guard, so a well-formed file
				// must provide "TextKeysByContext" as an object.
				JSONClass lTextKeysNode = pNode["TextKeysByContext"].AsObject;
				// Sized from the JSON object's Count so the loop below adds without regrowing.
				TextKeysByContext = new Dictionary<string, JSON_TextKeys>(lTextKeysNode.Count);
				foreach (KeyValuePair<string, JSONNode> lPair in lTextKeysNode)
				{
					JSON_TextKeys lTextKeys = new JSON_TextKeys();
					lTextKeys.Deserialize(lPair.Value);
					// Add is used rather than the indexer, so a repeated key throws instead of
					// silently overwriting an entry.
					TextKeysByContext.Add(lPair.Key, lTextKeys);
				}
				
				JSONNode lPositioningNode = pNode["PortContextToPositioningContext"];
				// The guard rejects both a missing node and a literal null. When it fails, the
				// field keeps its default null rather than becoming an empty dictionary.
				if (lPositioningNode != null && lPositioningNode != "null")
				{
					JSONClass lPositioningObject = lPositioningNode.AsObject;
					PortContextToPositioningContext = new Dictionary<string, string>(lPositioningObject.Count);
					foreach (KeyValuePair<string, JSONNode> lPair in lPositioningObject)
					{
						// Stores each entry's string Value; entries are expected to be plain
						// strings, not nested objects.
						PortContextToPositioningContext.Add(lPair.Key, lPair.Value.Value);
					}
				}
				
				JSONNode lContextsNode = pNode["Contexts"];
				// Same guard as the positioning map. Without it, AsObject would run on a missing
				// or null node.
				if (lContextsNode != null && lContextsNode != "null")
				{
					JSONClass lContextsObject = lContextsNode.AsObject;
					Contexts = new Dictionary<string, JSON_Config>(lContextsObject.Count);
					foreach (KeyValuePair<string, JSONNode> lPair in lContextsObject)
					{
						// Each context gets its own JSON_Config instance, and its Deserialize
						// reads the menu, title and both shipment states from the entry's value.
						JSON_Config lConfig = new JSON_Config();
						lConfig.Deserialize(lPair.Value);
						Contexts.Add(lPair.Key, lConfig);
					}
				}
			}
			
			/// <summary>
			/// Localisation keys for one port context. Each key is read with GetString under the
			/// JSON name that matches the field.
			/// </summary>
			public class JSON_TextKeys : JSON_BaseSimple
			{
				public string Title;
				
				public string LeaveLabel;
				
				public string ArriveLabel;
				
				public string NextOrderLabel;
				
				public string CompleteShipmentLabel;
				
				public string AskForHelp;
				
				public JSON_TextKeys()
					: base()
				{
				}
				
				public override void Deserialize(JSONNode pNode)
				{
					// The six keys are independent, so their read order does not matter.
					Title = pNode.GetString("Title");
					LeaveLabel = pNode.GetString("LeaveLabel");
					ArriveLabel = pNode.GetString("ArriveLabel");
					NextOrderLabel = pNode.GetString("NextOrderLabel");
					CompleteShipmentLabel = pNode.GetString("CompleteShipmentLabel");
					AskForHelp = pNode.GetString("AskForHelp");
				}
			}
			
			/// <summary>
			/// Layout for one port context. It holds the menu frame, the title text, and separate
			/// sub-layouts for when a shipment can be loaded and when it cannot.
			/// </summary>
			public class JSON_Config : JSON_BaseSimple
			{
				public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
				
				public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Title;
				
				/// <summary>
				/// Layout used while a shipment is open for loading. It covers the leave-time text,
				/// the parcel grid, the selected parcel's detail panel, the ship button and the
				/// reward grid.
				/// </summary>
				public class JSON_AvailableShipment : JSON_BaseSimple
				{
					public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_LeaveTimeLabel;
					
					public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_LeaveTime;
					
					public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_CompleteShipmentLabel;
					
					/// <summary>
					/// Placement of the parcel buttons and their overlay texts. Values are kept
					/// exactly as read; the positions are not computed from one another here.
					/// </summary>
					public class JSON_ParcelView : JSON_BaseSimple
					{
						/// <summary>
						/// Together with Step_Parcels and MaxInRow, this stores the raw inputs for
						/// laying out parcels.
						/// </summary>
						public ScreenVector2 Pos_First_Parcel;
						
						public ScreenVector2 Step_Parcels;
						
						public ScreenVector2 Size_Button;
						
						public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_QuantityText;
						
						/// <summary>
						/// Each Offset_ field is paired with the text config declared just above
						/// it.
						/// </summary>
						public ScreenVector2 Offset_QuantityText;
						
						public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_FilledText;
						
						public ScreenVector2 Offset_FilledText;
						
						public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_HelpRequestedText;
						
						public ScreenVector2 Offset_HelpRequestedText;
						
						/// <summary>
						/// Read with AsInt, so the JSON may hold it as a number or a numeric
						/// string.
						/// </summary>
						public int MaxInRow;
						
						public JSON_ParcelView()
							: base()
						{
						}
						
						/// <summary>
						/// Every field except MaxInRow is read through GetObject&lt;T&gt;. Any
						/// handling of a missing key depends on that helper, not on this method.
						/// </summary>
						public override void Deserialize(JSONNode pNode)
						{
							Pos_First_Parcel = pNode.GetObject<ScreenVector2>("Pos_First_Parcel");
							Step_Parcels = pNode.GetObject<ScreenVector2>("Step_Parcels");
							Size_Button = pNode.GetObject<ScreenVector2>("Size_Button");
							TextConfig_QuantityText = pNode.GetObject<RALREVAN.TK2D.RALREVANText.JSON_TextConfig>("TextConfig_QuantityText");
							Offset_QuantityText = pNode.GetObject<ScreenVector2>("Offset_QuantityText");
							TextConfig_FilledText = pNode.GetObject<RALREVAN.TK2D.RALREVANText.JSON_TextConfig>("TextConfig_FilledText");
							Offset_FilledText = pNode.GetObject<ScreenVector2>("Offset_FilledText");
							TextConfig_HelpRequestedText = pNode.GetObject<RALREVAN.TK2D.RALREVANText.JSON_TextConfig>("TextConfig_HelpRequestedText");
							Offset_HelpRequestedText = pNode.GetObject<ScreenVector2>("Offset_HelpRequestedText");
							MaxInRow = pNode["MaxInRow"].AsInt;
						}
					}
					
					public JSON_ParcelView ParcelView;
					
					/// <summary>
					/// Detail panel for one selected parcel. It includes the background, the
					/// resource icon, fill and ask-for-help buttons with normal and pressed
					/// sprites, and two resource grids.
					/// </summary>
					public class JSON_ParcelDetailsView : JSON_BaseSimple
					{
						public string Asset_Background;
						
						public ScreenVector2 Pos_Background;
						
						public ScreenVector2 Pos_ResourceIcon;
						
						public string Asset_Button_FillParcel_Normal;
						
						public string Asset_Button_FillParcel_Pressed;
						
						public ScreenVector2 Pos_Button_FillParcel;
						
						public string Asset_Button_AskForHelp_Normal;
						
						public string Asset_Button_AskForHelp_Pressed;
						
						public ScreenVector2 Pos_Button_AskForHelp;
						
						public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Button_AskForHelp;
						
						public RALREVAN.TK2D.JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid_Reward;
						
						public RALREVAN.TK2D.JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid_RequiredResource;
						
						public JSON_ParcelDetailsView()
							: base()
						{
						}
						
						public override void Deserialize(JSONNode pNode)
						{
							// Sprite names are taken through SimpleJSON's implicit string
							// conversion of the node.
							Asset_Background = pNode["Asset_Background"];
							// Each position is created first and then handed its sub-node. The
							// field is therefore never null afterwards, whatever the sub-node
							// holds.
							Pos_Background = new ScreenVector2();
							Pos_Background.Deserialize(pNode["Pos_Background"]);
							Pos_ResourceIcon = new ScreenVector2();
							Pos_ResourceIcon.Deserialize(pNode["Pos_ResourceIcon"]);
							Asset_Button_FillParcel_Normal = pNode["Asset_Button_FillParcel_Normal"];
							Asset_Button_FillParcel_Pressed = pNode["Asset_Button_FillParcel_Pressed"];
							Pos_Button_FillParcel = new ScreenVector2();
							Pos_Button_FillParcel.Deserialize(pNode["Pos_Button_FillParcel"]);
							Asset_Button_AskForHelp_Normal = pNode["Asset_Button_AskForHelp_Normal"];
							Asset_Button_AskForHelp_Pressed = pNode["Asset_Button_AskForHelp_Pressed"];
							Pos_Button_AskForHelp = new ScreenVector2();
							Pos_Button_AskForHelp.Deserialize(pNode["Pos_Button_AskForHelp"]);
							// This text config uses GetObject, while the neighbouring fields use
							// the create-then-Deserialize pattern.
							TextConfig_Button_AskForHelp = pNode.GetObject<RALREVAN.TK2D.RALREVANText.JSON_TextConfig>("TextConfig_Button_AskForHelp");
							// Reward and required-resource grids are separate instances, read from
							// separate keys.
							ResourceGrid_Reward = new RALREVAN.TK2D.JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid();
							ResourceGrid_Reward.Deserialize(pNode["ResourceGrid_Reward"]);
							ResourceGrid_RequiredResource = new RALREVAN.TK2D.JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid();
							ResourceGrid_RequiredResource.Deserialize(pNode["ResourceGrid_RequiredResource"]);
						}
					}
					
					public JSON_ParcelDetailsView ParcelDetailsView;
					
					public string Asset_Button_ShipShipment_Normal;
					
					public string Asset_Button_ShipShipment_Pressed;
					
					public ScreenVector2 Pos_Button_ShipShipment;
					
					/// <summary>
					/// This reward grid belongs to the shipment as a whole and is separate from the
					/// one in ParcelDetailsView.
					/// </summary>
					public RALREVAN.TK2D.JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid ResourceGrid_Reward;
					
					public JSON_AvailableShipment()
						: base()
					{
					}
					
					/// <summary>
					/// Reads every sub-section unconditionally. Each nested object is created
					/// before its node is read, so ParcelView and ParcelDetailsView are always
					/// non-null after this call.
					/// </summary>
					public override void Deserialize(JSONNode pNode)
					{
						TextConfig_LeaveTimeLabel = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig();
						TextConfig_LeaveTimeLabel.Deserialize(pNode["TextConfig_LeaveTimeLabel"]);
						TextConfig_LeaveTime = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig();
						TextConfig_LeaveTime.Deserialize(pNode["TextConfig_LeaveTime"]);
						TextConfig_CompleteShipmentLabel = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig();
						TextConfig_CompleteShipmentLabel.Deserialize(pNode["TextConfig_CompleteShipmentLabel"]);
						ParcelView = new JSON_ParcelView();
						ParcelView.Deserialize(pNode["ParcelView"]);
						ParcelDetailsView = new JSON_ParcelDetailsView();
						ParcelDetailsView.Deserialize(pNode["ParcelDetailsView"]);
						Asset_Button_ShipShipment_Normal = pNode["Asset_Button_ShipShipment_Normal"];
						Asset_Button_ShipShipment_Pressed = pNode["Asset_Button_ShipShipment_Pressed"];
						Pos_Button_ShipShipment = new ScreenVector2();
						Pos_Button_ShipShipment.Deserialize(pNode["Pos_Button_ShipShipment"]);
						ResourceGrid_Reward = new RALREVAN.TK2D.JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid();
						ResourceGrid_Reward.Deserialize(pNode["ResourceGrid_Reward"]);
					}
				}
				
				public JSON_AvailableShipment AvailableShipment;
				
				/// <summary>
				/// Layout used while no shipment is open for loading. It covers the arrival-time
				/// texts, the upcoming-parcels strip and the button that hurries availability.
				/// </summary>
				public class JSON_UnavailableShipment : JSON_BaseSimple
				{
					public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_ArriveTimeLabel;
					
					public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_ArriveTime;
					
					public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_NextOrderLabel;
					
					public string Asset_UpcomingParcelsBackground;
					
					public ScreenVector2 Pos_UpcomingParcelsBackground;
					
					public string Asset_Button_HurryShipmentAvailability_Normal;
					
					public string Asset_Button_HurryShipmentAvailability_Pressed;
					
					public ScreenVector2 Pos_Button_HurryShipmentAvailability;
					
					/// <summary>
					/// Start point and step for the upcoming-parcel row, stored as read.
					/// </summary>
					public ScreenVector2 Pos_First_UpcomingParcel;
					
					public ScreenVector2 Step_UpcomingParcels;
					
					public JSON_UnavailableShipment()
						: base()
					{
					}
					
					/// <summary>
					/// All fields are read unconditionally with the create-then-Deserialize
					/// pattern, so none is left null.
					/// </summary>
					public override void Deserialize(JSONNode pNode)
					{
						TextConfig_ArriveTimeLabel = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig();
						TextConfig_ArriveTimeLabel.Deserialize(pNode["TextConfig_ArriveTimeLabel"]);
						TextConfig_ArriveTime = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig();
						TextConfig_ArriveTime.Deserialize(pNode["TextConfig_ArriveTime"]);
						TextConfig_NextOrderLabel = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig();
						TextConfig_NextOrderLabel.Deserialize(pNode["TextConfig_NextOrderLabel"]);
						Asset_UpcomingParcelsBackground = pNode["Asset_UpcomingParcelsBackground"];
						Pos_UpcomingParcelsBackground = new ScreenVector2();
						Pos_UpcomingParcelsBackground.Deserialize(pNode["Pos_UpcomingParcelsBackground"]);
						Asset_Button_HurryShipmentAvailability_Normal = pNode["Asset_Button_HurryShipmentAvailability_Normal"];
						Asset_Button_HurryShipmentAvailability_Pressed = pNode["Asset_Button_HurryShipmentAvailability_Pressed"];
						Pos_Button_HurryShipmentAvailability = new ScreenVector2();
						Pos_Button_HurryShipmentAvailability.Deserialize(pNode["Pos_Button_HurryShipmentAvailability"]);
						Pos_First_UpcomingParcel = new ScreenVector2();
						Pos_First_UpcomingParcel.Deserialize(pNode["Pos_First_UpcomingParcel"]);
						Step_UpcomingParcels = new ScreenVector2();
						Step_UpcomingParcels.Deserialize(pNode["Step_UpcomingParcels"]);
					}
				}
				
				public JSON_UnavailableShipment UnavailableShipment;
				
				public JSON_Config()
					: base()
				{
				}
				
				/// <summary>
				/// Builds the menu frame, the title text and both shipment-state layouts from their
				/// own child nodes. Both states are always present after this call.
				/// </summary>
				public override void Deserialize(JSONNode pNode)
				{
					MenuConfig = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig();
					MenuConfig.Deserialize(pNode["MenuConfig"]);
					TextConfig_Title = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig();
					TextConfig_Title.Deserialize(pNode["TextConfig_Title"]);
					AvailableShipment = new JSON_AvailableShipment();
					AvailableShipment.Deserialize(pNode["AvailableShipment"]);
					UnavailableShipment = new JSON_UnavailableShipment();
					UnavailableShipment.Deserialize(pNode["UnavailableShipment"]);
				}
			}
		}
		
		/// <summary>
		/// Configuration for the prompt that asks whether to send a shipment away early. Its
		/// Deserialize follows the same three-section shape as the port class.
		/// </summary>
		public class JSON_TimedCargoShipmentPort_SendAwayEarly : JSON_BaseSimple
		{
			/// <summary>
			/// Declared before the positioning map here, unlike the port class. Field order has no
			/// effect on reading.
			/// </summary>
			public Dictionary<string, JSON_TextKeys> TextKeysByContext;
			public Dictionary<string, string> PortContextToPositioningContext;
			public Dictionary<string, JSON_Config> Contexts;
			
			public JSON_TimedCargoShipmentPort_SendAwayEarly()
				: base()
			{
			}
			
			/// <summary>
			/// Same logic as the port class: the text keys are read without a guard, and the other
			/// two sections are read only when present and not null.
			/// </summary>
			public override void Deserialize(JSONNode pNode)
			{
				JSONClass lTextKeysNode = pNode["TextKeysByContext"].AsObject;
				TextKeysByContext = new Dictionary<string, JSON_TextKeys>(lTextKeysNode.Count);
				foreach (KeyValuePair<string, JSONNode> lPair in lTextKeysNode)
				{
					JSON_TextKeys lTextKeys = new JSON_TextKeys();
					lTextKeys.Deserialize(lPair.Value);
					TextKeysByContext.Add(lPair.Key, lTextKeys);
				}
				
				JSONNode lPositioningNode = pNode["PortContextToPositioningContext"];
				if (lPositioningNode != null && lPositioningNode != "null")
				{
					JSONClass lPositioningObject = lPositioningNode.AsObject;
					PortContextToPositioningContext = new Dictionary<string, string>(lPositioningObject.Count);
					foreach (KeyValuePair<string, JSONNode> lPair in lPositioningObject)
					{
						PortContextToPositioningContext.Add(lPair.Key, lPair.Value.Value);
					}
				}
				
				JSONNode lContextsNode = pNode["Contexts"];
				if (lContextsNode != null && lContextsNode != "null")
				{
					JSONClass lContextsObject = lContextsNode.AsObject;
					Contexts = new Dictionary<string, JSON_Config>(lContextsObject.Count);
					foreach (KeyValuePair<string, JSONNode> lPair in lContextsObject)
					{
						// JSON_Config here resolves to this class's own nested type, not to the
						// one in JSON_TimedCargoShipmentPort, because C# looks up nested names
						// from the innermost enclosing class outward.
						JSON_Config lConfig = new JSON_Config();
						lConfig.Deserialize(lPair.Value);
						Contexts.Add(lPair.Key, lConfig);
					}
				}
			}
			
			/// <summary>
			/// Only a title and a description key. This is distinct from the six-key JSON_TextKeys
			/// of the port class.
			/// </summary>
			public class JSON_TextKeys : JSON_BaseSimple
			{
				public string Title;
				
				public string Description;
				
				public JSON_TextKeys()
					: base()
				{
				}
				
				public override void Deserialize(JSONNode pNode)
				{
					Title = pNode.GetString("Title");
					Description = pNode.GetString("Description");
				}
			}
			
			/// <summary>
			/// Prompt layout with two choice buttons, each given as a normal sprite, a pressed
			/// sprite and a position.
			/// </summary>
			public class JSON_Config : JSON_BaseSimple
			{
				public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
				
				public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Title;
				
				public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Description;
				
				public string Asset_Button_SendAwayNow_Normal;
				
				public string Asset_Button_SendAwayNow_Pressed;
				
				public ScreenVector2 Pos_Button_SendAwayNow;
				
				public string Asset_Button_NoKeepLoading_Normal;
				
				public string Asset_Button_NoKeepLoading_Pressed;
				
				public ScreenVector2 Pos_Button_NoKeepLoading;
				
				public JSON_Config()
					: base()
				{
				}
				
				/// <summary>
				/// Every field is read unconditionally, so the prompt's JSON must supply all of
				/// them.
				/// </summary>
				public override void Deserialize(JSONNode pNode)
				{
					MenuConfig = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig();
					MenuConfig.Deserialize(pNode["MenuConfig"]);
					TextConfig_Title = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig();
					TextConfig_Title.Deserialize(pNode["TextConfig_Title"]);
					TextConfig_Description = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig();
					TextConfig_Description.Deserialize(pNode["TextConfig_Description"]);
					Asset_Button_SendAwayNow_Normal = pNode["Asset_Button_SendAwayNow_Normal"];
					Asset_Button_SendAwayNow_Pressed = pNode["Asset_Button_SendAwayNow_Pressed"];
					Pos_Button_SendAwayNow = new ScreenVector2();
					Pos_Button_SendAwayNow.Deserialize(pNode["Pos_Button_SendAwayNow"]);
					Asset_Button_NoKeepLoading_Normal = pNode["Asset_Button_NoKeepLoading_Normal"];
					Asset_Button_NoKeepLoading_Pressed = pNode["Asset_Button_NoKeepLoading_Pressed"];
					Pos_Button_NoKeepLoading = new ScreenVector2();
					Pos_Button_NoKeepLoading.Deserialize(pNode["Pos_Button_NoKeepLoading"]);
				}
			}
		}
		
		/// <summary>
		/// Settings menu configuration. The title, close control and change-name button are always
		/// read. The advanced, help, about, world-recovery, message-board and slider entries may be
		/// absent and then stay null.
		/// </summary>
		public class JSON_Settings : JSON_BaseSimple
		{
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig;
			
			public string Asset_TitleBackground;
			
			public ScreenVector2 Pos_TitleBackground;
			
			public ScreenVector2 Size_TitleBackground;
			
			/// <summary>
			/// Parsed from its name in the JSON with Enum.Parse, so the text must exactly match a
			/// tk2dBaseSprite.Anchor member.
			/// </summary>
			public tk2dBaseSprite.Anchor Anchor_TitleBackground;
			
			public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_Title;
			
			public string TextKey_Title;
			
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Close;
			
			/// <summary>
			/// The close overlay has its own position, anchor and sprite, in addition to the close
			/// button config above.
			/// </summary>
			public ScreenVector2 Pos_Overlay_Close;
			
			public tk2dBaseSprite.Anchor AnchorInBackground_Overlay_Close;
			
			public string Asset_Overlay_Close;
			
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_ChangeName;
			
			public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_ChangeNameButton;

			public string TextKey_ChangeNameButton;

			/// <summary>
			/// Optional. It stays null when the JSON omits it, so code that builds the menu must
			/// check it before use.
			/// </summary>
			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Advanced;

			public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_AdvancedButton;
			
			public string TextKey_AdvancedButton;

			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Help;

			public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_HelpButton;
			
			public string TextKey_HelpButton;

			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_About;

			public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_AboutButton;
			
			public string TextKey_AboutButton;

			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_WorldRecovery;
			
			public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_WorldRecoveryButton;
			
			public string TextKey_WorldRecoveryButton;

			public RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_MessageBoard;
			
			public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_MessageBoardButton;
			
			public string TextKey_MessageBoardButton;

			public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_SoundSlider;
			
			public string TextKey_SoundSlider;
			
			public RALREVAN.TK2D.RALREVANText.JSON_TextConfig TextConfig_MusicSlider;
			
			public string TextKey_MusicSlider;
			
			/// <summary>
			/// The sound and music slider configs are optional and are read only when present.
			/// </summary>
			public RALREVAN.TK2D.SliderBar.ConfigData SliderConfig_Sound;

			public RALREVAN.TK2D.SliderBar.ConfigData SliderConfig_Music;
			
			public JSON_Settings()
				: base()
			{

			}
			
			/// <summary>
			/// Reads in a different order from the field declarations; each read depends only on
			/// its own key.
			/// </summary>
			public override void Deserialize(JSONNode pNode)
			{
				MenuConfig = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig();
				MenuConfig.Deserialize(pNode["MenuConfig"]);
				TextConfig_Title = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig();
				TextConfig_Title.Deserialize(pNode["TextConfig_Title"]);
				TextKey_Title = pNode["TextKey_Title"];
				Asset_TitleBackground = pNode["Asset_TitleBackground"];
				Pos_TitleBackground = new ScreenVector2();
				Pos_TitleBackground.Deserialize(pNode["Pos_TitleBackground"]);
				Size_TitleBackground = new ScreenVector2();
				Size_TitleBackground.Deserialize(pNode["Size_TitleBackground"]);
				// Enum.Parse throws an ArgumentException for an empty or unknown name. A missing
				// anchor key therefore stops the whole settings load instead of falling back to a
				// default.
				Anchor_TitleBackground = (tk2dBaseSprite.Anchor)Enum.Parse(typeof(tk2dBaseSprite.Anchor), pNode["Anchor_TitleBackground"].Value);
				ButtonConfig_Close = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig();
				ButtonConfig_Close.Deserialize(pNode["ButtonConfig_Close"]);
				Pos_Overlay_Close = new ScreenVector2();
				Pos_Overlay_Close.Deserialize(pNode["Pos_Overlay_Close"]);
				AnchorInBackground_Overlay_Close = (tk2dBaseSprite.Anchor)Enum.Parse(typeof(tk2dBaseSprite.Anchor), pNode["AnchorInBackground_Overlay_Close"].Value);
				Asset_Overlay_Close = pNode["Asset_Overlay_Close"];

                // The change-name button and its text are required, like the title section, and
                // are read without guards.
                ButtonConfig_ChangeName = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig();
				ButtonConfig_ChangeName.Deserialize(pNode["ButtonConfig_ChangeName"]);
                TextConfig_ChangeNameButton = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig();
                TextConfig_ChangeNameButton.Deserialize(pNode["TextConfig_ChangeNameButton"]);
                TextKey_ChangeNameButton = pNode["TextKey_ChangeNameButton"];

                // Reused for each optional entry so the null check and the later read use the same
                // node.
                JSONNode lConfigNode;

                lConfigNode = pNode["ButtonConfig_Advanced"];
                // Only a node that exists and is not null creates the button config. Otherwise
                // ButtonConfig_Advanced keeps its previous value, which is null on a fresh object.
                if (lConfigNode != null && lConfigNode != "null")
                {
                    ButtonConfig_Advanced = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig();
                    ButtonConfig_Advanced.Deserialize(lConfigNode);
                }

                lConfigNode = pNode["TextConfig_AdvancedButton"];
                if (lConfigNode != null && lConfigNode != "null")
                {
                    TextConfig_AdvancedButton = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig();
                    TextConfig_AdvancedButton.Deserialize(lConfigNode);
                }

				// The text key is read even when the button config is absent, so the key and the
				// config can be present independently.
				TextKey_AdvancedButton = pNode["TextKey_AdvancedButton"];

                lConfigNode = pNode["ButtonConfig_Help"];
                if (lConfigNode != null && lConfigNode != "null")
                {
                    ButtonConfig_Help = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig();
                    // Indexes pNode again with the same key as the guard, which gives the same
                    // node as lConfigNode.
                    ButtonConfig_Help.Deserialize(pNode["ButtonConfig_Help"]);
                }

                lConfigNode = pNode["TextConfig_HelpButton"];
                if (lConfigNode != null && lConfigNode != "null")
                {
                    TextConfig_HelpButton = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig();
                    TextConfig_HelpButton.Deserialize(lConfigNode);
                }

				TextKey_HelpButton = pNode["TextKey_HelpButton"];

                lConfigNode = pNode["ButtonConfig_About"];
                if (lConfigNode != null && lConfigNode != "null")
                {
                    ButtonConfig_About = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig();
                    ButtonConfig_About.Deserialize(pNode["ButtonConfig_About"]);
                }

                lConfigNode = pNode["TextConfig_AboutButton"];
                if (lConfigNode != null && lConfigNode != "null")
                {
                    TextConfig_AboutButton = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig();
                    TextConfig_AboutButton.Deserialize(lConfigNode);
                }

				TextKey_AboutButton = pNode["TextKey_AboutButton"];

				// GetObject_Optional replaces the explicit guard used for the other optional
				// buttons; how it treats a missing key is defined by that helper.
				ButtonConfig_WorldRecovery = pNode.GetObject_Optional<RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig>("ButtonConfig_WorldRecovery");
				TextConfig_WorldRecoveryButton = pNode.GetObject_Optional<RALREVAN.TK2D.RALREVANText.JSON_TextConfig>("TextConfig_WorldRecoveryButton");
				// Read the same way as the other text keys, whether or not the two configs above
				// were found.
				TextKey_WorldRecoveryButton = pNode["TextKey_WorldRecoveryButton"];


                lConfigNode = pNode["ButtonConfig_MessageBoard"];
                if (lConfigNode != null && lConfigNode != "null")
                {
                    ButtonConfig_MessageBoard = new RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig();
                    ButtonConfig_MessageBoard.Deserialize(pNode["ButtonConfig_MessageBoard"]);
                }

                lConfigNode = pNode["TextConfig_MessageBoardButton"];
                if (lConfigNode != null && lConfigNode != "null")
                {
                    TextConfig_MessageBoardButton = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig();
                    TextConfig_MessageBoardButton.Deserialize(lConfigNode);
                }

				TextKey_MessageBoardButton = pNode["TextKey_MessageBoardButton"];

                // The slider text configs use the same guard, so either slider label may be left
                // out of the JSON.
                lConfigNode = pNode["TextConfig_SoundSlider"];
                if (lConfigNode != null && lConfigNode != "null")
                {
                    TextConfig_SoundSlider = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig();
                    TextConfig_SoundSlider.Deserialize(lConfigNode);
                }

                TextKey_SoundSlider = pNode["TextKey_SoundSlider"];

                lConfigNode = pNode["TextConfig_MusicSlider"];
                if (lConfigNode != null && lConfigNode != "null")
                {
                    TextConfig_MusicSlider = new RALREVAN.TK2D.RALREVANText.JSON_TextConfig();
                    TextConfig_MusicSlider.Deserialize(lConfigNode);
                }

                TextKey_MusicSlider = pNode["TextKey_MusicSlider"];

                // Slider ConfigData is built only when its node exists. Code that reads
                // SliderConfig_Sound or SliderConfig_Music must handle null.
                lConfigNode = pNode["SliderConfig_Sound"];
                if (lConfigNode != null && lConfigNode != "null")
                {
                    SliderConfig_Sound = new RALREVAN.TK2D.SliderBar.ConfigData();
                    SliderConfig_Sound.Deserialize(pNode["SliderConfig_Sound"]);
                }

                lConfigNode = pNode["SliderConfig_Music"];
                if (lConfigNode != null && lConfigNode != "null")
                {
                    SliderConfig_Music = new RALREVAN.TK2D.SliderBar.ConfigData();
                    SliderConfig_Music.Deserialize(pNode["SliderConfig_Music"]);
                }
			}
		}
	}
}
