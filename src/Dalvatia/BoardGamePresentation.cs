using System.Collections;
using System.Collections.Generic;
using Google.Protobuf;
using RALREVAN;
using RALREVAN.TK2D;
using UnityEngine;

namespace Dalvatia
{
	/// <summary>
	/// Runs one turn of the board game: moves the world view aside, shows the board, rolls the
	/// dice (buying the roll when today's is spent), moves the avatar, hands out the GO reward on
	/// the way past and the reward of the tile landed on, then returns to the world. The state and
	/// the rewards of a chance or chest tile are saved at every step, so a turn broken off by a
	/// restart resumes where it stood.
	/// </summary>
	public abstract class BoardGamePresentation : GameComponent
	{
		public enum State
		{
			Idle,
			Rolling,
			Moving,
			ShowingGORewardsWhilePassing,
			ShowingGORewardsWhileLandedOn,
			FinishedMovingAndHaveNotGrantedTileRewardsYet,
			ShowingFreeParking,
			TileRewardsGranted,

			TakeAChance_MIN,
			TakeAChance_FirstChoice_Selected,
			TakeAChance_FirstChoice_RewardApplied,
			TakeAChance_SecondChoice_Ready,
			TakeAChance_SecondChoice_Selected,
			TakeAChance_SecondChoice_RewardApplied,
			TakeAChance_ThirdChoice_Ready,
			TakeAChance_ThirdChoice_Selected,
			TakeAChance_ThirdChoice_RewardApplied,

			PickAChest_MIN,
			PickAChest_FirstChoice_Selected,
			PickAChest_FirstChoice_RewardApplied,
			PickAChest_SecondChoice_Ready,
			PickAChest_SecondChoice_Selected,
			PickAChest_SecondChoice_RewardApplied,
			PickAChest_ThirdChoice_Ready,
			PickAChest_ThirdChoice_Selected,
			PickAChest_ThirdChoice_RewardApplied,
		}

		/// <summary>
		/// The three hidden rewards of a chance card and the scratchers opened, in order.
		/// </summary>
		public class TakeAChanceState
		{
			public List<ResourceCollection> Rewards = new List<ResourceCollection>();
			public List<int> ScratcherIndices = new List<int>();
		}

		/// <summary>
		/// The three hidden rewards of the chests and the chests opened, in order.
		/// </summary>
		public class PickAChestState
		{
			public List<ResourceCollection> Rewards = new List<ResourceCollection>();
			public List<int> ChestIndices = new List<int>();
		}

		private static BoardGamePresentation s_instance;

		public BoardGamePresentation()
		{
			s_instance = this;
		}

		~BoardGamePresentation()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public static BoardGamePresentation Get
		{
			get { return s_instance; }
		}

		public bool IsShowing
		{
			get { return m_bShowing; }
		}

		//////////////////////////////////////////
		// Game hooks
		protected abstract void Notify_PassedGo();
		protected abstract void Notify_GoingToJail();
		protected abstract void Notify_LandedOnRailroad();
		protected abstract void Notify_LandedOnFreeParking();
		protected abstract IEnumerator Handle_MoveWorldView();
		protected abstract Vector2 GetOriginalPosition();
		protected abstract IEnumerator Handle_ReturnToOriginalLocation();
		protected abstract string GetResourceDooberContext_RushDiceRoll();
		protected abstract void CreateResourceStore_RushDiceRoll();
		protected abstract int GetSpriteDepth_BoardGame_Min();
		protected abstract void Notify_DiceRollFinished();
		protected abstract void LogEvent_PurchasedExtraRoll(ResourceCollection pCost);
		protected abstract void LogEvent_FirstAction();
		protected abstract void RequestSave();
		protected abstract ByteString ReadDataFromContext(IMessage pMessage);
		protected abstract void WriteDataToContext(IMessage pMessage, ByteString pBytes);

		//////////////////////////////////////////
		// State
		public State GetState()
		{
			return m_eState;
		}

		public void SetState(State eState)
		{
			m_eState = eState;
			RequestSave();
		}

		public ResourceCollection GetCurrentTileReward()
		{
			return m_pCurrentTileReward;
		}

