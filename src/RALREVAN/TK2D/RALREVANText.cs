/*
 * Wraps a TextMesh Pro text object built from JSON configuration, optionally paired with a second
 * background copy that mirrors it. Font and text settings are deserialized into the two nested
 * config classes. The constructor then instantiates a font prefab and resolves font size, text,
 * color, position, alignment, container size, wrapping and auto-size. Last, for the foreground
 * only, it builds the background copy as a child of its own transform. Most setters apply to the
 * wrapped TextMeshPro and then forward the same call to the background copy, so the two stay in
 * step. Measurement helpers read TextMesh Pro's per-line and per-character text info to report
 * bounds, character and line positions, and the text of each line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using TMPro;

namespace RALREVAN.TK2D
{
    /// <summary>
    /// Owns one TextMeshPro component and, when the font config has a background font, one nested
    /// instance of itself that serves as the background; Destroy tears down both.
    /// </summary>
    public class RALREVANText : IDestroyable
    {
        /// <summary>
        /// Multiplier applied to every absolute size read from config (FontSize, AutoSize_Min,
        /// AutoSize_Max and keyed sizes), so a configured 2.4 becomes a TextMesh Pro size of 24.
        /// Ratio-based auto-size limits are not multiplied again because they scale the already
        /// multiplied fontSize, and LineSpacing is not multiplied at all.
        /// </summary>
        private const float FONT_SIZE_FUDGE = 10f;

        // --------------------------------------------------------------------

        public class JSON_FontConfig : Util.JSON_BaseSimple
        {
            /// <summary>
            /// Font and Color are read as required fields, while Font_BG and Color_BG are optional.
            /// A non-null Font_BG is what makes the constructor build a background copy, and that
            /// copy takes its color from Color_BG.
            /// </summary>
            public ScreenFont Font;
            public ScreenFont Font_BG;
            /// <summary>
            /// Color arrays become a Color through the ToColor extension when the text is built.
            /// </summary>
            public int[] Color;
            public int[] Color_BG;

            // ------------------------------------

            public JSON_FontConfig() { }
            public JSON_FontConfig(bool callBasePost) : base(callBasePost) { }

            public override void Deserialize(SimpleJSON.JSONNode pNode)
            {
                Font = pNode.GetObject<ScreenFont>("Font");
                Font_BG = pNode.GetObject_Optional<ScreenFont>("Font_BG");

                Color = pNode.GetIntArray("Color");
                Color_BG = pNode.GetIntArray_Optional("Color_BG");
            }
        }

        // --------------------------------------------------------------------

        public class JSON_TextConfig : Util.JSON_BaseSimple
        {
            /// <summary>
            /// Names the entry looked up in FontMap_TK2D.FontConfigs when no font config is passed
            /// to the constructor.
            /// </summary>
            public string Font;
            /// <summary>
            /// FontSize takes precedence over FontSizeKey; the constructor reads FontSizeKey
            /// whenever FontSize is null, so one of the two must be present.
            /// </summary>
            public ScreenFloat FontSize;
            public string FontSizeKey;
            public TextAlignmentOptions Alignment = TextAlignmentOptions.Midline;
            public ScreenVector2 Pos;
            /// <summary>
            /// Color beats ColorKey, which beats the font config's Color; the background copy
            /// ignores all three and uses Color_BG.
            /// </summary>
            public int[] Color;
            public string ColorKey;
            public TextAnchor AnchorWithinParent;
            public ScreenVector2 ContainerSize;
            public bool WordWrap;
            public bool AutoSize;
            public ScreenFloat AutoSize_Min;
            /// <summary>
            /// Ratio fields multiply the resolved font size and count only when above zero;
            /// explicit AutoSize_Min and AutoSize_Max values win over them.
            /// </summary>
            public float AutoSize_MinRatio;
            public ScreenFloat AutoSize_Max;
            public float AutoSize_MaxRatio;
            public TextOverflowModes OverflowMode;
            /// <summary>
            /// Passed to TextMesh Pro as is, without FONT_SIZE_FUDGE.
            /// </summary>
            public ScreenFloat LineSpacing;

            /// <summary>
            /// Required; it is localized to give the initial text when the constructor receives no
            /// explicit string.
            /// </summary>
            public string TextKey;

            // ------------------------------------

            public JSON_TextConfig() { }
            public JSON_TextConfig(bool callBasePost) : base(callBasePost) { }

            public override void Deserialize(SimpleJSON.JSONNode pNode)
            {
                Font = pNode.GetString("Font");
                FontSize = pNode.GetObject_Optional<ScreenFloat>("FontSize");
                FontSizeKey = pNode.GetString_Optional("FontSizeKey");
                Pos = pNode.GetObject_Optional<ScreenVector2>("Pos");
                Color = pNode.GetIntArray_Optional("Color");
                ColorKey = pNode.GetString_Optional("ColorKey");
                // Missing enum keys fall back to Midline, UpperLeft and Overflow respectively.
                Alignment = pNode.GetEnum_Optional<TextAlignmentOptions>("Alignment", TextAlignmentOptions.Midline);
                AnchorWithinParent = pNode.GetEnum_Optional<TextAnchor>("AnchorWithinParent", TextAnchor.UpperLeft);
                ContainerSize = pNode.GetObject_Optional<ScreenVector2>("ContainerSize");
                WordWrap = pNode.GetBool_Optional("WordWrap");
                AutoSize = pNode.GetBool_Optional("AutoSize");
                AutoSize_Min = pNode.GetObject_Optional<ScreenFloat>("AutoSize_Min");
                // A missing ratio reads as 0, which the constructor treats as unset.
                AutoSize_MinRatio = pNode.GetFloat_Optional("AutoSize_MinRatio", 0f);
                AutoSize_Max = pNode.GetObject_Optional<ScreenFloat>("AutoSize_Max");
                AutoSize_MaxRatio = pNode.GetFloat_Optional("AutoSize_MaxRatio", 0f);
                OverflowMode = pNode.GetEnum_Optional<TextOverflowModes>("OverflowMode", TextOverflowModes.Overflow);
                LineSpacing = pNode.GetObject_Optional<ScreenFloat>("LineSpacing");

                TextKey = pNode.GetString("TextKey");
            }
        }

        // --------------------------------------------------------------------

        public RALREVANText(JSON_TextConfig jTextConfig, float fLocalDepth, Transform pParent, int iRenderLayer, string strText = null, bool bBGVersion = false, JSON_FontConfig jFontConfig = null)
        {
            // An explicitly passed font config wins; otherwise it is looked up by name. The
            // background copy receives its parent's config this way, so it never looks it up
            // again.
            jFontConfig = jFontConfig ?? JSONData.Get.FontMap_TK2D.FontConfigs.TryGetValueOrReturnDefault(jTextConfig.Font);
            // The background copy uses Font_BG's font name and the foreground uses Font's.
            string strFont = (bBGVersion ? jFontConfig.Font_BG : jFontConfig.Font).Font;
            GameObject pFontPrefab = MTLTK2D.Get.GetTMProFontPrefab(strFont);
            GameObject pGO = pFontPrefab.InstantiateFromPrefab();
            pGO.layer = iRenderLayer;
            pGO.transform.SetParent(pParent);
            // The local transform is reset after SetParent so the text inherits only the parent's
            // placement; fLocalDepth is applied through the SetLocalDepth extension.
            pGO.transform.localScale = new Vector3(1f, 1f, 1f);
            pGO.transform.SetRotation_Degrees(0f);
            pGO.transform.SetLocalDepth(fLocalDepth);
            m_pText = pGO.GetComponent<TextMeshPro>();
            // Overflow and wrapping are first forced to their plain states; config values are
            // applied later through SetOverflowMode and the WordWrap check.
            m_pText.OverflowMode = TextOverflowModes.Overflow;
            m_pText.enableWordWrapping = false;
            if (jTextConfig.FontSize != null)
            {
                // Explicit size: FontSize 3 gives a TextMesh Pro size of 30.
                m_pText.fontSize = jTextConfig.FontSize.Float * FONT_SIZE_FUDGE;
            }
            else
            {
                // A key with a colon is split into context and base size; for example "clock:20"
                // with a clock magnification of 1.2 gives 20 × 1.2 × 10 = 240.
                int iColonIdx = jTextConfig.FontSizeKey.IndexOf(':');
                if (iColonIdx >= 0)
                {
                    // FontSizeKey string components are:
                    //  1) Text magnification context from Base.json, e.g. "clock" or "body"
                    //  2) Base point size to magnify

                    string strMagificationContext = jTextConfig.FontSizeKey.Substring(0, iColonIdx);
                    // float.Parse uses the current culture and throws on a malformed size; an
                    // unknown context name throws from the dictionary lookup on the next line.
                    float fBasePtSize = float.Parse(jTextConfig.FontSizeKey.Substring(iColonIdx + 1));
                    m_pText.fontSize = fBasePtSize * RALREVAN.JSONData.Get.Tuning_Base.MagnificationsByContext[strMagificationContext].Float * FONT_SIZE_FUDGE;
                }
                else
                {
                    // A key without a colon is looked up in TreatmentSpecManager; a null result
                    // falls back to 16, which gives 160.
                    float? fFontSizeFromTreatment = TreatmentSpecManager.Get.GetFontSize(jTextConfig.FontSizeKey);
                    m_pText.fontSize = (fFontSizeFromTreatment ?? 16f) * FONT_SIZE_FUDGE;
                }
            }

            // Text is set before the container is fetched, because SetText touches only the
            // TextMeshPro component, while SetAlignment below needs m_pContainer.
            SetText(strText ?? jTextConfig.TextKey.LocalizeKey());
            m_pContainer = pGO.GetComponent<TextContainer>();
            // Color priority is Color_BG for the background copy, otherwise Color, then ColorKey,
            // then the font config's Color. m_pText_BG is still null here, so SetColor forwards no
            // alpha yet.
            if (bBGVersion)
                SetColor(jFontConfig.Color_BG.ToColor());
            else if (jTextConfig.Color != null)
                SetColor(jTextConfig.Color.ToColor());
            else if (!string.IsNullOrEmpty(jTextConfig.ColorKey))
                SetColor(jTextConfig.ColorKey.ColorizeKey());
            else
                SetColor(jFontConfig.Color.ToColor());
            // The background copy sits at the origin of its parent, the foreground, so it follows
            // the foreground's placement; anchor offsets are applied once, on the foreground.
            if (bBGVersion)
                this.SetPositionXY(Vector2.zero);
            else
                PositionFromConfig(jTextConfig);
            SetAlignment(jTextConfig.Alignment);
            SetOverflowMode(jTextConfig.OverflowMode);
            // Width and height are set on the RectTransform directly from the config vector,
            // keeping the current anchors.
            if (jTextConfig.ContainerSize != null)
            {
                m_pContainer.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, jTextConfig.ContainerSize.V2.x);
                m_pContainer.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, jTextConfig.ContainerSize.V2.y);
            }
            if (jTextConfig.WordWrap)
                m_pText.enableWordWrapping = true;
            // Min and max resolve independently: explicit size × 10, else ratio × resolved
            // fontSize, else the FontMap default ratio × fontSize. For example, fontSize 240 with
            // AutoSize_MinRatio 0.5 gives a minimum of 120.
            if (jTextConfig.AutoSize)
            {
                m_pText.enableAutoSizing = true;
                if (jTextConfig.AutoSize_Min != null)
                {
                    m_pText.fontSizeMin = jTextConfig.AutoSize_Min.Float * FONT_SIZE_FUDGE;
                }
                else if (jTextConfig.AutoSize_MinRatio > 0f)
                {
                    m_pText.fontSizeMin = jTextConfig.AutoSize_MinRatio * m_pText.fontSize;
                }
                else
                {
                    // Use defaults
                    m_pText.fontSizeMin = JSONData.Get.FontMap_TK2D.AutoSize_MinRatioDefault * m_pText.fontSize;
                }
                if (jTextConfig.AutoSize_Max != null)
                {
                    m_pText.fontSizeMax = jTextConfig.AutoSize_Max.Float * FONT_SIZE_FUDGE;
                }
                else if (jTextConfig.AutoSize_MaxRatio > 0f)
                {
                    m_pText.fontSizeMax = jTextConfig.AutoSize_MaxRatio * m_pText.fontSize;
                }
                else
                {
                    // Use defaults
                    m_pText.fontSizeMax = JSONData.Get.FontMap_TK2D.AutoSize_MaxRatioDefault * m_pText.fontSize;
                }
            }
            if (jTextConfig.LineSpacing != null)
                SetLineSpacing(jTextConfig.LineSpacing.Float);

            // Only a foreground whose font config has a Font_BG builds a background copy. The copy
            // gets bBGVersion true and the same font config, so recursion stops after one level.
            // It applies the same text config itself, since the setters above ran while m_pText_BG
            // was null.
            if (!bBGVersion && jFontConfig.Font_BG != null)
                m_pText_BG = new RALREVANText(jTextConfig, 0.01f, transform, iRenderLayer, strText, true, jFontConfig);
        }

        // --------------------------------------------------------------------

        public Transform transform { get { return m_pText.transform; } }
        public GameObject gameObject { get { return m_pText.gameObject; } }

        /// <summary>
        /// Destroys the background copy first through SafeDestroy, which takes the field by ref,
        /// then its own GameObject, and then clears the references.
        /// </summary>
        public void Destroy()
        {
            RALREVANEngine.SafeDestroy(ref m_pText_BG);
            if (m_pText != null)
                GameObject.DestroyObject(m_pText.gameObject);
            m_pText = null;
            m_pContainer = null;
        }

        // --------------------------------------------------------------------

        public bool CharacterValid(int cCharacter)
        {
            // Checks the given character code against the foreground font asset's character
            // dictionary only; the background font is not consulted.
            return m_pText.font.characterDictionary.ContainsKey(cCharacter);
        }

        // --------------------------------------------------------------------

        public void SetText(string strText)
        {
            // The unmodified string is kept for GetText and GetAllLines, while the displayed text
            // may carry the padding added below.
            m_strText = strText;

            // Rich Text space/whitespace fudge
            if (!string.IsNullOrEmpty(strText) && m_bFixTrailingSpaces && strText[strText.Length - 1] == ' ')
            {
                string strEndFudge = "<#00000000>";
                for (int c = strText.Length - 1; c >= 0; --c)
                {
                    char cChar = strText[c];
                    if (cChar != ' ')
                        break;

                    strEndFudge += "l";
                }
                strText = strText.TrimEnd(' ');
                strText += strEndFudge;
            }

            m_pText.text = strText;
            if (m_pText_BG != null)
                m_pText_BG.SetText(strText);
        }
        public string GetText()
        {
            return m_strText;
        }

        /// <summary>
        /// Only the alpha is forwarded, so the background copy keeps its Color_BG hue.
        /// </summary>
        public void SetColor(Color color)
        {
            m_pText.color = color;
            if (m_pText_BG != null)
                m_pText_BG.SetAlpha(color.a);
        }
        public void SetAlpha(float fAlpha)
        {
            m_pText.alpha = fAlpha;
            if (m_pText_BG != null)
                m_pText_BG.SetAlpha(fAlpha);
        }
        public float GetAlpha()
        {
            return m_pText.alpha;
        }

        /// <summary>
        /// Divides the current font size by the auto-size maximum, for example 120 / 160 = 0.75;
        /// the result is 1 when auto-size is off.
        /// </summary>
        public float GetAutoSizeFontScale()
        {
            if (m_pText.enableAutoSizing)
            {
                return m_pText.fontSize / m_pText.fontSizeMax;
            }
            else
            {
                return 1f;
            }
        }

        /// <summary>
        /// Also moves the container anchor to the matching side or corner; an alignment not listed
        /// leaves the previous anchor unchanged.
        /// </summary>
        public void SetAlignment(TextAlignmentOptions eAlignment)
        {
            m_pText.alignment = eAlignment;
            switch (eAlignment)
            {
                case TextAlignmentOptions.TopLeft:
                    m_pContainer.anchorPosition = TextContainerAnchors.TopLeft; break;
                case TextAlignmentOptions.Top:
                case TextAlignmentOptions.TopJustified:
                    m_pContainer.anchorPosition = TextContainerAnchors.Top; break;
                case TextAlignmentOptions.TopRight:
                    m_pContainer.anchorPosition = TextContainerAnchors.TopRight; break;
                case TextAlignmentOptions.Left:
                case TextAlignmentOptions.MidlineLeft:
                    m_pContainer.anchorPosition = TextContainerAnchors.Left; break;
                case TextAlignmentOptions.Center:
                case TextAlignmentOptions.Justified:
                case TextAlignmentOptions.Midline:
                case TextAlignmentOptions.MidlineJustified:
                    m_pContainer.anchorPosition = TextContainerAnchors.Middle; break;
                case TextAlignmentOptions.Right:
                case TextAlignmentOptions.MidlineRight:
                    m_pContainer.anchorPosition = TextContainerAnchors.Right; break;
                case TextAlignmentOptions.BottomLeft:
                case TextAlignmentOptions.BaselineLeft:
                    m_pContainer.anchorPosition = TextContainerAnchors.BottomLeft; break;
                case TextAlignmentOptions.Bottom:
                case TextAlignmentOptions.BottomJustified:
                case TextAlignmentOptions.Baseline:
                case TextAlignmentOptions.BaselineJustified:
                    m_pContainer.anchorPosition = TextContainerAnchors.Bottom; break;
                case TextAlignmentOptions.BottomRight:
                case TextAlignmentOptions.BaselineRight:
                    m_pContainer.anchorPosition = TextContainerAnchors.BottomRight; break;
            }
            if (m_pText_BG != null)
                m_pText_BG.SetAlignment(eAlignment);
        }

        public void SetOverflowMode(TextOverflowModes eOverflowMode)
        {
            m_pText.OverflowMode = eOverflowMode;
            if (m_pText_BG != null)
                m_pText_BG.SetOverflowMode(eOverflowMode);
        }

        /// <summary>
        /// Places the text at Pos, or at the origin if Pos is absent. If the parent has a
        /// RectTransform, it then adds the parent's rect size multiplied by the vector Utility
        /// returns for AnchorWithinParent. A parent without a RectTransform adds no offset.
        /// </summary>
        public void PositionFromConfig(JSON_TextConfig jConfig)
        {
            if (jConfig.Pos != null)
                this.SetPositionXY(jConfig.Pos.V2);
            else
                this.SetPositionXY(Vector2.zero);

            // Now offset position from parent based on explicit parent anchor
            RectTransform pParentRT = (transform.parent as RectTransform);
            if (pParentRT != null)
                this.TranslateXY(pParentRT.rect.size.GetProduct(Utility.GetVectorFromTextAnchor(jConfig.AnchorWithinParent)));
        }

        public float GetWidth()
        {
            return GetSize().x;
        }
        public float GetHeight()
        {
            return GetSize().y;
        }
        public Vector2 GetSize()
        {
            Vector2 vMin, vMax;
            GetBounds(out vMin, out vMax);

            return new Vector2(vMax.x - vMin.x, vMax.y - vMin.y);
        }
        /// <summary>
        /// Bounds are the union of every line's extents from a fresh text-info pass over the
        /// displayed text; with no lines both corners stay zero, so GetSize, GetWidth and GetHeight
        /// return 0.
        /// </summary>
        public void GetBounds(out Vector2 vMin, out Vector2 vMax)
        {
            vMin = Vector2.zero;
            vMax = Vector2.zero;
            TMP_TextInfo pInfo = m_pText.GetTextInfo(m_pText.text);
            int iNumLines = pInfo.lineCount;
            for (int i = 0; i < iNumLines; ++i)
            {
                TMP_LineInfo pLine = pInfo.lineInfo[i];
                if (i == 0)
                {   // Initial values
                    vMin = pLine.lineExtents.min;
                    vMax = pLine.lineExtents.max;
                }
                else
                {
                    vMin.x = Mathf.Min(vMin.x, pLine.lineExtents.min.x);
                    vMin.y = Mathf.Min(vMin.y, pLine.lineExtents.min.y);
                    vMax.x = Mathf.Max(vMax.x, pLine.lineExtents.max.x);
                    vMax.y = Mathf.Max(vMax.y, pLine.lineExtents.max.y);
                }
            }
        }

        public float GetLineSpacing()
        {
            return m_pText.lineSpacing;
        }
        public void SetLineSpacing(float fLineSpacing)
        {
            m_pText.lineSpacing = fLineSpacing;
            if (m_pText_BG != null)
                m_pText_BG.SetLineSpacing(fLineSpacing);
        }
        public Vector2 GetPositionOfCharacter_First(TextAnchor eAnchor)
        {
            return GetPositionOfCharacter(eAnchor, 0);
        }
        /// <summary>
        /// The last index is the displayed text's characterCount minus one.
        /// </summary>
        public Vector2 GetPositionOfCharacter_Last(TextAnchor eAnchor)
        {
            return GetPositionOfCharacter(eAnchor, m_pText.GetTextInfo(m_pText.text).characterCount - 1);
        }
        /// <summary>
        /// Returns one of nine points on the character's quad. Center values average the two
        /// corners, e.g. MiddleCenter takes the mean of the topLeft and topRight x and of the
        /// topLeft and bottomLeft y, negated; the final zero return covers any anchor not matched.
        /// </summary>
        public Vector2 GetPositionOfCharacter(TextAnchor eAnchor, int iCharacter)
        {
            /***
            UpperLeft = 0,
            UpperCenter = 1,
            UpperRight = 2,
            MiddleLeft = 3,
            MiddleCenter = 4,
            MiddleRight = 5,
            LowerLeft = 6,
            LowerCenter = 7,
            LowerRight = 8,
             ***/

            TMP_TextInfo pInfo = m_pText.GetTextInfo(m_pText.text); // Update text info
            TMP_CharacterInfo pChar = pInfo.characterInfo[iCharacter];

            switch (eAnchor)
            {   // these are in font-size-local coordinates, swap as appropriate for transform (hence, Y inversions)

                case TextAnchor.UpperLeft: return new Vector2(pChar.topLeft.x, -pChar.topLeft.y);
                case TextAnchor.UpperCenter: return new Vector2((pChar.topLeft.x + pChar.topRight.x) * 0.5f, -pChar.topLeft.y);
                case TextAnchor.UpperRight: return new Vector2(pChar.topRight.x, -pChar.topRight.y);

                case TextAnchor.MiddleLeft: return new Vector2(pChar.topLeft.x, -(pChar.topLeft.y + pChar.bottomLeft.y) * 0.5f);
                case TextAnchor.MiddleCenter: return new Vector2((pChar.topLeft.x + pChar.topRight.x) * 0.5f, -(pChar.topLeft.y + pChar.bottomLeft.y) * 0.5f);
                case TextAnchor.MiddleRight: return new Vector2(pChar.topRight.x, -(pChar.topLeft.y + pChar.bottomLeft.y) * 0.5f);

                case TextAnchor.LowerLeft: return new Vector2(pChar.bottomLeft.x, -pChar.bottomLeft.y);
                case TextAnchor.LowerCenter: return new Vector2((pChar.bottomLeft.x + pChar.bottomRight.x) * 0.5f, -pChar.bottomLeft.y);
                case TextAnchor.LowerRight: return new Vector2(pChar.bottomRight.x, -pChar.bottomRight.y);
            }

            return Vector2.zero;
        }

        public Vector2 GetPositionOfLine_First(TextAlignmentOptions eAlignment)
        {
            return GetPositionOfLine(eAlignment, 0);
        }
        public Vector2 GetPositionOfLine_Last(TextAlignmentOptions eAlignment)
        {
            return GetPositionOfLine(eAlignment, m_pText.GetTextInfo(m_pText.text).lineCount - 1);
        }
        /// <summary>
        /// Delegates to the GetPosition extension on the line info for the requested alignment; the
        /// index is used without range checks.
        /// </summary>
        public Vector2 GetPositionOfLine(TextAlignmentOptions eAlignment, int iLine)
        {
            TMP_TextInfo pInfo = m_pText.GetTextInfo(m_pText.text); // Update text info
            TMP_LineInfo pLine = pInfo.lineInfo[iLine];

            return pLine.GetPosition(eAlignment);
        }

        /// <summary>
        /// Text info is regenerated from the stored unpadded string, and each line is cut from that
        /// same string between its first and last character indices through Substring_FromTo.
        /// </summary>
        public List<string> GetAllLines()
        {
            List<string> vecStrings = new List<string>();

            TMP_TextInfo pInfo = m_pText.GetTextInfo(m_strText); // Update text info
            int iNumLines = pInfo.lineCount;
            for (int i = 0; i < iNumLines; ++i)
            {
                TMP_LineInfo pLine = pInfo.lineInfo[i];

                vecStrings.Add(m_strText.Substring_FromTo(pLine.firstCharacterIndex, pLine.lastCharacterIndex));
            }

            return vecStrings;
        }

        /// <summary>
        /// Layer changes cascade to the background copy, just as the render layer is shared at
        /// construction.
        /// </summary>
        public void SetLayer(int iLayer)
        {
            gameObject.layer = iLayer;
            if (m_pText_BG != null)
                m_pText_BG.SetLayer(iLayer);
        }

        // --------------------------------------------------------------------

        string m_strText;
        /// <summary>
        /// The wrapped component that every getter and setter reads or writes.
        /// </summary>
        TextMeshPro m_pText;
        TextContainer m_pContainer;
        /// <summary>
        /// The background copy; it stays null for a background copy itself and when the font config
        /// has no Font_BG.
        /// </summary>
        RALREVANText m_pText_BG;
        /// <summary>
        /// Gates the trailing-space padding in SetText; no shown code changes it.
        /// </summary>
        bool m_bFixTrailingSpaces = true;
    }

}
