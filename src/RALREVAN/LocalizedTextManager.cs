using System;
using System.Collections.Generic;
using System.Linq;

namespace RALREVAN
{
	/// <summary>
	/// Resolves every text key once for a single language at load time into a landscape and a
	/// portrait string.
	/// </summary>
	public class LocalizedTextManager : GameComponent
	{
		// Types
		public struct ResolvedText
		{
			public string Landscape;
			public string Portrait;
		}

		// Members
		private static LocalizedTextManager s_instance;
		private string m_strLanguage;
		private Dictionary<string, ResolvedText> m_dct_strTextKey_to_pResolvedText = new Dictionary<string, ResolvedText>();
		
		// Initialization/Termination
		public LocalizedTextManager()
		{
			s_instance = this;
		}
		
		~LocalizedTextManager()
		{
			if (s_instance == this)
				s_instance = null;
		}


    	// Interface
    	public static LocalizedTextManager Get { get { return s_instance; } }
		public string Language { get { return m_strLanguage; } }
		
		public bool IsInitialized()
		{
			// The language is only set by Initialize, so a null language means it has not run yet.
			return m_strLanguage != null;
		}

		public void Initialize(Dictionary<string, List<Dictionary<string, string> > > dct_lst_LocalizedText, string strLanguage)
		{
			m_strLanguage = strLanguage;
			
			// Create a dictionary so we can know what key we've already resolved
			Dictionary<string, string> dct_strKey_to_strResolvedFor = new Dictionary<string, string>();

			// For each non-unit text key...
			string endOfListTextKey = null;

			const string defaultLanguage = "English";
			
			// string splitting consants
			const char indexOf_splitOptions_comma = ',';
			const char indexOf_splitOptions_space = ' ';
			char[] listSplitOptions = new char[]{ indexOf_splitOptions_comma, indexOf_splitOptions_space }; // comma and space
			
			// strings that specify screen needs
			string[] strList_screenKeys = Util.Screen.ScreenKeys;
			
			// Row order matters: a later row for the same key overwrites what an earlier row set.
			foreach (Dictionary<string, string> dct_property_to_value in dct_lst_LocalizedText["Default"])
			{
				string strTextKey = dct_property_to_value.GetString("Text Key");
					string strOrientation = dct_property_to_value.GetString_Optional("Orientation");
					string strScreenKeys = dct_property_to_value.GetString_Optional("Screen Keys");
					
					string strResolvedString = dct_property_to_value.GetString_Optional(strLanguage);
					
					// Get/create the resolved text value
					ResolvedText pResolvedText = m_dct_strTextKey_to_pResolvedText.TryGetValueOrInsertAndReturnNew(strTextKey);

					// filter for screens if specified
					if (strScreenKeys != null)
					{
						// Already resolved this text but preferred this override...
						string resolvedScreen = dct_strKey_to_strResolvedFor.TryGetValueOrReturnDefault(strTextKey);
						bool resolvedWithPreferred = false;
						bool usesDefaults = false;

						string[] specifiedScreens = strScreenKeys.Split(listSplitOptions, StringSplitOptions.RemoveEmptyEntries);

						// Handle strings which might be specialized (i.e. two different english strings depending on context)
						// loop over all multi screen String to see which one suits us the most
						foreach (string screenKey in strList_screenKeys)
						{
							if (screenKey == resolvedScreen)
							{
								// Reaching the already chosen screen first means nothing better
								// exists, so the row is kept only if it also targets that screen.
								usesDefaults = specifiedScreens.Contains(resolvedScreen);
								break;
							}
							else if (specifiedScreens.Contains(screenKey))
							{
								resolvedWithPreferred = true;
								// A higher priority screen wins and is remembered so lower
								// priority rows for this key are dropped later.
								dct_strKey_to_strResolvedFor[strTextKey] = screenKey;
								break;
							}
						}
						
						// If we've already resolved this text with the preferred text, or it's not the preferred text and isn't the default text, also skip it
						if (resolvedWithPreferred == false && usesDefaults == false)
						{
							// Rows with screen keys that match neither case are dropped entirely
							// and do not touch the stored text.
							continue;
						}
					}
					
					// Normalize resolved string
					if (string.IsNullOrEmpty(strResolvedString) && strLanguage != defaultLanguage)
					{
						// if its untranslated - use the english one
						strResolvedString = dct_property_to_value.GetString_Optional(defaultLanguage);
					}
					
					// Set the resolved string
					if (string.IsNullOrEmpty(strOrientation))
					{
						pResolvedText.Landscape = strResolvedString;
						pResolvedText.Portrait = strResolvedString;
					}
					else
					{
						if (strOrientation == "Landscape")
						{
							pResolvedText.Landscape = strResolvedString;
						}
						else if (strOrientation == "Portrait")
						{
							pResolvedText.Portrait = strResolvedString;
						}
						else
						{
							RALREVANDebug.Assert(false, "Unhandled case (probably for a new orientation) in LocalizedTextManager.");
						}
					}
					
					// Store out
					m_dct_strTextKey_to_pResolvedText[strTextKey] = pResolvedText;
					
					// Keep track of where the end of the list is, so we can add the end of list thing
					endOfListTextKey = strTextKey;
			}
		}
		
		public string GetLocalizedText(string strTextKey)
		{
			ResolvedText pResolvedText;
			if ( m_dct_strTextKey_to_pResolvedText.TryGetValue(strTextKey, out pResolvedText) == true )
			{
				// Picked per call, so the result follows the current orientation; either field can
				// be null if only one orientation row existed.
				string strReturnValue = DeviceOrientationHandler.IsLandscape ? pResolvedText.Landscape : pResolvedText.Portrait;
				if (strReturnValue != null && DebugOptions.Get.DoubleLocalizedText == true)
					return strReturnValue + " " + strReturnValue;
				return strReturnValue;
			}
			
			return null;
		}
	}
}
