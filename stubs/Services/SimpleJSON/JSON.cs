// Stands in for SimpleJSON's parser entry point (JSON.Parse), reading the text with System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		private static readonly JsonDocumentOptions s_pOptions = new JsonDocumentOptions
		{
			AllowTrailingCommas = true,
			CommentHandling = JsonCommentHandling.Skip,
		};

		/// <summary>
		/// Parses JSON text into a node tree; throws JsonException on text that is not JSON.
		/// </summary>
		public static JSONNode Parse(string strJSON)
		{
			using (JsonDocument pDocument = JsonDocument.Parse(strJSON.TrimStart('\uFEFF'), s_pOptions))
			{
				return Convert(pDocument.RootElement);
			}
		}

		private static JSONNode Convert(JsonElement pElement)
		{
			switch (pElement.ValueKind)
			{
				case JsonValueKind.Object:
					JSONClass pObject = new JSONClass();
					foreach (JsonProperty pProperty in pElement.EnumerateObject())
					{
						pObject.Add(pProperty.Name, Convert(pProperty.Value));
					}
					return pObject;
				case JsonValueKind.Array:
					JSONArray pArray = new JSONArray();
					foreach (JsonElement pItem in pElement.EnumerateArray())
					{
						pArray.Add(Convert(pItem));
					}
					return pArray;
				case JsonValueKind.String:
					return JSONValue.CreateString(pElement.GetString());
				case JsonValueKind.Number:
					return JSONValue.CreateNumber(pElement.GetRawText());
				case JsonValueKind.True:
					return JSONValue.CreateBoolean(true);
				case JsonValueKind.False:
					return JSONValue.CreateBoolean(false);
				default:
					return JSONValue.CreateNull();
			}
		}
	}
}
