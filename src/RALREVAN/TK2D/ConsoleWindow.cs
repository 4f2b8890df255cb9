/*
 * Shows a scrolling debug log on screen using tk2d sprites and buttons. Log wraps each message
 * into lines, appends them to a string history and advances a bottom-line index when the view was
 * already at the end. RepositionText then rebuilds one text object per visible line from that
 * index. The toggle button cycles the show state and starts a coroutine that animates the
 * background and arrow buttons between layouts read from JSONData, rebuilds the text and relabels
 * the toggle. The arrow buttons move the bottom index by one line. Create must run before
 * CycleWindowState or any button press, since the coroutine touches the widgets Create builds.
 */
#region Using Statements
using RALREVAN;
using System.Collections;
using System.Collections.Generic;
using SysMath = System.Math;
using UnityEngine;
#endregion

namespace RALREVAN.TK2D
{
	//--------------------------------------------
	// debug logging (to screen)
	public class ConsoleWindow : IDestroyable
	{
		#region Member Variables
		#region Enums

		public enum LocalSpriteDepth
		{
			Text,
			Buttons,
			Background,
			/// <summary>
			/// COUNT equals 3, the number of real entries, because LAST only aliases Background and
			/// adds no new value.
			/// </summary>
			COUNT,
			LAST = Background,
		}

		/// <summary>
		/// CycleWindowState moves through these in declaration order and wraps from Large back to
		/// Off.
		/// </summary>
		public enum ShowState
		{
			Off,
			Small,
			Large
		}
		#endregion Enums

		//----
		// Member Variables (General)
		GameObject m_pGameObject_Parent;
		/// <summary>
		/// One text object per currently visible line, destroyed and rebuilt on every
		/// RepositionText call.
		/// </summary>
		List<RALREVANText> m_lst_pText = new List<RALREVANText>();
		/// <summary>
		/// Every logged line in order, growing with each Log call; wrapped continuation lines are
		/// stored with a two-space indent.
		/// </summary>
		List<string> m_lst_strText = new List<string>();

		//----
		// Member Variables (Specific)
		Button m_pButton_Toggle;		// (m_eShowState == Off ? "\\/" : etc.)
		tk2dSprite m_pSprite_Background;
		Button m_pButton_UpArrow;		// "/\"
		Button m_pButton_DownArrow;		// "\/"

		int m_iMinimumSortingDepth = 0;
		int m_iRenderLayer;
		/// <summary>
		/// Index into m_lst_strText of the last visible line; with 5 stored lines, a value of 4
		/// means the view is scrolled to the end.
		/// </summary>
		int m_iIndexBottomLineShown = -1;	// 0 means top line is bottom line.  -1 means starting value.
		ShowState m_eShowState = ShowState.Off;
		#endregion Member Variables



		#region Constructor/Destructor
		// pParent: 
		// iRenderLayer: 
		public ConsoleWindow(GameObject pGameObject_Parent, int iRenderLayer, int iMinimumSortingDepth)
		{
			// Only stores settings; no widgets exist until Create runs.
			m_pGameObject_Parent = pGameObject_Parent;
			m_iRenderLayer = iRenderLayer;
			m_iMinimumSortingDepth = iMinimumSortingDepth;

			m_eShowState = ShowState.Off;
			m_iIndexBottomLineShown = -1;
		}
		#endregion Construction/Destruction



		#region Accessors
		public static bool AreAssetsLoaded()
		{
			// The check uses the white square texture, which the toggle, the arrows and the
			// background are all built from.
			return (MTLTK2D.Get.IsAtlasWithTextureNameLoaded(JSONData.Get.AssetMap_TK2D.ConsoleWindow.WhiteSquare_UpperLeft));
		}


		public ShowState GetShowState()
		{
			return (m_eShowState);
		}


