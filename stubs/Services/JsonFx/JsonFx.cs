// Stands in for the JsonFx reader and writer (ThirdParty.JsonFx.Json) that map JSON to public fields, on Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace ThirdParty.JsonFx.Json
{
	public class JsonReaderSettings
	{
	}

	public class JsonWriterSettings
	{
		public bool PrettyPrint;
	}

	/// <summary>
	/// Thrown when the text is not JSON or does not fit the type; Index is the character where
	/// reading stopped.
	/// </summary>
	public class JsonDeserializationException : Exception
	{
		public int Index;

		public JsonDeserializationException(string strMessage, int iIndex, Exception pInner)
			: base(strMessage, pInner)
		{
			Index = iIndex;
		}
	}

	/// <summary>
	/// Reads JSON into objects: public fields, and public properties that can be both read and set;
	/// enums by name or number; keys the type lacks are skipped.
	/// </summary>
	public class JsonReader
	{
		private readonly string m_strText;

		public JsonReader(string strText, JsonReaderSettings pSettings)
		{
			m_strText = strText;
		}

		public JsonReader(Stream pStream, JsonReaderSettings pSettings)
		{
			using (StreamReader pReader = new StreamReader(pStream, Encoding.UTF8, true, 4096, true))
			{
				m_strText = pReader.ReadToEnd();
			}
		}

		public static T Deserialize<T>(string strText)
		{
			return new JsonReader(strText, new JsonReaderSettings()).Deserialize<T>();
		}

		public T Deserialize<T>()
		{
			try
			{
				return JsonConvert.DeserializeObject<T>(m_strText, JsonFxContract.CreateSettings(false));
			}
			catch (JsonReaderException e)
			{
				throw new JsonDeserializationException(e.Message, IndexOf(e.LineNumber, e.LinePosition), e);
			}
			catch (JsonSerializationException e)
			{
				throw new JsonDeserializationException(e.Message, IndexOf(e.LineNumber, e.LinePosition), e);
			}
		}

		private int IndexOf(int iLine, int iPosition)
		{
			int iIndex = 0;
			for (int iCurrentLine = 1; iCurrentLine < iLine && iIndex < m_strText.Length; ++iIndex)
			{
				if (m_strText[iIndex] == '\n')
				{
					iCurrentLine++;
				}
			}
			return Math.Min(m_strText.Length, iIndex + Math.Max(0, iPosition - 1));
		}
	}

	/// <summary>
	/// Writes objects as JSON to a file or a StringBuilder, with the members JsonReader reads.
	/// </summary>
	public class JsonWriter
	{
		private readonly JsonWriterSettings m_pSettings;
		private readonly StringBuilder m_sbOutput;
		private readonly string m_strPath;

		public JsonWriter(string strPath, JsonWriterSettings pSettings)
		{
			m_strPath = strPath;
			m_pSettings = pSettings;
			m_sbOutput = new StringBuilder();
		}

		public JsonWriter(StringBuilder sbOutput, JsonWriterSettings pSettings)
		{
			m_sbOutput = sbOutput;
			m_pSettings = pSettings;
		}

		public void Write(object pValue)
		{
			m_sbOutput.Append(JsonConvert.SerializeObject(pValue, JsonFxContract.CreateSettings(m_pSettings.PrettyPrint)));
		}

		/// <summary>
		/// Ends the writing; a writer made for a file writes the file now.
		/// </summary>
		public void CloseWriter()
		{
			if (m_strPath != null)
			{
				File.WriteAllText(m_strPath, m_sbOutput.ToString());
			}
		}
	}

	internal class JsonFxContract : DefaultContractResolver
	{
		private static readonly JsonFxContract s_pInstance = new JsonFxContract();

		internal static JsonSerializerSettings CreateSettings(bool bPrettyPrint)
		{
			JsonSerializerSettings pSettings = new JsonSerializerSettings();
			pSettings.ContractResolver = s_pInstance;
			pSettings.Converters.Add(new StringEnumConverter());
			pSettings.ObjectCreationHandling = ObjectCreationHandling.Replace;
			pSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
			pSettings.ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor;
			pSettings.Formatting = bPrettyPrint ? Formatting.Indented : Formatting.None;
			return pSettings;
		}

		protected override List<MemberInfo> GetSerializableMembers(Type tObject)
		{
			List<MemberInfo> lst_pMembers = new List<MemberInfo>();
			foreach (FieldInfo pField in tObject.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!pField.IsDefined(typeof(NonSerializedAttribute), false) && !pField.IsInitOnly)
				{
					lst_pMembers.Add(pField);
				}
			}
			foreach (PropertyInfo pProperty in tObject.GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (pProperty.GetIndexParameters().Length == 0 && pProperty.GetGetMethod() != null && pProperty.GetSetMethod() != null)
				{
					lst_pMembers.Add(pProperty);
				}
			}
			return lst_pMembers;
		}
	}
}
