using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;

using UnityEngine;

namespace RALREVAN
{
	// implement a singleton so that we are able to call debug methods from anywhere
	public sealed class RALREVANDebug : GameComponent
	{
		private static RALREVANDebug s_instance;
		
		// data
		private StreamWriter m_streamWriter_Archive = null;
		private StreamWriter m_streamWriter_Current = null;
		
		private Stopwatch m_stopWatch = null;
		
		// list for all attached loggers to do their thing
		private List<ILogger> m_lst_pLoggers = new List<ILogger>();
		
		/// <summary>
		/// The latest constructed instance replaces the static one; the finalizer clears it
		/// only while it is that instance.
		/// </summary>
		public RALREVANDebug()
		{
			s_instance = this;
		}
		
		~RALREVANDebug()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		
		
		// interface
		public static RALREVANDebug Get { get { return s_instance; } }
		
		public void RegisterLogger(ILogger pLogger)
		{
			m_lst_pLoggers.Add(pLogger);
		}
		
		// conditionals
		[Conditional("MTLDEBUG")]
		public static void Assert(bool bCondition, string strText)
		{
			if (bCondition == false)
			{
				throw new Exception(strText);
			}
		}
		
		[Conditional("MTLDEBUG")]
		public static void Expect(bool bCondition, string strText)
		{
		}

		[Conditional("MTLDEBUG")]
		public static void Log(string strText, string strContext = null, bool bSuppressFrameAndTime = false)
		{
			// allow to suppress output on send contexts
			if (strContext == null || DebugOptions.Get == null || DebugOptions.Get.ActiveLogContexts.Contains(strContext) == true)
			{
				string strTimeStampString;
				// Get must already exist; with MTLDEBUG defined and no instance this throws.
				if (Get.m_stopWatch != null)
				{
					// The shown delta is the time since the previous Log call, e.g. " (+1.250)",
					// after which the stopwatch restarts.
					strTimeStampString = " (+" + Get.m_stopWatch.Elapsed.TotalSeconds.ToString("#,0.000") + ")";

					Get.m_stopWatch.Reset();
					Get.m_stopWatch.Start();
				}
				else
				{
					Get.m_stopWatch = Stopwatch.StartNew();
					strTimeStampString = string.Empty;
				}
				
				string strFrameCountString = string.Empty;
				if (bSuppressFrameAndTime == false)
				{
					// Time.frameCount can throw when called off the main thread; the frame number
					// is then left blank.
					try
					{
						strFrameCountString = Time.frameCount.ToString("D8");
					}
					catch (Exception)
					{
					}
					
					strText = "#" + strFrameCountString + " : " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + strTimeStampString + " : " + strText;
				}
				
				// write text out to unity debugger
				UnityEngine.Debug.Log(strText);
				
				// tell all attached loggers to output the string
				foreach (ILogger pLogger in Get.m_lst_pLoggers)
				{
					pLogger.Log(strText);
				}
			}
		}
		
		
		// get debugging information
		[Conditional("MTLDEBUG")]
		public static void Breadcrumb()
		{
			StackTrace pStackTrace = new StackTrace( new StackFrame(1, true) );
			StackFrame pStackFrame = pStackTrace.GetFrame(0);

			string strDebug = pStackFrame.GetFileName();
			// Adding 7 skips "Assets" and the following separator; throws if the file name is
			// null, as it is without debug symbols.
			strDebug = strDebug.Substring( strDebug.IndexOf("Assets") + 7 );
		}

		[Conditional("MTLDEBUG")]
		public static void BreadcrumbThreadSafe()
		{
			StackTrace pStackTrace = new StackTrace( new StackFrame(1, true) );
			StackFrame pStackFrame = pStackTrace.GetFrame(0);
			
			string strDebug = pStackFrame.GetFileName();
			strDebug = strDebug.Substring( strDebug.IndexOf("Assets") + 7 );
			
			UnityEngine.Debug.Log(strDebug + ":" + pStackFrame.GetFileLineNumber());
		}
	}
}