		public void Log(string strText)
		{
			// Captured before appending, because once new lines are added the index no longer
			// matches the last line and the view would stop following new output.
			bool bIsScrolledToBottom = IsScrolledToBottom();

			List<string> lst_strLines;
			// A temporary text object is built only so its layout can split strText into display
			// lines, and it is released straight after.
			RALREVANText pText = new RALREVANText(JSONData.Get.AssetMap_TK2D.ConsoleWindow.TextConfig_Content, m_iMinimumSortingDepth, m_pGameObject_Parent.transform, MTLTK2D.Get.CurrentRenderLayer, strText);
			lst_strLines = pText.GetAllLines();
			RALREVANEngine.SafeDestroy(ref pText);

			// The first line is stored as is; each further wrapped line of the same message gets a
			// two-space indent.
			bool bIsFirstEntry = true;
			foreach (string strLine in lst_strLines)
			{
				if (bIsFirstEntry)
				{
					m_lst_strText.Add(strLine);
					bIsFirstEntry = false;
				}
				else
				{
					m_lst_strText.Add("  " + strLine);
				}
			}

			// Update display
			if (bIsScrolledToBottom)
			{
				// Example: from an empty history (index -1), a message that wraps to 3 lines moves
				// the index to 2, the new last line; if the user had scrolled up, the index stays
				// and the view does not move.
				m_iIndexBottomLineShown += lst_strLines.Count;
			}
			// Runs even when the window is Off, in which case the rebuilt text is hidden.
			RepositionText();
		}
		#endregion Accessors



		#region Functions
		public void Create()
		{
			// Every widget built below gets m_iRenderLayer; the matching pop follows the last
			// widget.
			MTLTK2D.Get.PushRenderLayer(m_iRenderLayer);

			//----
			Destroy();


			//---------------------------------------------
			// Create the console toggler
			m_pButton_Toggle = TK2DFactory.Get.CreateSlicedButton(
				null,
				JSONData.Get.AssetMap_TK2D.ConsoleWindow.WhiteSquare_UpperLeft,
				JSONData.Get.AssetMap_TK2D.ConsoleWindow.WhiteSquare_UpperLeft,
				JSONData.Get.AssetMap_TK2D.ConsoleWindow.Borders_Button,
				tk2dBaseSprite.Anchor.UpperLeft,
				JSONData.Get.AssetMap_TK2D.ConsoleWindow.TextConfig_Buttons,
				"\\/",
				m_iMinimumSortingDepth + 1,
				null,
				null,
				null,
				null,
				OnUp_Toggle,
				m_pGameObject_Parent.transform,
				false);
			m_pButton_Toggle.SetPositionXY(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Pos_ToggleButton.V2);
			m_pButton_Toggle.SetDimensions(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Size_ToggleButton.V2);
			m_pButton_Toggle.SetNormalColor(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Color_Button_Normal.ToColor());
			m_pButton_Toggle.SetPressedColor(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Color_Button_Pressed.ToColor());
			m_pButton_Toggle.SetNormalTextColor(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Color_ButtonText_Normal.ToColor());
			m_pButton_Toggle.SetPressedTextColor(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Color_ButtonText_Pressed.ToColor());


			//---------------------------------------------
			// Create the console background
			m_pSprite_Background = TK2DFactory.Get.CreateSprite(null, JSONData.Get.AssetMap_TK2D.ConsoleWindow.WhiteSquare_UpperLeft, m_iMinimumSortingDepth+2, m_pGameObject_Parent.transform);
			m_pSprite_Background.color = JSONData.Get.AssetMap_TK2D.ConsoleWindow.Color_Background.ToColor();
			m_pSprite_Background.SetPositionXY(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Pos_Background_Off.V2);		// (off-screen position)


			//---------------------------------------------
			// Create the up arrow
			m_pButton_UpArrow = TK2DFactory.Get.CreateSlicedButton(
				null,
				JSONData.Get.AssetMap_TK2D.ConsoleWindow.WhiteSquare_UpperLeft,
				JSONData.Get.AssetMap_TK2D.ConsoleWindow.WhiteSquare_UpperLeft,
				JSONData.Get.AssetMap_TK2D.ConsoleWindow.Borders_Button,
				tk2dBaseSprite.Anchor.UpperLeft,
				JSONData.Get.AssetMap_TK2D.ConsoleWindow.TextConfig_Buttons,
				"/\\",
				m_iMinimumSortingDepth + 1,
				null,
				null,
				null,
				null,
				OnUp_UpArrow,
				m_pGameObject_Parent.transform,
				false);
			m_pButton_UpArrow.SetPositionXY(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Pos_UpButton_Off.V2);		// (off-screen position)
			m_pButton_UpArrow.SetDimensions(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Size_UpButton.V2);
			m_pButton_UpArrow.SetNormalColor(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Color_Button_Normal.ToColor());
			m_pButton_UpArrow.SetPressedColor(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Color_Button_Pressed.ToColor());
			m_pButton_UpArrow.SetNormalTextColor(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Color_ButtonText_Normal.ToColor());
			m_pButton_UpArrow.SetPressedTextColor(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Color_ButtonText_Pressed.ToColor());


			//---------------------------------------------
			// Create the down arrow
			m_pButton_DownArrow = TK2DFactory.Get.CreateSlicedButton(
				null,
				JSONData.Get.AssetMap_TK2D.ConsoleWindow.WhiteSquare_UpperLeft,
				JSONData.Get.AssetMap_TK2D.ConsoleWindow.WhiteSquare_UpperLeft,
				JSONData.Get.AssetMap_TK2D.ConsoleWindow.Borders_Button,
				tk2dBaseSprite.Anchor.UpperLeft,
				JSONData.Get.AssetMap_TK2D.ConsoleWindow.TextConfig_Buttons,
				"\\/",
				m_iMinimumSortingDepth + 1,
				null,
				null,
				null,
				null,
				OnUp_DownArrow,
				m_pGameObject_Parent.transform,
				false);
			m_pButton_DownArrow.SetPositionXY(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Pos_DownButton_Off.V2);		// (off-screen position)
			m_pButton_DownArrow.SetDimensions(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Size_DownButton.V2);
			m_pButton_DownArrow.SetNormalColor(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Color_Button_Normal.ToColor());
			m_pButton_DownArrow.SetPressedColor(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Color_Button_Pressed.ToColor());
			m_pButton_DownArrow.SetNormalTextColor(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Color_ButtonText_Normal.ToColor());
			m_pButton_DownArrow.SetPressedTextColor(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Color_ButtonText_Pressed.ToColor());

			//----
			MTLTK2D.Get.PopRenderLayer();

			//----
			m_eShowState = ShowState.Off;
			m_iIndexBottomLineShown = -1;
			// Old and new state are both Off, so each frame of the coroutine sets the same Off
			// size and positions, and it finishes by labelling the toggle for Off.
			MTLTK2D.Get.StartCoroutine(TransitionConsoleWindow(m_eShowState, m_eShowState, 0.0f));
		}


