/*
 * Loads and saves the game's save data as JSON, wrapped with a salted hash that is checked on
 * load. A JSONSpec holds a validity flag, a version number, a reset flag and the SaveGameData; on
 * write it is serialized compactly, hashed, and stored beside the hash. ReadFromFileAndDeserialize
 * falls back to fresh data whenever the signature, validity, version or reset flag requires it.
 * Saves are requested by flag and written in Update, but nothing is written until EnableSave has
 * been called.
 */
using System;
using RALREVAN.Util;
using SimpleJSON;
using JSON = RALREVAN.Util.JSON;
using System.Security.Cryptography;

namespace RALREVAN
{
    public class PersistentDataManager : GameComponent
    {
        private static PersistentDataManager s_instance = null;
		/// <summary>
		/// Appended to the text before hashing; changing it makes every existing save fail the
		/// signature check unless IgnoreSaveSignature is set.
		/// </summary>
		private static string s_strSalt = "SAVE_SIGNATURE_SALT_PLACEHOLDER";

        public PersistentDataManager()
        {
            s_instance = this;
        }

        ~PersistentDataManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public static PersistentDataManager Get
        {
            get { return s_instance; }
        }

        /// <summary>
        /// The flags are read from fixed keys, and DeserializeSaveData, which subclasses may
        /// override, builds Data from the "Data" node.
        /// </summary>
        public class JSONSpec : JSON_BaseSimple
        {
            public bool IsValid;
            public int VersionNumber;
			public bool ResetOnNextRun;
			public SaveGameData Data;

            public JSONSpec( )
				{ }

            public override void Deserialize( JSONNode pNode )
			{
                IsValid = pNode[ "IsValid" ].AsBool;
                VersionNumber = pNode[ "VersionNumber" ].AsInt;
                ResetOnNextRun = pNode[ "ResetOnNextRun" ].AsBool;
				DeserializeSaveData( pNode[ "Data" ] );
			}

			protected virtual void DeserializeSaveData( JSONNode pNode )
			{
				Data = new SaveGameData();
				Data.Initialize();
				Data.Deserialize( pNode );
			}
    	}

        /// <summary>
        /// Current save state; a successful load replaces it entirely.
        /// </summary>
        private JSONSpec m_jRawValue = new JSONSpec( );
        public SaveGameData Data {
            get { return m_jRawValue.Data; }
        }

        /// <summary>
        /// Writes now and clears any pending request; still does nothing before EnableSave.
        /// </summary>
        public void ForceImmediateSave( )
        {
            Serialize( );
            m_bSaveRequested = false;
        }

		/// <summary>
		/// The reset flag is saved to the file and acted on by the next ReadFromFileAndDeserialize.
		/// </summary>
		public void EnableResetOnNextRun( )
		{
			m_jRawValue.ResetOnNextRun = true;
			RequestSave( );
		}

		public void DisableResetOnNextRun( )
		{
			m_jRawValue.ResetOnNextRun = false;
			RequestSave( );
		}

		public void ToggleResetOnNextRun( )
		{
			m_jRawValue.ResetOnNextRun = !m_jRawValue.ResetOnNextRun;
			RequestSave( );
		}

		public bool ShouldResetOnNextRun( )
		{
			return m_jRawValue.ResetOnNextRun;
		}

		public void RequestSave( )
        {
            m_bSaveRequested = true;
        }

