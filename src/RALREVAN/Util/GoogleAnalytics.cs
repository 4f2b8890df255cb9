/*
 * Sends usage hits from a Unity app to the Google Analytics collect endpoint. Callers first store
 * a Settings object with SetSettings; until then every logging method returns without sending.
 * Each public log call fills a Hashtable with the shared default fields and its own hit fields. It
 * then starts a coroutine on the engine object that URL-encodes the table into a body and posts
 * it. Ecommerce logging waits for the transaction hit's request to finish before it starts one
 * item hit per item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace RALREVAN.Util
{
	public sealed class GoogleAnalytics
	{		
		/// <summary>
		/// AccountId is sent as the tracking id and ClientId as the client id on every hit, and the
		/// three Application fields are sent as they are.
		/// </summary>
		public class Settings
		{
			public string ApplicationName;
			public string ApplicationVersion;
			public string ApplicationId;
			
			public string ClientId;
			public string AccountId;
		}
		
		/// <summary>
		/// Price is a string and is sent unparsed. Quantity defaults to 1, so an item whose
		/// quantity is never set still reports one unit.
		/// </summary>
		public class EcommerceItem
		{
			public string Name;
			public string Price;
			public int Quantity = 1;
			public string SKU;
			public string Category;
			public string CurrencyCode;
		}
		
		#region Constants
		
		// Parameters
		const string version			= "v";
		/// <summary>
		/// Each constant is a query-string key in the posted body; the value stored under it in the
		/// request table becomes that key's value.
		/// </summary>
		const string trackingId			= "tid";
		const string clientId			= "cid";
		const string hitType			= "t";

		const string documentHostName	= "dh";
		const string documentPath		= "dp";
		const string documentTitle		= "dt";
		const string screenResolution	= "sr";
		
		const string eventCategory		= "ec";
		const string eventAction		= "ea";
		const string eventLabel			= "el";
		const string eventValue			= "ev";
		const string sessionControl		= "sc";
		const string applicationName	= "an";
		const string applicationVersion	= "av";
		const string screenName			= "cd";
		const string applicationInstallerId = "aiid";
		const string applicationId 		= "aid";
		const string customDimensionPrefix = "cd";
		const string customMetricPrefix = "cm";
		
		const string transactionId 		= "ti";
		const string transactionAffiliation = "ta";
		const string transactionRevenue = "tr";
		const string transactionShipping	= "ts";
		const string transactionTax		= "tt";
		const string currencyCode		= "cu";
		
		const string itemName			= "in";
		const string itemPrice			= "ip";
		const string itemQuantity		= "iq";
		const string itemCode			= "ic";
		const string itemVariation		= "iv";
		
		#endregion
		
		/// <summary>
		/// Static and shared by all calls, so the most recent SetSettings applies to every later
		/// hit.
		/// </summary>
		static Settings settings;
		
		/// <summary>
		/// Sets the settings for the current session
		/// </summary>
		public static void SetSettings(Settings settings)
		{
			GoogleAnalytics.settings = settings;
		}
		
		/// <summary>
		/// Call to initialize session data
		/// </summary>
		public static void StartSession()
		{
			// With no settings nothing is sent, and setDefaultRequestParams is never reached with
			// a null settings object.
			if( settings == null )
				return;
			
			Hashtable requestParams = new Hashtable();
			setDefaultRequestParams(requestParams);
			
			requestParams[hitType]			= "event";
			requestParams[eventCategory]	= "Session";
			requestParams[eventAction]		= "Start";
			// This session-control value ties the hit to the start of a session; EndSession sends
			// "end" the same way.
			requestParams[sessionControl]	= "start";
			
			SubmitToAnalytics( requestParams );
		}
		
		/// <summary>
		/// Call to close out a session
		/// </summary>
		public static void EndSession()
		{
			if( settings == null )
				return;
			
			Hashtable requestParams = new Hashtable();
			setDefaultRequestParams(requestParams);
			
			requestParams[hitType]			= "event";
			requestParams[eventCategory]	= "Session";
			requestParams[eventAction]		= "End";
			requestParams[sessionControl]	= "end";
			
			SubmitToAnalytics( requestParams );
		}
		
		/// <summary>
		/// Call to log a page
		/// </summary>
		public static void LogPage(string page)
		{
			if( settings == null )
				return;
			
			Hashtable requestParams = new Hashtable();
			setDefaultRequestParams(requestParams);
			
			requestParams[hitType]			= "screenview";
			requestParams[screenName]		= page;
			
			SubmitToAnalytics( requestParams );
		}

		/// <summary>
		/// Logs an event.
		/// </summary>
		public static void LogEvent(string page, string category, string action)
		{ LogEvent( page, category, action, string.Empty, 0, null, null ); }

		/// <summary>
		/// These shorter overloads fill the missing arguments with empty or null values and pass
		/// them to the full overload.
		/// </summary>
		public static void LogEvent(string page, string category, string action, string opt_label, int opt_value)
		{ LogEvent( page, category, action, opt_label, opt_value, null, null ); }
		
		public static void LogEvent(string page, string category, string action, string opt_label, int opt_value, Dictionary<int, string> cust_dimension)
		{ LogEvent( page, category, action, opt_label, opt_value, cust_dimension, null ); }
		
		public static void LogEvent(string page, string category, string action, string opt_label, int opt_value, Dictionary<int, string> cust_dimension, Dictionary<int, int> cust_metric)
		{
			if( settings == null )
				return;
			
			Hashtable requestParams = new Hashtable();
			setDefaultRequestParams(requestParams);

			requestParams[hitType]			= "event";
			if( !string.IsNullOrEmpty( page ) )
				requestParams[screenName] = page;
			
			requestParams[eventCategory]	= category;
			requestParams[eventAction]		= action;
			// The label and the value are only sent together. For example, LogEvent("Menu", "UI",
			// "Click", "", 5) sends no ev field, and the 5 is dropped.
			if( !string.IsNullOrEmpty( opt_label ) )
			{
				requestParams[eventLabel]	= opt_label;
				requestParams[eventValue]	= opt_value;
			}
			
			if( cust_dimension != null )
			{
				// The dimension index is appended to the prefix, so key 3 with value "Gold"
				// becomes cd3=Gold. Custom metrics below build their keys the same way with cm.
				foreach( KeyValuePair<int, string> KV in cust_dimension )
					requestParams[customDimensionPrefix + KV.Key.ToString()] = KV.Value;
			}
			
			if( cust_metric != null )
			{
				foreach( KeyValuePair<int, int> KV in cust_metric )
					requestParams[customMetricPrefix + KV.Key.ToString()] = KV.Value;
			}
			
			SubmitToAnalytics(requestParams);
		}
		
		/// <summary>
		/// Logs ecommerce, overload with extra parameters if needed
		/// </summary>
		public static void LogEcommerce(string TransactionId, string Revenue, string CurrencyCode, params EcommerceItem[] Items)
		{ LogEcommerce( TransactionId, null, Revenue, null, null, CurrencyCode, Items ); }
		
		public static void LogEcommerce(string TransactionId, string Revenue, string CurrencyCode, IEnumerable<EcommerceItem> Items)
		{ LogEcommerce( TransactionId, null, Revenue, null, null, CurrencyCode, Items ); }
		
		public static void LogEcommerce(string TransactionId, string Affiliation, string Revenue, string Shipping, string Tax, string CurrencyCode, IEnumerable<EcommerceItem> Items)
		{ 
			// Returns at once; the hits are posted later by coroutines running on the engine
			// object.
			RALREVANEngine.Get.StartCoroutine( LogEcommerce_Coroutine( TransactionId, Affiliation, Revenue, Shipping, Tax, CurrencyCode, Items ) );
		}
		
		private static IEnumerator LogEcommerce_Coroutine(string TransactionId, string Affiliation, string Revenue, string Shipping, string Tax, string CurrencyCode, IEnumerable<EcommerceItem> Items)
		{
			if( settings == null )
				yield break;
			
			// first log transaction
			Hashtable requestParams = new Hashtable();
			setDefaultRequestParams(requestParams);
			
			requestParams[hitType]			= "transaction";
			requestParams[transactionId]	= TransactionId;
			if( !string.IsNullOrEmpty(Affiliation) )
				requestParams[transactionAffiliation]	= Affiliation;
			requestParams[transactionRevenue]	= Revenue;
			if( !string.IsNullOrEmpty(Tax) )
				requestParams[transactionTax]		= Tax;
			if( !string.IsNullOrEmpty(Shipping) )
				requestParams[transactionShipping]	= Shipping;
			requestParams[currencyCode]		= CurrencyCode;
			
			// Waits until the transaction hit's request completes, so that hit is sent before any
			// item hit.
			yield return RALREVANEngine.Get.StartCoroutine( SubmitToAnalytics_Coroutine( requestParams ) );

			// An empty Items sequence sends only the transaction hit. Item hits after it are
			// started without waiting, so they may be in flight together.
			foreach( EcommerceItem Item in Items )
			{
				requestParams = new Hashtable();
				setDefaultRequestParams(requestParams);
				
				requestParams[hitType]			= "item";
				requestParams[transactionId]	= TransactionId;
				// Each item carries its own currency code, which can differ from the
				// transaction's.
				requestParams[currencyCode]		= Item.CurrencyCode;
				requestParams[itemName]			= Item.Name;
				if( !string.IsNullOrEmpty(Item.Price) )
					requestParams[itemPrice]	= Item.Price;
				requestParams[itemQuantity]		= Item.Quantity;
				if( !string.IsNullOrEmpty(Item.SKU) )
					requestParams[itemCode]		= Item.SKU;
				if( !string.IsNullOrEmpty(Item.Category) )
					requestParams[itemVariation]= Item.Category;

				SubmitToAnalytics( requestParams );
			}
		}
		
		#region Private Methods
		
		static IEnumerator Handle_GoExecutePage( string url, string Data )
		{
			byte[] Raw = Encoding.ASCII.GetBytes( Data );
			WWW www = new WWW(url, Raw);
			yield return www;
		}
		
		static void setDefaultRequestParams(IDictionary requestParams)
		{
			// Every hit carries these fields. Callers must check that settings is non-null first, because
			// this method reads it without a check.
			requestParams[version]			= 1;
			requestParams[trackingId]		= settings.AccountId;
			requestParams[clientId]			= settings.ClientId;

			requestParams[applicationName]	= settings.ApplicationName;
			requestParams[applicationVersion]	= settings.ApplicationVersion;
			requestParams[applicationId]	= settings.ApplicationId;
			// Reports the display's current resolution, for example "1920x1080".
			requestParams[screenResolution]= UnityEngine.Screen.currentResolution.width + "x" + UnityEngine.Screen.currentResolution.height;
		}
		
		static void SubmitToAnalytics(IDictionary requestParams)
		{
			RALREVANEngine.Get.StartCoroutine( SubmitToAnalytics_Coroutine( requestParams ) );
		}
		
		static IEnumerator SubmitToAnalytics_Coroutine(IDictionary requestParams)
		{
			// The whole body is built before the first yield. Because Unity coroutines run on the
			// main thread, no other hit touches the builder while it is built.
			StringBuilder pBuilder = RALREVAN.Util.Text.GetSharedStringBuilder();
			foreach (string key in requestParams.Keys)
			{
				if (pBuilder.Length != 0)
					pBuilder.Append("&");
				pBuilder.Append(key);
				pBuilder.Append("=");
				// Keys are written raw and values are escaped, so a page "Main Menu" becomes
				// cd=Main%20Menu. A null value becomes an empty string through Convert.ToString.
				pBuilder.Append(Uri.EscapeDataString(Convert.ToString(requestParams[key])));
			}
			
			string queryString = pBuilder.ToString();
			string url = "http://www.google-analytics.com/collect";
			yield return RALREVANEngine.Get.StartCoroutine( Handle_GoExecutePage( url, queryString ) );
		}
		
		/// <summary>
		/// Returns a new random GUID in its hyphenated 36-character text form.
		/// </summary>
		public static string CreateUUID()
		{
			return Guid.NewGuid().ToString();
		}
		
		/// <summary>
		/// Counts whole seconds from 1970-01-01 to the current local time and drops fractions. For
		/// example, a span of 1 day, 2 h, 3 min and 4 s gives (24+2)*3600 + 3*60 + 4 = 93784.
		/// </summary>
		static long GetEpochTime()
		{
			DateTime t = DateTime.Now;
			DateTime epochStart = System.Convert.ToDateTime("1/1/1970 0:00:00 AM");
			TimeSpan epochTime = t.Subtract(epochStart);
			return (epochTime.Days * 24 + epochTime.Hours) * 60 * 60 +
									epochTime.Minutes * 60 + 
									epochTime.Seconds;
		}
		#endregion
	}
}