		/// <summary>
		/// Removes the widgets and the visible text objects but keeps m_lst_strText, so lines
		/// logged earlier can be shown again after a later Create.
		/// </summary>
		public void Destroy()
		{
			//----------------------------------
			// Destroy the toggle button
			MTLTK2D.SafeDestroy(ref m_pButton_Toggle);


			//----------------------------------
			// Destroy the background
			MTLTK2D.SafeDestroy(ref m_pSprite_Background);


			//----------------------------------
			// Destroy the up button
			MTLTK2D.SafeDestroy(ref m_pButton_UpArrow);


			//----------------------------------
			// Destroy the down button
			MTLTK2D.SafeDestroy(ref m_pButton_DownArrow);


			//----------------------------------
			// Destroy the text
			RALREVANEngine.SafeDestroyAndClear(m_lst_pText);
		}


		/// <summary>
		/// The previous state is kept so the coroutine can interpolate from its layout to the new
		/// one.
		/// </summary>
		public void CycleWindowState()
		{
			ShowState eOldState = m_eShowState;
			switch (m_eShowState)
			{
				case ShowState.Off: m_eShowState = ShowState.Small; break;
				case ShowState.Small: m_eShowState = ShowState.Large; break;
				case ShowState.Large: m_eShowState = ShowState.Off; break;
			}
			MTLTK2D.Get.StartCoroutine(TransitionConsoleWindow(eOldState, m_eShowState, JSONData.Get.AssetMap_TK2D.ConsoleWindow.Time_Transition));
		}


		// Move the existing parts back to their starting positions
		public void RefreshForReload()
		{
			// Each widget is null-checked, so this can run before Create or after Destroy; only
			// positions are reset, not the background size or m_eShowState.
			if (m_pButton_Toggle != null)
			{
				m_pButton_Toggle.SetPositionXY(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Pos_ToggleButton.V2);
			}
			if (m_pSprite_Background != null)
			{
				m_pSprite_Background.SetPositionXY(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Pos_Background_Off.V2);
			}
			if (m_pButton_UpArrow != null)
			{
				m_pButton_UpArrow.SetPositionXY(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Pos_UpButton_Off.V2);
			}
			if (m_pButton_DownArrow != null)
			{
				m_pButton_DownArrow.SetPositionXY(JSONData.Get.AssetMap_TK2D.ConsoleWindow.Pos_DownButton_Off.V2);
			}
		}


