/*
 * Drives a single-line text entry built from a tk2d sliced button, a text label and a blinking
 * cursor sprite, fed by the platform touch-screen keyboard. The constructor builds the box and
 * opens the keyboard. The owner must call Update every frame; it copies keyboard text into
 * m_strKBText, clamps and tidies it, then handles finish or cancel, or moves the cursor and
 * redraws the label. When input closes with nothing typed, a localized placeholder is stored as
 * the text and the button is re-enabled so a tap reopens the keyboard. The finished callback fires
 * once until ResetFinishedInput clears its flag.
 */
using UnityEngine;
using SimpleJSON;
using System;
using RALREVAN.Util;

namespace RALREVAN.TK2D
{
	public class TextInputBox : IDestroyable
	{
        // Data Structures
        public class JSON_TextInputBoxConfig : JSON_BaseSimple
        {
            /// <summary>
            /// Reads each field by its JSON key; the three nested configs are read as objects.
            /// </summary>
            public override void Deserialize(JSONNode pNode)
            {
                TextConfig_Text = pNode.GetObject<RALREVANText.JSON_TextConfig>("TextConfig_Text");
                ButtonConfig_Box = pNode.GetObject<JSON_AssetMap_TK2D.JSON_ButtonConfig>("ButtonConfig_Box");
                SpriteConfig_Cursor = pNode.GetObject<JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig>("SpriteConfig_Cursor");
                Time_CursorFlash = pNode.GetFloat("Time_CursorFlash");
                TextKey_Unselected = pNode.GetString("TextKey_Unselected");
                CharacterLimit = pNode.GetInt("CharacterLimit");
            }

            public RALREVANText.JSON_TextConfig TextConfig_Text;
            public JSON_AssetMap_TK2D.JSON_ButtonConfig ButtonConfig_Box;
            public JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig SpriteConfig_Cursor;
            public float Time_CursorFlash;
            public string TextKey_Unselected;    // This is what will be displayed if no text is entered.
            public int CharacterLimit;

            public JSON_TextInputBoxConfig()
            {}
            public JSON_TextInputBoxConfig(bool callBasePost)
                : base(callBasePost)
            {}
        };

        public TextInputBox(GameObject pParentObject, int iMinDepth, TextInputBox.JSON_TextInputBoxConfig pConfig, Action pAction_FinishedInput, bool bMustInput, string strInitialText)
        {
            m_pParentObject = pParentObject;
            m_pConfig = pConfig;
            m_pAction_FinishedInput = pAction_FinishedInput;
            m_bMustInput = bMustInput;
            m_strKBText = strInitialText;

            // The position parent sits at the origin at local depth iMinDepth, and the button,
            // label and cursor are created under it.
            m_pPositionParent = MTLTK2D.Get.CreateEmptyGameObject("Position Parent", m_pParentObject);
            m_pPositionParent.transform.SetPositionXY(Vector2.zero);
            m_pPositionParent.transform.SetLocalDepth(iMinDepth);
            
            m_pButton_TextBox = TK2DFactory.Get.CreateSlicedButton(null, m_pConfig.ButtonConfig_Box.Asset_Normal, m_pConfig.ButtonConfig_Box.Asset_Pressed, m_pConfig.ButtonConfig_Box.Borders, tk2dBaseSprite.Anchor.MiddleCenter, null, null, 
                (int)LocalSpriteDepth.TextBox, null, null, null, null, OnClick_TextBox, m_pPositionParent.transform, false);
            m_pButton_TextBox.SetDimensions(m_pConfig.ButtonConfig_Box.Size.V2);
            m_pButton_TextBox.SetPositionXY(m_pConfig.ButtonConfig_Box.Pos.V2);
            if (m_pConfig.ButtonConfig_Box.Color_Normal != null)
                m_pButton_TextBox.SetNormalColor(m_pConfig.ButtonConfig_Box.Color_Normal.ToColor());
            // A color key, when given, is applied after the raw color and so wins over it.
            if (! string.IsNullOrEmpty(m_pConfig.ButtonConfig_Box.ColorKey_Normal))
                m_pButton_TextBox.SetNormalColor(m_pConfig.ButtonConfig_Box.ColorKey_Normal.ColorizeKey());
            if (m_pConfig.ButtonConfig_Box.Color_Pressed != null)
                m_pButton_TextBox.SetPressedColor(m_pConfig.ButtonConfig_Box.Color_Pressed.ToColor());
            if (!string.IsNullOrEmpty(m_pConfig.ButtonConfig_Box.ColorKey_Pressed))
                m_pButton_TextBox.SetPressedColor(m_pConfig.ButtonConfig_Box.ColorKey_Pressed.ColorizeKey());

            // The button's collider starts disabled because the keyboard opens right away. It is
            // enabled again only when input ends or is canceled.
            DisableTextBoxButton();
            ShowKeyboard();
        }