		public void SetCurrentTileReward(ResourceCollection pReward)
		{
			m_pCurrentTileReward = pReward;
			RequestSave();
		}

		/// <summary>
		/// The tile's reward is handed out: a restart no longer shows it again.
		/// </summary>
		public void Notify_TierRewardsFullyProcessed()
		{
			m_pCurrentTileReward = null;
			SetState(State.TileRewardsGranted);
		}

		/// <summary>
		/// The GO reward is collected: passing GO goes on moving, landing on it ends the turn's
		/// rewards.
		/// </summary>
		public void Notify_GORewardsCollected()
		{
			if (m_eState == State.ShowingGORewardsWhilePassing)
			{
				SetState(State.Moving);
			}
			else
			{
				Notify_TierRewardsFullyProcessed();
			}
		}

		public bool IsInTakeAChance()
		{
			return m_eState >= State.TakeAChance_MIN && m_eState <= State.TakeAChance_ThirdChoice_RewardApplied;
		}

		public TakeAChanceState GetTakeAChanceState()
		{
			return m_pTakeAChanceState;
		}

		public void Notify_TakeAChance_Began(List<ResourceCollection> lst_pRewards)
		{
			m_pTakeAChanceState = new TakeAChanceState();
			m_pTakeAChanceState.Rewards.AddRange(lst_pRewards);
			SetState(State.TakeAChance_MIN);
		}

		public void Notify_TakeAChance_StartedScratch(int iScratcherIndex)
		{
			m_pTakeAChanceState.ScratcherIndices.Add(iScratcherIndex);
			SetState(GetChoiceState(State.TakeAChance_FirstChoice_Selected, m_pTakeAChanceState.ScratcherIndices.Count));
		}

		public void Notify_TakeAChance_ReceivedReward(int iScratcherIndex)
		{
			SetState(GetChoiceState(State.TakeAChance_FirstChoice_RewardApplied, m_pTakeAChanceState.ScratcherIndices.Count));
		}

		public void Notify_TakeAChance_AdditionalScratcherPurchased()
		{
			SetState(GetChoiceState(State.TakeAChance_FirstChoice_Selected, m_pTakeAChanceState.ScratcherIndices.Count + 1) - 1);
		}

		public bool IsInPickAChest()
		{
			return m_eState >= State.PickAChest_MIN && m_eState <= State.PickAChest_ThirdChoice_RewardApplied;
		}

		public PickAChestState GetPickAChestState()
		{
			return m_pPickAChestState;
		}

		public void Notify_PickAChest_Began(List<ResourceCollection> lst_pRewards)
		{
			m_pPickAChestState = new PickAChestState();
			m_pPickAChestState.Rewards.AddRange(lst_pRewards);
			SetState(State.PickAChest_MIN);
		}

		public void Notify_PickAChest_StartedOpen(int iChestIndex)
		{
			m_pPickAChestState.ChestIndices.Add(iChestIndex);
			SetState(GetChoiceState(State.PickAChest_FirstChoice_Selected, m_pPickAChestState.ChestIndices.Count));
		}

		public void Notify_PickAChest_ReceivedReward(int iChestIndex)
		{
			SetState(GetChoiceState(State.PickAChest_FirstChoice_RewardApplied, m_pPickAChestState.ChestIndices.Count));
		}

		public void Notify_PickAChest_AdditionalChestPurchased()
		{
			SetState(GetChoiceState(State.PickAChest_FirstChoice_Selected, m_pPickAChestState.ChestIndices.Count + 1) - 1);
		}

		/// <summary>
		/// The states of a choice come in threes (ready, selected, reward applied), so the n-th
		/// choice's state lies 3 * (n - 1) past the first choice's.
		/// </summary>
		private static State GetChoiceState(State eFirstChoiceState, int iChoice)
		{
			return eFirstChoiceState + 3 * (iChoice - 1);
		}