		// Rebuild the visible text lines
		private void RepositionText()
		{
			MTLTK2D.Get.PushRenderLayer(m_iRenderLayer);

			// The line count comes from the current show state, so it must be read after any state
			// change.
			int iNumLinesShown = GetNumLinesShown();
			RALREVANEngine.SafeDestroyAndClear(m_lst_pText);
			int iLineDisplayIndex = 0;
			// The first content line is derived from the bottom index, so scrolling only needs to
			// change m_iIndexBottomLineShown.
			int iLineContentIndex = GetTopLineShown();
			// Lines start from the Small background position plus an offset, whichever state is
			// active.
			Vector2 pos = JSONData.Get.AssetMap_TK2D.ConsoleWindow.Pos_Background_Small.V2 + JSONData.Get.AssetMap_TK2D.ConsoleWindow.Pos_FirstEntry.V2;	// First line to be rendered goes at the top
			// Stops when the window is full or the stored lines run out, whichever comes first.
			while (iLineDisplayIndex < iNumLinesShown && iLineContentIndex < m_lst_strText.Count)
			{
				RALREVANText pText = new RALREVANText(JSONData.Get.AssetMap_TK2D.ConsoleWindow.TextConfig_Content, m_iMinimumSortingDepth, m_pGameObject_Parent.transform, MTLTK2D.Get.CurrentRenderLayer, m_lst_strText[iLineContentIndex]);
				// Colours alternate by screen row, not by content index, so a line's colour
				// changes as the view scrolls.
				pText.SetColor((iLineDisplayIndex % 2 == 0 ? JSONData.Get.AssetMap_TK2D.ConsoleWindow.Color_WindowText1.ToColor() : JSONData.Get.AssetMap_TK2D.ConsoleWindow.Color_WindowText2.ToColor()));
				pText.SetPositionXY(pos);

				//----
				// If our window is off, then automatically hide the text
				if (m_eShowState == ShowState.Off)
				{
					pText.Hide();
				}

				m_lst_pText.Add(pText);

				//----
				iLineDisplayIndex++;
				iLineContentIndex++;
				// Example: a spacing of (0,-2) and a line height of 20 moves the next line by
				// (0,-22).
				pos += JSONData.Get.AssetMap_TK2D.ConsoleWindow.Spacing_BetweenLines.V2 - new Vector2(0, pText.GetHeight());
			}
			MTLTK2D.Get.PopRenderLayer();
		}


		// i.e. Is Index of Bottom line shown the last string?
		bool IsScrolledToBottom()
		{
			// An empty history counts as scrolled to the end, so the first Log always moves the
			// view to show it.
			return (m_lst_strText.Count == 0 || m_iIndexBottomLineShown == m_lst_strText.Count - 1);
		}


		Vector2 GetPosition_Background(ShowState eState)
		{
			switch (eState)
			{
				case ShowState.Off: return (JSONData.Get.AssetMap_TK2D.ConsoleWindow.Pos_Background_Off.V2);
				case ShowState.Small: return (JSONData.Get.AssetMap_TK2D.ConsoleWindow.Pos_Background_Small.V2);
				case ShowState.Large: return (JSONData.Get.AssetMap_TK2D.ConsoleWindow.Pos_Background_Large.V2);
			}
			// Reached only for values outside the three declared states.
			return (new Vector2(0, 0));
		}


		Vector2 GetSize_Background(ShowState eState)
		{
			switch (eState)
			{
				case ShowState.Off: return (JSONData.Get.AssetMap_TK2D.ConsoleWindow.Size_Background_Off.V2);
				case ShowState.Small: return (JSONData.Get.AssetMap_TK2D.ConsoleWindow.Size_Background_Small.V2);
				case ShowState.Large: return (JSONData.Get.AssetMap_TK2D.ConsoleWindow.Size_Background_Large.V2);
			}
			return (new Vector2(0, 0));
		}


		Vector2 GetPosition_UpArrow(ShowState eState)
		{
			switch (eState)
			{
				case ShowState.Off: return (JSONData.Get.AssetMap_TK2D.ConsoleWindow.Pos_UpButton_Off.V2);
				// Small and Large share one on-screen arrow position; only the background changes
				// between them.
				case ShowState.Small: return (JSONData.Get.AssetMap_TK2D.ConsoleWindow.Pos_UpButton_On.V2);
				case ShowState.Large: return (JSONData.Get.AssetMap_TK2D.ConsoleWindow.Pos_UpButton_On.V2);
			}
			return (new Vector2(0, 0));
		}