        public bool MustInput
        {
            get
            {
                return m_bMustInput;
            }
        }

        public bool ShowingUnselectedText
        {
            get
            {
                return m_bShowingUnselectedText;
            }
        }

        public bool UpdateNativeInput
        {
            set
            {
                m_bUpdateNativeInput = value;
            }
        }

        public string Text
        {
            get
            {
                return m_strKBText;
            }
        }

        //
        // IDestroyable Interface
        //
        #region IDestroyable Implementation
        public void Destroy()
        {
            // The keyboard is closed before the visuals are destroyed; the parent object is only
            // dereferenced.
            HideKeyboard();

            MTLTK2D.SafeDestroy(ref m_pSprite_Cursor);
            MTLTK2D.SafeDestroy(ref m_pButton_TextBox);
            RALREVANEngine.SafeDestroy(ref m_pText);

            m_pParentObject = null;
        }
        #endregion

        public void Update(float fDeltaTime)
        {
            // While a rotation delay runs, nothing else is processed. The first such frame reopens
            // the keyboard that BeginRotationDelay closed, because ShowKeyboard opens one whenever
            // none is held. Text handling resumes once the delay reaches zero or below, about 120
            // frames at 60 fps for the 2-second delay.
            if (m_fRotationDelay > 0f)
            {
                m_fRotationDelay -= fDeltaTime;
                ShowKeyboard();
                return;
            }

            // Text is clamped and tidied before the finish and cancel checks, so they see the
            // cleaned string.
            GatherText();
            CorrectWhitespace();

            if (IsFinished())
            {
                // Trailing spaces are trimmed just before the callback, so the owner reads the
                // trimmed Text. The sent flag limits the callback to one call per
                // ResetFinishedInput.
                if (WasTextEntered())
                {
                    if (m_bSentFinishedInputAction == false)
                    {
                        m_strKBText = m_strKBText.TrimEnd();

                        m_pAction_FinishedInput.Invoke();
                        m_bSentFinishedInputAction = true;
                    }

                    HideKeyboard();
                    m_bShowingUnselectedText = false;
                    return;
                }

                // Finishing with empty text stores the localized placeholder as the text, which
                // makes WasTextEntered true from then on; m_bShowingUnselectedText is what tells
                // the placeholder apart from real input.
                m_strKBText = m_pConfig.TextKey_Unselected.LocalizeKey();
                EnableTextBoxButton();
                HideKeyboard();
                m_bShowingUnselectedText = true;
            }
            else if (DidCancel())
            {
                // Cancel is also reported whenever the keyboard is not visible, so while it is
                // closed this branch runs every frame and returns before the cursor and label
                // updates. Real text is kept and the box made tappable; empty text or a
                // placeholder is reset to the placeholder.
                if (WasTextEntered() && !m_bShowingUnselectedText)
                {
                    EnableTextBoxButton();
                    HideKeyboard();
                    m_bShowingUnselectedText = false;
                }
                else
                {
                    m_strKBText = m_pConfig.TextKey_Unselected.LocalizeKey();
                    EnableTextBoxButton();
                    HideKeyboard();
                    m_bShowingUnselectedText = true;
                }
                return;
            }

            // Reached only while input is open and neither finished nor canceled.
            UpdateCursorPosition();
            UpdateCursorTimer(fDeltaTime);

            RefreshDisplayText();
        }