        /// <summary>
        /// Returns true only when the file loads with a matching signature, a valid flag, no
        /// pending reset and the current version. Every other path, including any exception, leaves
        /// fresh SaveGameData and returns false. With the debug options that disable restoring or
        /// go offline, the file is not read at all.
        /// </summary>
        public bool ReadFromFileAndDeserialize( )
        {
			if( DebugOptions.Get.DisableRestoreFromSaveGame || DebugOptions.Get.OfflineMode ) {
				m_jRawValue.IsValid = false;
				m_jRawValue.Data = CreateSaveGameData();
				return false;
			}

            try {
				m_jSignedValue = JSON.Deserialize<JSONDataWithSignature>(DebugOptions.Get.GetSaveGameFile());
                string strSig = GenerateSignatureForString(m_jSignedValue.strData);
                // The signature is recomputed over the stored data text exactly as written; a
                // mismatch is ignored only with the IgnoreSaveSignature debug option.
                if( m_jSignedValue.strSignature != strSig && !DebugOptions.Get.IgnoreSaveSignature ) {
					m_jRawValue.IsValid = false;
					m_jRawValue.Data = CreateSaveGameData();
					return false;
				}

				m_jRawValue =  DeserializeJSONSpec( m_jSignedValue.strData );

				if( !m_jRawValue.IsValid ) {
					m_jRawValue.Data = CreateSaveGameData();
					return false;
				}

				// A requested reset discards the save but carries OverrideDataForNextRun into the
				// fresh data; the cleared flag stays in memory until the next save.
				if( m_jRawValue.ResetOnNextRun ) {
					m_jRawValue.ResetOnNextRun = false;
					SaveGameData.OverrideData overrideData = m_jRawValue.Data.OverrideDataForNextRun;
					m_jRawValue.Data = CreateSaveGameData();
					m_jRawValue.Data.OverrideDataForNextRun = overrideData;
					return false;
				}

				// A save with another version number is treated as invalid and replaced, not
				// migrated.
				var iVersion = m_jRawValue.VersionNumber;
				if( iVersion != JSONData.Get.SaveGame.VersionNumber ) {
					m_jRawValue.IsValid = false;
					m_jRawValue.Data = CreateSaveGameData();
					return false;
				}

				return true;
			}  catch( Exception ) {
			}

			// if we failed out in the try block...
			m_jRawValue.IsValid = false;
			m_jRawValue.Data = CreateSaveGameData();
			return false;
        }

        protected virtual JSONSpec DeserializeJSONSpec( string strText )
		{
			return JSON.DeserializeStringSimple<JSONSpec>( strText );
		}

		protected virtual SaveGameData CreateSaveGameData()
		{
			var pData = new SaveGameData();
			pData.Initialize();
			return pData;
		}

		/// <summary>
		/// Writes at most once per frame, however many RequestSave calls were made.
		/// </summary>
		public override void Update( float fDeltaTime )
        {
            if( m_bSaveRequested ) {
				Serialize();
				m_bSaveRequested = false;
			}
        }

        /// <summary>
        /// Serialize returns immediately until this runs, so no save reaches disk before it.
        /// </summary>
        public void EnableSave( )
		{
			m_bInitialized = true;
			ForceImmediateSave();
        }

        public class JSONDataWithSignature {
			public string strData;
			public string strSignature;

			public JSONDataWithSignature() { }
		}

		private void SerializeImpl( )
        { }

        private void DeserializeImpl( )
        { }

        /// <summary>
        /// Stamps the current version and marks the data valid before writing, so the next load
        /// accepts it.
        /// </summary>
        private void Serialize( )
        {
            if( !m_bInitialized ) {
                return;
            }

            m_jRawValue.VersionNumber = JSONData.Get.SaveGame.VersionNumber;
            m_jRawValue.IsValid = true;

            SerializeImpl( );

            WriteToFile( );
        }

        /// <summary>
        /// The signed text is produced with pretty printing off and hashed as is; the outer wrapper
        /// is then written pretty-printed and the caller's setting restored. The load check hashes
        /// this same stored text, so the two must match byte for byte.
        /// </summary>
        private void WriteToFile( )
        {
			bool bOldPrettyPrint = JSON.PrettyPrint;
			m_jSignedValue = new JSONDataWithSignature();
			JSON.PrettyPrint = false;
			m_jSignedValue.strData = JSON.SerializeToString(m_jRawValue);
			m_jSignedValue.strSignature = GenerateSignatureForString(m_jSignedValue.strData);
			JSON.PrettyPrint = true;
			JSON.Serialize(DebugOptions.Get.GetSaveGameFile(), m_jSignedValue);
			JSON.PrettyPrint = bOldPrettyPrint;
        }

        private bool m_bSaveRequested = false;
        private bool m_bInitialized = false;

        private JSONDataWithSignature m_jSignedValue = new JSONDataWithSignature();

        /// <summary>
        /// MD5 over the raw two-byte chars of the text plus salt, returned as Base64; a
        /// 10-character salted string hashes 20 bytes, and the result is always 24 characters.
        /// </summary>
        private string GenerateSignatureForString(string text)
		{
			string saltedText = text + s_strSalt;
			byte[] textBytes = new byte[saltedText.Length*sizeof(char)];
			Buffer.BlockCopy(saltedText.ToCharArray(), 0, textBytes, 0, textBytes.Length);
			MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
			byte[] hashedBytes = md5Hasher.ComputeHash(textBytes);
			string hashedString = Convert.ToBase64String(hashedBytes);
			return hashedString;
		}
	}
}
