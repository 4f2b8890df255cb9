using System.Collections.Generic;
using Google.Protobuf;
using RALREVAN;

namespace Dalvatia
{
	/// <summary>
	/// Hands out the board game's rolls: one roll is ready on each new local day, and a roll can be
	/// bought before then for the hurry cost of the time left in the day.
	/// </summary>
	public abstract class DiceRollManager : GameComponent
	{
		private static DiceRollManager s_instance;

		public DiceRollManager()
		{
			s_instance = this;
		}

		~DiceRollManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public static DiceRollManager Get
		{
			get { return s_instance; }
		}

		protected abstract void RequestSave();
		protected abstract ByteString ReadDataFromContext(IMessage pMessage);
		protected abstract void WriteDataToContext(IMessage pMessage, ByteString pBytes);

		public virtual bool ShouldShowHUDDisplay()
		{
			return true;
		}

		public bool IsRollReady()
		{
			return TimeManager.Get.GetCurrentLocalDayIndex() > m_iLastRollDayIndex;
		}

		public int GetNumRollsThisSession()
		{
			return m_iNumRollsThisSession;
		}

		public ResourceCollection GetPurchaseRollCost()
		{
			Dictionary<string, object> dct_Params = new Dictionary<string, object>();
			dct_Params["CONTEXT"] = "DiceRoll";
			dct_Params["TIME"] = TimeManager.Get.GetTimeRemainingInLocalDay();
			return EconomyManager.Get.GetResourceCollection("HurryCost", dct_Params, true);
		}

		/// <summary>
		/// A roll, free or bought, uses up today's roll.
		/// </summary>
		public virtual void Notify_DiceRolled(bool bRerollingRestoredRoll)
		{
			m_iLastRollDayIndex = TimeManager.Get.GetCurrentLocalDayIndex();
			m_iNumRollsThisSession++;
			RequestSave();
		}

		/// <summary>
		/// Mode 1 holds the shared data, which the player's rolls stay out of. The day of the last
		/// roll is field 1 of the message.
		/// </summary>
		public void WriteToRestoreCode(IMessage pMessage, int iMode)
		{
			if (iMode == (int)RestoreCodeMode.Lean)
				return;

			using (System.IO.MemoryStream pStream = new System.IO.MemoryStream())
			{
				CodedOutputStream pOutput = new CodedOutputStream(pStream);
				pOutput.WriteTag(1, WireFormat.WireType.Varint);
				pOutput.WriteInt32(m_iLastRollDayIndex);
				pOutput.Flush();
				WriteDataToContext(pMessage, ByteString.CopyFrom(pStream.ToArray()));
			}
		}

		public void ReadFromRestoreCode(IMessage pMessage, int iMode)
		{
			if (iMode == (int)RestoreCodeMode.Lean)
				return;

			CodedInputStream pInput = new CodedInputStream(ReadDataFromContext(pMessage).ToByteArray());
			uint iTag;
			while ((iTag = pInput.ReadTag()) != 0)
			{
				if (WireFormat.GetTagFieldNumber(iTag) == 1)
					m_iLastRollDayIndex = pInput.ReadInt32();
				else
					pInput.SkipLastField();
			}
		}

		private int m_iLastRollDayIndex = -1;
		private int m_iNumRollsThisSession;
	}
}