        //
        // Convenience Functions
        //
        public enum LocalSpriteDepth : int
        {
            /// <summary>
            /// Local depth slots for the box's parts. TextBox sets the button's depth; COUNT
            /// evaluates to 3, and LAST aliases TextBox.
            /// </summary>
            Text = 0,
            Cursor = 1,
            TextBox = 2,
            COUNT,
            LAST = TextBox
        };

        public void ShowKeyboard()
        {
            if (m_kb == null)
            {
                // Hides the platform's own input field above the keyboard, so the user sees this
                // box's label and cursor. A keyboard is opened only when none is held, seeded with
                // the current text and with autocorrection off.
                TouchScreenKeyboard.hideInput = true;
                m_kb = TouchScreenKeyboard.Open(m_strKBText, TouchScreenKeyboardType.Default, false);
            }

            m_bKeyboardIsActive = true;
        }

        public void FinishedInput()
        {
            // Makes IsFinished report true on the next Update, whatever the keyboard state.
            m_bFinishedInput = true;
        }

        public void ResetFinishedInput()
        {
            m_bFinishedInput = false;
            // Clearing the sent flag lets the finished callback fire again on the next finish.
            m_bSentFinishedInputAction = false;
        }

        /// <summary>
        /// Maps the raw text to what the label shows. With UpdateNativeInput on, the formatted
        /// string is also written into the keyboard, and GatherText reads it back next frame, so
        /// the formatter then receives its own earlier output.
        /// </summary>
        public delegate string del_FormatTextAction(string strInputText);

        public void SetFormatTextAction(del_FormatTextAction pAction_FormatText)
        {
            m_pAction_FormatText = pAction_FormatText;
        }

        public void ResetText()
        {
            ResetFinishedInput();

            // Clears the text and redraws at once rather than on the next Update.
            m_strKBText = string.Empty;
            RefreshDisplayText();
        }

        public void BeginRotationDelay()
        {
            HideKeyboard();
            // Closes the keyboard and makes Update skip text handling for two seconds.
            m_fRotationDelay = 2.0f;
        }

        void OnClick_TextBox(tk2dUIItem pItem)
        {
            // Tapping while the placeholder shows clears it, so the keyboard opens empty instead
            // of holding the placeholder text.
            if (m_bShowingUnselectedText)
            {
                m_strKBText = string.Empty;
                m_bShowingUnselectedText = false;
            }

            ShowKeyboard();
            // Turning the collider off while typing makes further taps on the box do nothing.
            DisableTextBoxButton();
        }

        void HideKeyboard()
        {
            if (m_kb != null)
            {
                // Setting active false closes the keyboard. Dropping the reference makes the
                // keyboard checks report inactive and lets ShowKeyboard open a fresh one.
                m_kb.active = false;
                m_kb = null;
            }

            m_bKeyboardIsActive = false;
        }

        void EnableTextBoxButton()
        {
            m_pButton_TextBox.EnableCollider();
        }

        void DisableTextBoxButton()
        {
            m_pButton_TextBox.DisableCollider();
        }

