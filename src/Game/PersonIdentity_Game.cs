/*
 * Holds a game person's type and unique ID and converts them to and from the
 * PersonIdentity_GameData protobuf message. One constructor takes the values directly, the other
 * parses serialized bytes through ReadData, and WriteData builds the message again.
 */
using UnityEngine;
using Google.Protobuf;

using RALREVAN;
using RALREVAN.WB;

namespace Game
{
	public class PersonIdentity_Game : PersonIdentity
	{
		#region Variables
		private string m_strUniqueID = null;
		#endregion

		#region Constructors
		public PersonIdentity_Game(ByteString pBytes) : base()
		{
			ReadData(pBytes);
		}

		public PersonIdentity_Game(PersonType ePersonType, string strUniqueID = null)
		{
			m_iPersonTypeId = (int)ePersonType;
			// A null ID is stored as an empty string, so UniqueID is not null after this
			// constructor.
			m_strUniqueID = (strUniqueID != null) ? strUniqueID : string.Empty;
		}
		#endregion

		#region Properties
		public PersonType PersonType
		{
			get { return (PersonType)m_iPersonTypeId; }
		}

		public string UniqueID
		{
			get { return m_strUniqueID; }
		}
		#endregion

		#region Public Functions - Data
		public override IMessage WriteData()
		{
			PersonIdentity_GameData pData = new PersonIdentity_GameData();
			pData.PersonType = m_iPersonTypeId;
			pData.UniqueID = m_strUniqueID;
			return pData;
		}
		#endregion

		#region Protected Functions - Data
		protected void ReadData(ByteString pBytes)
		{
			PersonIdentity_GameData pData = new PersonIdentity_GameData();
			pData.MergeFrom(pBytes);
			m_iPersonTypeId = pData.PersonType;
			m_strUniqueID = pData.UniqueID;
		}
		#endregion
	}
}