		Vector2 GetPosition_DownArrow(ShowState eState)
		{
			switch (eState)
			{
				case ShowState.Off: return (JSONData.Get.AssetMap_TK2D.ConsoleWindow.Pos_DownButton_Off.V2);
				case ShowState.Small: return (JSONData.Get.AssetMap_TK2D.ConsoleWindow.Pos_DownButton_On.V2);
				case ShowState.Large: return (JSONData.Get.AssetMap_TK2D.ConsoleWindow.Pos_DownButton_On.V2);
			}
			return (new Vector2(0, 0));
		}

		int GetNumLinesShown()
		{
			// Every state but Large, Off included, uses the small count, which matters because
			// text is still rebuilt while Off.
			int iNumLinesShown = (m_eShowState == ShowState.Large ? JSONData.Get.AssetMap_TK2D.ConsoleWindow.NumLinesShown_Large : JSONData.Get.AssetMap_TK2D.ConsoleWindow.NumLinesShown_Small);
			return (iNumLinesShown);
		}


		int GetTopLineShown()
		{
			return (SysMath.Max(m_iIndexBottomLineShown - (GetNumLinesShown() - 1), 0));
		}
		#endregion Functions




		#region Event Response
		void OnUp_Toggle(tk2dUIItem item)
		{
			CycleWindowState();
		}


		void OnUp_DownArrow(tk2dUIItem item)
		{
			// Stops at the last stored line; with an empty history Count - 1 is -1, so the index
			// cannot move.
			if (m_iIndexBottomLineShown < m_lst_strText.Count - 1)
			{
				m_iIndexBottomLineShown++;
				RepositionText();
			}
		}


		void OnUp_UpArrow(tk2dUIItem item)
		{
			// Allowed only while earlier lines are hidden; since the top is the bottom minus a
			// fixed count, lowering the bottom by one also lowers the top by one, e.g. bottom 7
			// with 5 shown moves the top from 3 to 2.
			if (GetTopLineShown() > 0)
			{
				m_iIndexBottomLineShown--;
				RepositionText();
			}
		}
		#endregion Event Response




		#region Coroutines
		// Animate the window from one show state to another
		IEnumerator TransitionConsoleWindow(ShowState eOldState, ShowState eNewState, float fTime)
		{
			//----------------------------------
			// Are we closing the window?  If so, hide all existing text now.
			if (eNewState == ShowState.Off)
			{
				// Text is hidden at the start of a close, while opening shows text only after the
				// animation, through RepositionText.
				foreach (RALREVANText pText in m_lst_pText)
				{
					pText.Hide();
				}
			}


			//----------------------------------
			float fTimeElapsed;
			fTimeElapsed = 0.0f;
			do
			{
				//----
				fTimeElapsed += Time.deltaTime;
				// Progress is elapsed time over Time_Transition, clamped to 1 so the last frame
				// lands exactly on the target layout.
				float fPercent = Mathf.Min(fTimeElapsed / JSONData.Get.AssetMap_TK2D.ConsoleWindow.Time_Transition, 1.0f);

				//----
				Vector2 v2Size = Vector2.Lerp(GetSize_Background(eOldState), GetSize_Background(eNewState), fPercent);
				m_pSprite_Background.SetScaleForSize(v2Size);
				m_pSprite_Background.SetPositionXY(Vector2.Lerp(GetPosition_Background(eOldState), GetPosition_Background(eNewState), fPercent));
				m_pButton_UpArrow.SetPositionXY(Vector2.Lerp(GetPosition_UpArrow(eOldState), GetPosition_UpArrow(eNewState), fPercent));
				m_pButton_DownArrow.SetPositionXY(Vector2.Lerp(GetPosition_DownArrow(eOldState), GetPosition_DownArrow(eNewState), fPercent));

				// The frame wait is skipped once progress reaches 1, so the final layout is
				// applied and the loop exits in that same frame.
				if (fPercent != 1.0f) yield return CoroutineCaches.NextFrame;
			} while (fTimeElapsed < JSONData.Get.AssetMap_TK2D.ConsoleWindow.Time_Transition);


			//----------------------------------
			// Update the window, so it renders accordingly
			if (m_eShowState != ShowState.Off)
			{
				RepositionText();
			}


			//----------------------------------
			// Update the button text
			switch (m_eShowState)
			{
				// The toggle label reflects the state just reached: "\/" for Off, "\/ \/" for
				// Small and "/\" for Large.
				case ShowState.Off: m_pButton_Toggle.SetText("\\/"); break;
				case ShowState.Small: m_pButton_Toggle.SetText("\\/ \\/"); break;
				case ShowState.Large: m_pButton_Toggle.SetText("/\\"); break;
			}
		}
		#endregion Coroutines
	}
}