        void UpdateCursorPosition()
        {
            var pConfig = m_pConfig.SpriteConfig_Cursor;

            // Create the Cursor if necessary
            if (m_pSprite_Cursor == null)
            {
                // The cursor is created lazily on render layer 9, which is pushed and popped so
                // the shared current layer is restored. Its color key, when set, overrides the raw
                // color.
                MTLTK2D.Get.PushRenderLayer(9);
                m_pSprite_Cursor = TK2DFactory.Get.CreateSlicedSprite(null, pConfig.Asset, pConfig.Borders, 1f, m_pPositionParent.transform);
                m_pSprite_Cursor.anchor = pConfig.Anchor;
                if (pConfig.Color != null)
                    m_pSprite_Cursor.SetColor(pConfig.Color.ToColor());
                if (!string.IsNullOrEmpty(pConfig.ColorKey))
                    m_pSprite_Cursor.SetColor(pConfig.ColorKey.ColorizeKey());
                MTLTK2D.Get.PopRenderLayer();
            }

            // Position the Cursor
            if (m_pText != null)
            {
                // Store full-length string
                var strFull = m_pText.GetText();
                var iLength = strFull.Length;
                // Substring(0, Length) is the whole string, so the stubbed text equals the full
                // text and the cursor lands at the label's right edge.
                var strReplacement = strFull.Substring(0, iLength);

                // Position at the Initial Position
                Vector2 vInitialPos = m_pText.GetPositionXY();
                // The label's x is treated as its horizontal center. With x 100 and width 40, the
                // left edge is 80, and adding the width puts the cursor at 120.
                vInitialPos.x = vInitialPos.x - (m_pText.GetWidth() / 2f);

                // Replace with stubbed text
                m_pText.SetText(strReplacement);

                // Position cursor at the end of the string
                vInitialPos.x = vInitialPos.x + m_pText.GetWidth();

                // Replace string with full string
                m_pText.SetText(strFull);

                m_pSprite_Cursor.SetPositionXY(vInitialPos.GetRoundedVector());
                // The position is rounded to whole units, and the cursor's size follows the
                // label's automatic font scaling.
                m_pSprite_Cursor.SetDimensions(pConfig.Size.V2 * m_pText.GetAutoSizeFontScale());
            }
            else
            {
                // Before the label exists, the cursor sits at the configured text position at its
                // base size.
                m_pSprite_Cursor.SetPositionXY(m_pConfig.TextConfig_Text.Pos.V2);
                m_pSprite_Cursor.SetDimensions(pConfig.Size.V2);
            }
        }

        void UpdateCursorTimer(float fDeltaTime)
        {
            if (m_bShowingUnselectedText)
            {
                m_pSprite_Cursor.Hide();
            }
            else
            {
                m_fTimer_CursorFlash += fDeltaTime;
                // Visibility toggles each time the timer reaches Time_CursorFlash, and the timer
                // restarts at zero, dropping any overshoot. With 0.5 and frames of 0.3, the timer
                // reaches 0.3, then 0.6, toggles and resets.
                if (m_fTimer_CursorFlash >= m_pConfig.Time_CursorFlash)
                {
                    m_fTimer_CursorFlash = 0f;
                    m_pSprite_Cursor.ToggleShow();
                }
            }
        }

        void GatherText()
        {
            if (m_kb != null && m_kb.active)
            {
                // Text is copied only from an open keyboard. Any change makes the cursor visible
                // at once instead of waiting for the next blink.
                if (m_strKBText != m_kb.text && m_pSprite_Cursor != null)
                    m_pSprite_Cursor.Show();

                m_strKBText = m_kb.text;
            }
            
            //we should still cut limit even if keyboard is closed
            if (m_strKBText.Length > m_pConfig.CharacterLimit)
            {
                // Clamps to CharacterLimit and pushes the result back so the keyboard does not
                // keep the extra characters. With a limit of 10, a 12-character entry keeps its
                // first 10; a limit of zero empties the text every frame.
                m_strKBText = m_strKBText.Substring(0, m_pConfig.CharacterLimit);

                if (m_kb != null)
                    m_kb.text = m_strKBText;
            }
        }