		//////////////////////////////////////////
		// Debug
		/// <summary>
		/// The next roll shows these dice values, e.g. "3 4" moves seven tiles.
		/// </summary>
		public void Debug_ForceRoll(string[] ary_strDiceValues)
		{
			m_lst_iForcedDiceValues = new List<int>();
			foreach (string strValue in ary_strDiceValues)
			{
				m_lst_iForcedDiceValues.Add(int.Parse(strValue));
			}
			BoardManager.Get.UsedDebugRoll = true;
		}

		//////////////////////////////////////////
		// Turn
		public IEnumerator Handle_StandardGame()
		{
			if (m_bShowing)
				yield break;
			m_bShowing = true;

			m_vOriginalPosition = GetOriginalPosition();
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_MoveWorldView()));

			BoardManager.Get.Show();
			RALREVAN.AudioManager.Get.PlayAudio(AudioClipContexts.Get.ShowTileTrack);
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(BoardManager.Get.TransitionView(true)));

			// A turn broken off after the move resumes at its tile reward; any other state starts a
			// new roll.
			bool bResumingTileReward = m_eState == State.FinishedMovingAndHaveNotGrantedTileRewardsYet || m_eState == State.ShowingFreeParking || IsInTakeAChance() || IsInPickAChest();
			bool bRolled = bResumingTileReward;
			if (!bResumingTileReward)
			{
				bool bHaveRoll = DiceRollManager.Get.IsRollReady();
				if (!bHaveRoll)
				{
					ResourceCollection pCost = null;
					yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_PurchaseRoll(pResult => pCost = pResult)));
					bHaveRoll = pCost != null;
				}

				if (bHaveRoll)
				{
					yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_Roll()));
					bRolled = true;
				}
			}

			if (bRolled)
			{
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_LandOnTile()));
				m_eState = State.Idle;
				m_pTakeAChanceState = null;
				m_pPickAChestState = null;
				RequestSave();
				Notify_DiceRollFinished();
			}

			RALREVAN.AudioManager.Get.PlayAudio(AudioClipContexts.Get.HideTileTrack);
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(BoardManager.Get.TransitionView(false)));
			DiceManager.Get.ClearDice();
			BoardManager.Get.Hide();
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_ReturnToOriginalLocation()));

			m_bShowing = false;
		}

		/// <summary>
		/// Offers a roll for the hurry cost; hands back the cost paid, or null when the player
		/// cancels or can't pay (then the store opens).
		/// </summary>
		private IEnumerator Handle_PurchaseRoll(System.Action<ResourceCollection> delResult)
		{
			bool bDecided = false;
			bool bPurchase = false;
			Menu_PurchaseRoll.Get.Create(pItem => { bDecided = true; bPurchase = true; }, pItem => { bDecided = true; });
			while (!bDecided)
			{
				yield return CoroutineCaches.NextFrame;
			}

			ResourceCollection pCost = DiceRollManager.Get.GetPurchaseRollCost();
			ResourceCollection pPaid = null;
			if (bPurchase)
			{
				if (ResourceManager.Get.CanAffordTransaction(pCost))
				{
					ResourceManager.Get.ApplyTransaction(pCost);
					ResourceDooberManager.Get.CreateResourceDoobersAtScreenLocation(Menu_PurchaseRoll.Get.GetPurchaseButtonPosition(), pCost, GetResourceDooberContext_RushDiceRoll());
					LogEvent_PurchasedExtraRoll(pCost);
					pPaid = pCost;
				}
				else
				{
					CreateResourceStore_RushDiceRoll();
				}
			}
			Menu_PurchaseRoll.Get.Close();
			delResult(pPaid);
		}

		/// <summary>
		/// Rolls two dice: a debug roll shows its forced values, a scripted roll of the first moves
		/// lands on its tile, any other roll is random. Then the avatar moves, stopping at GO to
		/// hand out its reward when it passes it.
		/// </summary>
		private IEnumerator Handle_Roll()
		{
			if (BoardManager.Get.TotalMovesEver == 0)
			{
				LogEvent_FirstAction();
			}

			int iTotal = Mathf.Clamp(RALREVAN.Util.Math.GetRandomValueInRange(1, 6) + RALREVAN.Util.Math.GetRandomValueInRange(1, 6), 2, 12);
			bool bForceDoubles = false;
			bool bForceNonDoubles = false;
			if (m_lst_iForcedDiceValues != null)
			{
				iTotal = 0;
				foreach (int iValue in m_lst_iForcedDiceValues)
				{
					iTotal += iValue;
				}
				bForceDoubles = m_lst_iForcedDiceValues.Count == 2 && m_lst_iForcedDiceValues[0] == m_lst_iForcedDiceValues[1];
				bForceNonDoubles = !bForceDoubles;
				m_lst_iForcedDiceValues = null;
			}
			else
			{
				JSON_BoardGame.JSON_ForcedRoll[][] ary_pForcedRolls = JSONData.Get.BoardGame.ForcedRolls;
				int iMove = BoardManager.Get.TotalMovesEver;
				if (ary_pForcedRolls != null && iMove < ary_pForcedRolls.Length)
				{
					foreach (JSON_BoardGame.JSON_ForcedRoll pForcedRoll in ary_pForcedRolls[iMove])
					{
						int iTilesAway = BoardManager.Get.GetNumTilesToBoardTile(pForcedRoll.BoardTile);
						if (iTilesAway >= 2 && iTilesAway <= 12)
						{
							iTotal = iTilesAway;
							bForceDoubles = pForcedRoll.ForceDoubles;
							bForceNonDoubles = pForcedRoll.ForceNonDoubles;
							break;
						}
					}
				}
			}

			SetState(State.Rolling);
			RALREVAN.AudioManager.Get.PlayAudio(AudioClipContexts.Get.RollDice);
			DiceManager.Get.RollDice(2, iTotal, bForceDoubles, bForceNonDoubles);
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(DiceManager.Get.WaitForSettle()));
			DiceRollManager.Get.Notify_DiceRolled(false);
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(DiceManager.Get.MoveDiceToTheSide()));

			int iTilesToMove = DiceManager.Get.GetValueOfCurrentRoll();
			int iTilesToGo = BoardManager.Get.GetNumTilesToBoardTile("Go");
			// From Go itself the next Go is a whole lap away.
			if (BoardManager.Get.IsOnGo())
			{
				iTilesToGo = JSONData.Get.BoardGame.BoardTiles.Length;
			}
			SetState(State.Moving);
			if (iTilesToGo > 0 && iTilesToGo < iTilesToMove)
			{
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(BoardManager.Get.Move(iTilesToGo)));
				Notify_PassedGo();
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(TileRewardManager.Get.Handle_TileReward(false, false, true)));
				yield return new WaitForSeconds(JSONData.Get.BoardGame.PassingGoWaitTime);
				iTilesToMove -= iTilesToGo;
			}
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(BoardManager.Get.Move(iTilesToMove)));

			m_pCurrentTileReward = null;
			SetState(State.FinishedMovingAndHaveNotGrantedTileRewardsYet);
		}

		/// <summary>
		/// Hands out the reward of the tile the avatar stands on. The Go To Jail tile first shows
		/// its card and sends the avatar back to jail, whose reward then comes as the jail's.
		/// </summary>
		private IEnumerator Handle_LandOnTile()
		{
			bool bSentToJail = false;
			if (BoardManager.Get.IsOnBoardTile("GoToJail"))
			{
				Notify_GoingToJail();
				Menu_GoToJailTile.Get.Create();
				do
				{
					yield return CoroutineCaches.NextFrame;
				}
				while (Menu_GoToJailTile.Get.Showing);

				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(BoardManager.Get.Move(BoardManager.Get.GetNumTilesToBoardTile("JustVisiting", true))));
				bSentToJail = true;
			}
			else if (BoardManager.Get.IsOnRailroadTile())
			{
				Notify_LandedOnRailroad();
			}
			else if (BoardManager.Get.IsOnFreeParking())
			{
				Notify_LandedOnFreeParking();
			}

			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(TileRewardManager.Get.Handle_TileReward(bSentToJail, false, false)));
		}

		public void Destroy()
		{
			StopAllTrackedCoroutines();
			m_bShowing = false;
		}

		//////////////////////////////////////////
		// Game Save/Load
		/// <summary>
		/// Fields: 1 the state, 2 the tile reward not yet handed out, 3 the rewards of the chance
		/// card or the chests, 4 the scratchers or chests opened. Mode 1 holds the shared data, which
		/// a turn stays out of.
		/// </summary>
		public void WriteToRestoreCode(IMessage pMessage, int iMode)
		{
			if (iMode == (int)RestoreCodeMode.Lean)
				return;

			List<ResourceCollection> lst_pRewards = null;
			List<int> lst_iIndices = null;
			if (IsInTakeAChance() && m_pTakeAChanceState != null)
			{
				lst_pRewards = m_pTakeAChanceState.Rewards;
				lst_iIndices = m_pTakeAChanceState.ScratcherIndices;
			}
			else if (IsInPickAChest() && m_pPickAChestState != null)
			{
				lst_pRewards = m_pPickAChestState.Rewards;
				lst_iIndices = m_pPickAChestState.ChestIndices;
			}

			using (System.IO.MemoryStream pStream = new System.IO.MemoryStream())
			{
				CodedOutputStream pOutput = new CodedOutputStream(pStream);
				pOutput.WriteTag(1, WireFormat.WireType.Varint);
				pOutput.WriteInt32((int)m_eState);
				if (m_pCurrentTileReward != null)
				{
					pOutput.WriteTag(2, WireFormat.WireType.LengthDelimited);
					pOutput.WriteMessage(m_pCurrentTileReward.WriteData(iMode));
				}
				if (lst_pRewards != null)
				{
					foreach (ResourceCollection pReward in lst_pRewards)
					{
						pOutput.WriteTag(3, WireFormat.WireType.LengthDelimited);
						pOutput.WriteMessage(pReward.WriteData(iMode));
					}
					foreach (int iIndex in lst_iIndices)
					{
						pOutput.WriteTag(4, WireFormat.WireType.Varint);
						pOutput.WriteInt32(iIndex);
					}
				}
				pOutput.Flush();
				WriteDataToContext(pMessage, ByteString.CopyFrom(pStream.ToArray()));
			}
		}

		public void ReadFromRestoreCode(IMessage pMessage, int iMode)
		{
			if (iMode == (int)RestoreCodeMode.Lean)
				return;

			List<ResourceCollection> lst_pRewards = new List<ResourceCollection>();
			List<int> lst_iIndices = new List<int>();
			m_eState = State.Idle;
			m_pCurrentTileReward = null;

			CodedInputStream pInput = new CodedInputStream(ReadDataFromContext(pMessage).ToByteArray());
			uint iTag;
			while ((iTag = pInput.ReadTag()) != 0)
			{
				switch (WireFormat.GetTagFieldNumber(iTag))
				{
					case 1:
						m_eState = (State)pInput.ReadInt32();
						break;
					case 2:
						m_pCurrentTileReward = ReadResourceCollection(pInput, iMode);
						break;
					case 3:
						lst_pRewards.Add(ReadResourceCollection(pInput, iMode));
						break;
					case 4:
						lst_iIndices.Add(pInput.ReadInt32());
						break;
					default:
						pInput.SkipLastField();
						break;
				}
			}

			if (IsInTakeAChance())
			{
				m_pTakeAChanceState = new TakeAChanceState { Rewards = lst_pRewards, ScratcherIndices = lst_iIndices };
			}
			else if (IsInPickAChest())
			{
				m_pPickAChestState = new PickAChestState { Rewards = lst_pRewards, ChestIndices = lst_iIndices };
			}
		}

		private static ResourceCollection ReadResourceCollection(CodedInputStream pInput, int iMode)
		{
			ResourceCollectionData pData = new ResourceCollectionData();
			pInput.ReadMessage(pData);
			return new ResourceCollection(iMode, pData);
		}

		//////////////////////////////////////////
		// Internal Implementation
		protected Vector2 m_vOriginalPosition;

		private bool m_bShowing;
		private State m_eState = State.Idle;
		private ResourceCollection m_pCurrentTileReward;
		private TakeAChanceState m_pTakeAChanceState;
		private PickAChestState m_pPickAChestState;
		private List<int> m_lst_iForcedDiceValues;
	}
}
