
/*
 * Tracks a card's inventory count, placed count and new flag. Every property setter requests a
 * save in the game context. ReadData writes the fields directly, so loading from CardInfo_GameData
 * triggers neither saves nor the new-flag rule. WriteData copies the same three values back out.
 */
namespace Game
{
	public class CardInfo
	{
		private int m_iNumInInventory;

		private int m_iNumPlaced;

		private bool m_bNew;

		public int NumInInventory
		{
			get
			{
				return this.m_iNumInInventory;
			}
			set
			{
				this.m_iNumInInventory = value;
				// Reaching zero copies clears New through its setter, so this path requests two
				// saves.
				if (this.m_iNumInInventory == 0)
				{
					this.New = false;
				}
				this.RequestSave();
			}
		}

		public int NumPlaced
		{
			get
			{
				return this.m_iNumPlaced;
			}
			set
			{
				this.m_iNumPlaced = value;
				this.RequestSave();
			}
		}

		public bool New
		{
			get
			{
				return this.m_bNew;
			}
			set
			{
				this.m_bNew = value;
				this.RequestSave();
			}
		}

		public CardInfo()
		{
		}

		public CardInfo(int iMode, CardInfo_GameData pData)
		{
			this.ReadData(iMode, pData);
		}

		public CardInfo_GameData WriteData(int iMode)
		{
			CardInfo_GameData result = new CardInfo_GameData();
			result.NumInInventory = this.m_iNumInInventory;
			result.NumPlaced = this.m_iNumPlaced;
			result.New = this.m_bNew;
			return result;
		}

		/// <summary>
		/// Writing fields rather than properties keeps a load from requesting saves.
		/// </summary>
		private void ReadData(int iMode, CardInfo_GameData pData)
		{
			this.m_iNumInInventory = pData.NumInInventory;
			this.m_iNumPlaced = pData.NumPlaced;
			this.m_bNew = pData.New;
		}

		private void RequestSave()
		{
			GameSaver.Get.RequestSave((int)SaveGameContext.Game);
		}
	}
}