        void CleanKBTextCharacters()
        {
            if (m_pText != null)
            {
                // Every occurrence of a character the label cannot draw becomes '*'. This
                // single-character swap keeps the length, so indexing by the original count stays
                // in range. Nothing is replaced until the label exists, so the first refresh shows
                // the text unchecked.
                int iCharCount = m_strKBText.Length;
                for (int ix = 0; ix < iCharCount; ++ix)
                {
                    char c = m_strKBText[ix];
                    if (!m_pText.CharacterValid(c))
                        m_strKBText = m_strKBText.Replace(c, '*');
                }
            }
        }

        void RefreshDisplayText()
        {
            CleanKBTextCharacters();

            string strDisplayText = m_strKBText;
            // A null result from the formatter shows an empty label and is not sent to the
            // keyboard.
            if (m_pAction_FormatText != null)
                strDisplayText = m_pAction_FormatText(strDisplayText);

            if (m_pText == null)
            {
                MTLTK2D.Get.PushRenderLayer(9);
                // The label is created on render layer 9 the first time; after that only its text
                // is replaced.
                m_pText = new RALREVANText(m_pConfig.TextConfig_Text, 0f, m_pPositionParent.transform, MTLTK2D.Get.CurrentRenderLayer, strDisplayText ?? string.Empty);
                MTLTK2D.Get.PopRenderLayer();
            }
            else
            {
                m_pText.SetText(strDisplayText ?? string.Empty);
            }

            if (strDisplayText != null)
            {
                if (m_bUpdateNativeInput && m_kb != null)
                    m_kb.text = strDisplayText;
            }
        }

        bool IsKeyboardActive()
        {
            return m_kb != null && m_kb.active;
        }

        bool IsFinished()
        {
            if (m_bFinishedInput)
                return true;

            // A keyboard's done flag counts only while it is still active.
            if (IsKeyboardActive())
                return m_kb.done;

            return false;
        }

        bool DidCancel()
        {
            // This is true whenever the platform keyboard is not visible, even if none was ever
            // opened here.
            return (m_kb != null && m_kb.wasCanceled) || (!TouchScreenKeyboard.visible);
        }

        bool WasTextEntered()
        {
            return !string.IsNullOrEmpty(m_strKBText);
        }

        void CorrectWhitespace()
        {
            // Only the space character is handled. The leading space is removed once, before
            // doubles are collapsed, so "  a   b" becomes " a b" on this frame and "a b" on the
            // next.
            if (WasTextEntered())
            {
                // If the first character in the text box is a space, delete it
                if (m_strKBText[0] == ' ')
                    m_strKBText = m_strKBText.Remove(0, 1);

                // Remove any instances of consecutive whitespace
                while (m_strKBText.Contains("  "))
                    m_strKBText = m_strKBText.Replace("  ", " ");
            }
        }

        private TextInputBox.JSON_TextInputBoxConfig m_pConfig;
        private System.Action m_pAction_FinishedInput;
        private del_FormatTextAction m_pAction_FormatText;

        private GameObject m_pParentObject;
        private GameObject m_pPositionParent;

        private TouchScreenKeyboard m_kb;
        private RALREVANText m_pText;
        private Button m_pButton_TextBox;
        private tk2dSlicedSprite m_pSprite_Cursor;
        private bool m_bMustInput;
        /// <summary>
        /// Holds the raw entered text, or the placeholder while m_bShowingUnselectedText is set.
        /// </summary>
        private string m_strKBText;
        private bool m_bFinishedInput;
        private bool m_bSentFinishedInputAction;
        private bool m_bKeyboardIsActive;
        private float m_fTimer_CursorFlash;
        private bool m_bShowingUnselectedText;
        /// <summary>
        /// Starts negative so Update runs normally until BeginRotationDelay sets it.
        /// </summary>
        private float m_fRotationDelay = -1f;
        private bool m_bUpdateNativeInput;

        private const float ROTATION_DELAY = 2.0f;
    };
}
