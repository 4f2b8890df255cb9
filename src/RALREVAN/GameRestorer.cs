/*
 * Restores saved game state from protobuf atoms or from a binary file by passing each context's
 * bytes to the restore functions registered for that context, and applies save upgrades between
 * the stored upgrade version and the current one. Both entry points build a context-to-RestoreCode
 * dictionary and hand it to RestoreAndUpgradeSave. That method restores the upgrade-version
 * context alone first, runs pre-restore upgrades, restores the other contexts, then runs
 * PostRestoreGame and the post-restore upgrades. WriteToRestoreCode and ReadFromRestoreCode carry
 * the upgrade version and the per-platform save game version strings, which the two version checks
 * compare against the build's own versions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using Google.Protobuf.Collections;
using Google.Protobuf;
using RALREVAN.Util;

namespace RALREVAN
{	
	public class GameRestorer : GameComponent 
	{
		private static GameRestorer 	        s_instance 					= null;

		public GameRestorer()
		{
			s_instance = this;
		}

		public static GameRestorer Get { get { return s_instance; } }
		/// <summary>
		/// Atomically clears the slot, but only if it still holds this instance.
		/// </summary>
		~GameRestorer() { System.Threading.Interlocked.CompareExchange(ref s_instance, null, this); }

		/// <summary>
		/// Signature of the functions registered per context; WriteToRestoreCode and
		/// ReadFromRestoreCode both match it.
		/// </summary>
		public delegate void del_RestoreCode(IMessage pMessage , int iMode);

		private int m_iSaveUpgradeVersion;

		public int SaveUpgradeVersion { get { return m_iSaveUpgradeVersion; } }

		private bool m_bUpgradedSaveVersionDuringRestore = false;

		public bool UpgradedSaveVersionDuringRestore { get { return m_bUpgradedSaveVersionDuringRestore; } }

		/// <summary>
		/// Maps each context id to every function registered for it, and the restore pass calls
		/// them in registration order.
		/// </summary>
		private Dictionary<int, List<del_RestoreCode>> m_dct_iContext_to_lst_RestoreFuncs = new Dictionary<int, List<del_RestoreCode>>(ValueComparers.s_IntCompare);

		/// <summary>
		/// Platform to save game version string as last read from a save; ReadFromRestoreCode
		/// replaces its whole contents.
		/// </summary>
		private Dictionary<string, string> m_dct_Restored_strPlatform_to_strSaveGameVersion = new Dictionary<string, string>();

		public virtual void Initialize()
		{
			// Starts at the current JSON upgrade number, so a restore whose save has no
			// upgrade-version context runs no upgrade steps unless something else has changed this
			// value first.
			m_iSaveUpgradeVersion = JSONData.Get.SaveGame.UpgradeVersionNumber;		
		}

		public virtual IEnumerator RestoreGame(RepeatedField<GameStateAtom> gameStates)
		{			
			Dictionary<int, RestoreCode> dct_iContext_to_pRestoreCode = new Dictionary<int, RestoreCode>(ValueComparers.s_IntCompare);
			
			foreach(GameStateAtom pGameState in gameStates)
			{
				// Uses the indexer, so a repeated StateType keeps the last atom's data, and every
				// atom gets mode 0.
				dct_iContext_to_pRestoreCode[pGameState.StateType] = new RestoreCode(pGameState.StateData.ToByteArray(), 0);
			}	

			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RestoreAndUpgradeSave(dct_iContext_to_pRestoreCode)));
			
		}

		public virtual IEnumerator RestoreGameFromFile(int iRestoreCodeMode, string strFilePath, bool bFromEditor)
		{
			Dictionary<int, RestoreCode> dct_iContext_to_pRestoreCode = new Dictionary<int, RestoreCode>(ValueComparers.s_IntCompare);

			Stream pStream = null;

			if(bFromEditor)
			{
				pStream = File.OpenRead(strFilePath);
			}
				else
			{
				UnityEngine.Object pLoadedAsset = Resources.Load(strFilePath);
				TextAsset pTextAsset = pLoadedAsset as TextAsset;

				pStream = new MemoryStream(pTextAsset.bytes);
			}
			
			// The file is a sequence of records: a 4-byte context id, a 4-byte length, then that
			// many bytes. Both integers are read with BitConverter in the running machine's byte
			// order. For example, a record with length 10 takes 18 bytes off the remaining count.
			int iNumBytesInStream = (int) pStream.Length;

            while (iNumBytesInStream > 0)
			{
				byte[] bytesContext = new byte[4];
				pStream.Read(bytesContext, 0, 4);
				iNumBytesInStream -= 4;
				int iContext = BitConverter.ToInt32(bytesContext, 0);

				byte[] bytesCodeLength = new byte[4];
				pStream.Read(bytesCodeLength, 0, 4);
				iNumBytesInStream -= 4;
				int iCodeLength = BitConverter.ToInt32(bytesCodeLength, 0);

				byte[] bytesCode = new byte[iCodeLength];
				pStream.Read(bytesCode, 0, iCodeLength);
				iNumBytesInStream -= iCodeLength;

				RestoreCode pCode = new RestoreCode(bytesCode, iRestoreCodeMode);
				// Add throws on a repeated context id, unlike the indexer in RestoreGame.
				dct_iContext_to_pRestoreCode.Add(iContext, pCode);
			}
			
			pStream.Close();

			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RestoreAndUpgradeSave(dct_iContext_to_pRestoreCode)));
		}

		public void WriteToRestoreCode(IMessage pMessage , int iMode)
		{
			SaveUpgradeVersionContextData pContextData = pMessage as SaveUpgradeVersionContextData;

			pContextData.SaveUpgradeVersion = m_iSaveUpgradeVersion;

			string strCurrentPlatformForSaveGameVersion = GetPlatformForVersionNumber_SaveGame();
			// The current platform's entry is always written first with the build's version, then
			// restored entries for other platforms are carried over, so versions from other
			// platforms survive a save made on this one.
			pContextData.SaveGameVersionKeys.Add(strCurrentPlatformForSaveGameVersion);
			pContextData.SaveGameVersionValues.Add(JSONData.Get.BuildVersion.VersionNumbers.SaveGame[strCurrentPlatformForSaveGameVersion]);

			foreach(KeyValuePair<string, string> kvpSaveGameVersion in m_dct_Restored_strPlatform_to_strSaveGameVersion)
			{
				if(kvpSaveGameVersion.Key != strCurrentPlatformForSaveGameVersion)
				{
					pContextData.SaveGameVersionKeys.Add(kvpSaveGameVersion.Key);
					pContextData.SaveGameVersionValues.Add(kvpSaveGameVersion.Value);
				}
			}
		}

		public void ReadFromRestoreCode(IMessage pMessage , int iMode)
		{
			SaveUpgradeVersionContextData pContextData = pMessage as SaveUpgradeVersionContextData;

			m_iSaveUpgradeVersion = pContextData.SaveUpgradeVersion;

			m_dct_Restored_strPlatform_to_strSaveGameVersion.Clear();

			// Keys and values are parallel lists read by index, so the value list needs at least
			// as many entries as the key list, and a repeated key makes Add throw.
			if(pContextData.SaveGameVersionKeys != null)
			{
				for(int iSaveGameVersionIter = 0 , iSaveGameVersionCount = pContextData.SaveGameVersionKeys.Count; iSaveGameVersionIter < iSaveGameVersionCount; iSaveGameVersionIter++)
				{
					m_dct_Restored_strPlatform_to_strSaveGameVersion.Add(pContextData.SaveGameVersionKeys[iSaveGameVersionIter], pContextData.SaveGameVersionValues[iSaveGameVersionIter]);
				}
			}
		}

		/// <summary>
		/// Versions are major.minor strings. On the current platform, a higher major, or an equal
		/// major with a higher minor, counts as future and stops the search with bSamePlatform
		/// true. On other platforms only a higher major counts, and the loop continues. With
		/// current version 2.5: a saved 2.7 here returns true with same platform; a saved 3.0
		/// elsewhere returns true with bSamePlatform false; a saved 2.9 elsewhere returns false.
		/// </summary>
		public bool DidRestoreSaveGameSavedWithFutureVersion(out bool bSamePlatform)
		{
			bSamePlatform = false;
			bool bSaveWasSavedWithFutureVersionNumber = false;

			string strCurrentPlatformForSaveGameVersion = GetPlatformForVersionNumber_SaveGame();
			int iCurrentMajorVersion, iCurrentMinorVersion;
			ConvertVersionNumber_SaveGame(
				JSONData.Get.BuildVersion.VersionNumbers.SaveGame[strCurrentPlatformForSaveGameVersion],
				out iCurrentMajorVersion,
				out iCurrentMinorVersion
			);

			foreach(KeyValuePair<string, string> kvpSaveGameVersion in m_dct_Restored_strPlatform_to_strSaveGameVersion)
			{
				int iSaveWasSavedMajorVersion, iSaveWasSavedMinorVersion;
				ConvertVersionNumber_SaveGame(
					kvpSaveGameVersion.Value,
					out iSaveWasSavedMajorVersion,
					out iSaveWasSavedMinorVersion
				);

				if(strCurrentPlatformForSaveGameVersion == kvpSaveGameVersion.Key)
				{
					if(iSaveWasSavedMajorVersion > iCurrentMajorVersion
					|| (iSaveWasSavedMajorVersion == iCurrentMajorVersion
					 && iSaveWasSavedMinorVersion > iCurrentMinorVersion))
					{
						bSamePlatform = true;
						bSaveWasSavedWithFutureVersionNumber = true;
						break;
					}

				}
					else
				{
					if(iSaveWasSavedMajorVersion > iCurrentMajorVersion)
					{
						bSaveWasSavedWithFutureVersionNumber = true;
					}	
				}
				
			}

			return bSaveWasSavedWithFutureVersionNumber;
		}

		/// <summary>
		/// Returns true when nothing was restored for the current platform, or when any restored
		/// platform's string differs from the build's string for that platform; the comparison is
		/// textual, so 2.05 and 2.5 differ.
		/// </summary>
		public bool DidRestoreSaveGameSavedWithDifferentVersion()
		{
			string platform = GetPlatformForVersionNumber_SaveGame();
			if(!m_dct_Restored_strPlatform_to_strSaveGameVersion.ContainsKey(platform))
				return true;

            foreach (var kvp in m_dct_Restored_strPlatform_to_strSaveGameVersion)
            {
                if(JSONData.Get.BuildVersion.VersionNumbers.SaveGame[kvp.Key] != kvp.Value)
                {
                    return true;
                }
            }

			return false;
		}

		protected void RegisterRestoreFunction(int iContext, del_RestoreCode pFunction)
		{
			// Creates the list on a context's first registration, and later registrations append,
			// so a function registered twice runs twice.
			List<del_RestoreCode> lst_pRestoreFuncs = m_dct_iContext_to_lst_RestoreFuncs.TryGetValueOrInsertAndReturnNew(iContext);
			lst_pRestoreFuncs.Add(pFunction);
		}

		protected IEnumerator RestoreFromContextToRestoreCodeDictionary(Dictionary<int, RestoreCode> dct_iContext_to_pRestoreCode)	
		{
			int iNumYields = 0;

			var pTimer = YieldTimer.NewYieldTimerForLoading();

			foreach(KeyValuePair<int, RestoreCode> kvp in dct_iContext_to_pRestoreCode)
			{
				// Contexts without data are skipped. A context with data must have registered
				// functions, because the lookup indexes the dictionary directly and throws
				// otherwise.
				if(kvp.Value.HasData)
				{
					IMessage pContextMessage = GetMessageForContext(kvp.Value, kvp.Key);
					for(int iter = 0; iter < m_dct_iContext_to_lst_RestoreFuncs[kvp.Key].Count; iter++)
					{	
						m_dct_iContext_to_lst_RestoreFuncs[kvp.Key][iter](pContextMessage, kvp.Value.Mode);
						// The loading timer decides when to hand the frame back and is checked
						// after each function, so a long restore spreads across frames.
						if(pTimer.IsTimeToYield())
						{
							iNumYields++;
							yield return null;
						}
					}
				}
			}

			// One last check after the loop gives the frame back if the final functions ran over
			// budget.
			if(pTimer.IsTimeToYield())
			{
				iNumYields++;
				yield return null;
			}
		}

		protected void UpgradeSave_PreRestore(int iRestoreCodeMode = 0)
		{
			int iJSONSaveUpgradeVersion = JSONData.Get.SaveGame.UpgradeVersionNumber;
			// Calls the pre-restore hook for each version above the stored one up to the JSON one,
			// without changing the stored number; a stored 3 and a JSON 5 call it with 4 and then
			// 5.
			if (m_iSaveUpgradeVersion < iJSONSaveUpgradeVersion)
			{
				for (int iVersionIter = m_iSaveUpgradeVersion; iVersionIter < iJSONSaveUpgradeVersion; iVersionIter++)
				{
					UpgradeSaveForVersion_PreRestore(iVersionIter + 1);
				}
			}
		}

		protected void UpgradeSave_PostRestore(int iRestoreCodeMode = 0)
		{
			int iJSONSaveUpgradeVersion = JSONData.Get.SaveGame.UpgradeVersionNumber;
			if (m_iSaveUpgradeVersion < iJSONSaveUpgradeVersion)
			{
				// Runs the same versions after restore and advances the stored number each time,
				// so a stored 3 and a JSON 5 end at 5 with the flag set; an equal or higher stored
				// number leaves the flag false.
				while (m_iSaveUpgradeVersion < iJSONSaveUpgradeVersion)
				{
					UpgradeSaveForVersion_PostRestore(m_iSaveUpgradeVersion + 1);
					m_iSaveUpgradeVersion++;					
				}

				m_bUpgradedSaveVersionDuringRestore = true;
			}
				else
			{
				m_bUpgradedSaveVersionDuringRestore = false;
			}
		}

		protected virtual void UpgradeSaveForVersion_PreRestore(int iVersion)
		{
		}

		protected virtual void UpgradeSaveForVersion_PostRestore(int iVersion)
		{
		}

		protected virtual void PostRestoreGame()
		{
		}

		protected virtual IMessage GetMessageForContext(RestoreCode pCode , int iContext)
		{
			// Maps each known context id to the protobuf message type it decodes into; an
			// unmatched id yields null, which is still passed to that context's registered
			// functions.
			if(iContext == SaveGameContexts.Get.SaveUpgradeVersion)
			{
				return pCode.GetMessage<SaveUpgradeVersionContextData>();
			}
			if(iContext == SaveGameContexts.Get.Resources)
			{
				return pCode.GetMessage<ResourcesContextData>();
			}
			if(iContext == SaveGameContexts.Get.Time)
			{
				return pCode.GetMessage<TimeContextData>();
			}
			if(iContext == SaveGameContexts.Get.AnalyticData)
			{
				return pCode.GetMessage<AnalyticDataManager_BaseData>();
			}
			if(iContext == SaveGameContexts.Get.Transactions)
			{
                return pCode.GetMessage<MTXManagerData>();
			}
            if (iContext == SaveGameContexts.Get.TrackedActions)
            {
                return pCode.GetMessage<ActionTrackerData>();
            }

			return null;
		}

		private IEnumerator RestoreAndUpgradeSave(Dictionary<int, RestoreCode> dct_iContext_to_pRestoreCode)
		{
			int iSaveUpgradeContext = SaveGameContexts.Get.SaveUpgradeVersion;
			
			// The upgrade-version context is taken out and restored alone first, so its functions
			// have run before UpgradeSave_PreRestore reads m_iSaveUpgradeVersion; removing it
			// keeps the second pass from restoring it again.
			if(dct_iContext_to_pRestoreCode.ContainsKey(iSaveUpgradeContext))
			{
				Dictionary<int, RestoreCode> dct_SaveUpgradeContext_to_RestoreCode = new Dictionary<int, RestoreCode>(ValueComparers.s_IntCompare);
				dct_SaveUpgradeContext_to_RestoreCode.Add(iSaveUpgradeContext, dct_iContext_to_pRestoreCode[iSaveUpgradeContext]);
				dct_iContext_to_pRestoreCode.Remove(iSaveUpgradeContext);

				
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RestoreFromContextToRestoreCodeDictionary(dct_SaveUpgradeContext_to_RestoreCode)));

				UpgradeSave_PreRestore();                                          
			}
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RestoreFromContextToRestoreCodeDictionary(dct_iContext_to_pRestoreCode)));

			// PostRestoreGame runs before the post-restore upgrades, so this hook still sees the
			// stored upgrade number at its pre-upgrade value.
			PostRestoreGame();			

			UpgradeSave_PostRestore();
		}		

		private void ConvertVersionNumber_SaveGame(string strVersion, out int iMajorNumber, out int iMinorNumber)
		{
			// Expects at least a major and a minor part. A missing dot makes the indexing throw, a
			// non-numeric part makes int.Parse throw, and parts after the second are ignored.
			string[] splitVersion = strVersion.Split('.');
			iMajorNumber = int.Parse(splitVersion[0]);
			iMinorNumber = int.Parse(splitVersion[1]);
		}

		private string GetPlatformForVersionNumber_SaveGame()
		{
			// A non-empty debug override replaces the platform key; otherwise Android is the key
			// used for every version lookup.
			if (!string.IsNullOrEmpty(DebugOptions.Get.VersionNumber_SaveGame_PlatformOverride))
			{
				return DebugOptions.Get.VersionNumber_SaveGame_PlatformOverride;
			}
			return "Android";
		}
	}
}
