/*
 * Adds game-specific debug console commands. ExecuteCommand lowercases the first token and runs a
 * matching game command: shutdown, forced board rolls, level up, order logging, goods listings or
 * simulations. It then always passes the same tokens to the base command line and returns the base
 * result. Arguments are read by fixed position, so a missing argument throws
 * IndexOutOfRangeException and a non-numeric one throws FormatException from the parse calls.
 */
using Dalvatia;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.Util;
using RALREVAN.WB;
using RALREVAN.WB2D;
using System;
using System.Collections.Generic;
using UnityEngine;
using DebugCommandHandler = RALREVAN.WB.DebugCommandHandler;

namespace Game
{
	public class CommandLine : RALREVAN.WB.CommandLine
	{
		private static CommandLine s_instance;

		public static CommandLine Get
		{
			get
			{
				return CommandLine.s_instance;
			}
		}

		public CommandLine()
		{
			CommandLine.s_instance = this;
		}

		~CommandLine()
		{
			// Clears the static reference only while it still points at this instance.
			if (ReferenceEquals(CommandLine.s_instance, this)) CommandLine.s_instance = null;
		}

		protected override bool ExecuteCommand(string[] ary_strTokens)
		{
			if (ary_strTokens.Length > 0)
			{
				// Only the command name is lowercased. Sub-arguments such as "etpt", "level",
				// "summary" and "live" must be typed in lower case, while "force" is lowercased
				// before it is compared.
				string strCommand = ary_strTokens[0].ToLower();
				switch (strCommand)
				{
				case "shutdown":
					GameLogic.Get.ShutdownWorld(true);
					break;
				case "abbreviatenumber":
					this.TestAbbreviateNumber(long.Parse(ary_strTokens[1]));
					break;
				case "board":
					if (ary_strTokens[1].ToLower() == "force")
					{
						List<string> lst_strForceRollTokens = new List<string>(ary_strTokens);
						// Removing index 0 twice drops "board" and "force", so only the roll
						// arguments are forwarded: "board force 3 4" passes ["3","4"].
						lst_strForceRollTokens.RemoveAt(0);
						lst_strForceRollTokens.RemoveAt(0);
						BoardGamePresentation.Get.Debug_ForceRoll(lst_strForceRollTokens.ToArray());
					}
					break;
				case "levelup":
					DebugCommandHandler.Get.HandleLevelUp(int.Parse(ary_strTokens[1]));
					break;
				case "orders":
				{
					int iPositionID = int.Parse(ary_strTokens[1]);
					int iRow = int.Parse(ary_strTokens[2]);
					int iColor = int.Parse(ary_strTokens[3]);
					int iHouse = int.Parse(ary_strTokens[4]);
					int iColumn = int.Parse(ary_strTokens[5]);
					// The length check keeps ary_strTokens[6] from being read when only six tokens
					// were given.
					bool bSummary = ary_strTokens.Length >= 7 && ary_strTokens[6] == "summary";
					// Builds a house spec ID from color and house: color 2 and house 3 give
					// "R_House_C02_H03". The "0" is literal text, so color 12 gives
					// "R_House_C012".
					string strSpecID = string.Concat(new string[]
					{
						"R_House_C0",
						iColor.ToString(),
						"_H0",
						iHouse.ToString()
					});
					DebugCommandHandler.Get.LogOrdersForBuilding(iPositionID, iRow, strSpecID, iColumn, bSummary);
					break;
				}
				case "goods":
					if (ary_strTokens[1] == "etpt")
					{
						// Groups good IDs by estimated total production time in a
						// SortedDictionary, so the groups are then visited from shortest to
						// longest time. Water and Electricity are left out.
						SortedDictionary<int, List<string>> dct_iTime_to_lst_strGoodIDs = new SortedDictionary<int, List<string>>();
						using (List<string>.Enumerator pEnumerator_GoodIDs = ProductionPipelineManager.Get.GetProductionGoodIDs().GetEnumerator())
						{
							while (pEnumerator_GoodIDs.MoveNext())
							{
								string strGoodID = pEnumerator_GoodIDs.Current;
								if (!(strGoodID == "Water") && !(strGoodID == "Electricity"))
								{
									ProductionGoodSpec productionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(strGoodID);
									dct_iTime_to_lst_strGoodIDs.TryGetValueOrInsertAndReturnNew(productionGoodSpec.EstimatedTotalProductionTimeInSeconds).Add(strGoodID);
								}
							}
						}
						using (SortedDictionary<int, List<string>>.Enumerator pEnumerator_TimeGroups = dct_iTime_to_lst_strGoodIDs.GetEnumerator())
						{
							while (pEnumerator_TimeGroups.MoveNext())
							{
								KeyValuePair<int, List<string>> pTimeGroup = pEnumerator_TimeGroups.Current;
								using (List<string>.Enumerator pEnumerator_TimeGroupGoodIDs = pTimeGroup.Value.GetEnumerator())
								{
									while (pEnumerator_TimeGroupGoodIDs.MoveNext())
									{
										string strGoodID = pEnumerator_TimeGroupGoodIDs.Current;
										ProductionGoodSpec productionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(strGoodID);
										if (strGoodID == productionGoodSpec.TextKey_Name.LocalizeKey())
										{
										}
									}
								}
							}
						}
					}
					else if (ary_strTokens[1] == "level")
					{
						// Uses the same grouping as "etpt" but keyed by required level, so groups
						// are visited from the lowest level up.
						SortedDictionary<int, List<string>> dct_iLevel_to_lst_strGoodIDs = new SortedDictionary<int, List<string>>();
						using (List<string>.Enumerator pEnumerator_GoodIDs = ProductionPipelineManager.Get.GetProductionGoodIDs().GetEnumerator())
						{
							while (pEnumerator_GoodIDs.MoveNext())
							{
								string strGoodID = pEnumerator_GoodIDs.Current;
								if (!(strGoodID == "Water") && !(strGoodID == "Electricity"))
								{
									ProductionGoodSpec productionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(strGoodID);
									dct_iLevel_to_lst_strGoodIDs.TryGetValueOrInsertAndReturnNew(productionGoodSpec.LevelRequired).Add(strGoodID);
								}
							}
						}
						using (SortedDictionary<int, List<string>>.Enumerator pEnumerator_LevelGroups = dct_iLevel_to_lst_strGoodIDs.GetEnumerator())
						{
							while (pEnumerator_LevelGroups.MoveNext())
							{
								KeyValuePair<int, List<string>> pLevelGroup = pEnumerator_LevelGroups.Current;
								using (List<string>.Enumerator pEnumerator_LevelGroupGoodIDs = pLevelGroup.Value.GetEnumerator())
								{
									while (pEnumerator_LevelGroupGoodIDs.MoveNext())
									{
										string strGoodID = pEnumerator_LevelGroupGoodIDs.Current;
										ProductionGoodSpec productionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(strGoodID);
										if (strGoodID == productionGoodSpec.TextKey_Name.LocalizeKey())
										{
										}
									}
								}
							}
						}
					}
					break;
				case "simulate":
				{
					int iNumSimulations = int.Parse(ary_strTokens[1]);
					int iMaxLevel = int.Parse(ary_strTokens[2]);
					int iNumIterations = int.Parse(ary_strTokens[3]);
					bool bIncludeAnimations = false;
					// Animations are turned on only when there are exactly five tokens and the
					// fifth is "live". Any extra token turns them off.
					if (ary_strTokens.Length == 5)
					{
						bIncludeAnimations = (ary_strTokens[4] == "live");
					}
					SimulationManager.Get.StartSimulation(iNumSimulations, iMaxLevel, iNumIterations, bIncludeAnimations);
					break;
				}
				}
			}
			// Reached for every command, including those handled above, so the base class also
			// sees them.
			return base.ExecuteCommand(ary_strTokens);
		}

		private void TestAbbreviateNumber(long iNumber)
		{
			string abbreviatedNumber = Text.GetAbbreviatedNumber(iNumber);
		}
	}
}
