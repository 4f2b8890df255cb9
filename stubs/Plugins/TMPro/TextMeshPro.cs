// Stands in for TextMesh Pro (TMP_Text, TextMeshPro, TextContainer, TMP_FontAsset, text info): keeps the text and its settings and lays it out in lines from the font's glyph advances; draws nothing.
namespace TMPro
{
	using System.Collections.Generic;
	using UnityEngine;

	public enum TextAlignmentOptions
	{
		TopLeft, Top, TopRight, TopJustified,
		Left, Center, Right, Justified,
		BottomLeft, Bottom, BottomRight, BottomJustified,
		BaselineLeft, Baseline, BaselineRight, BaselineJustified,
		MidlineLeft, Midline, MidlineRight, MidlineJustified
	}

	public enum TextOverflowModes
	{
		Overflow
	}

	public enum TextContainerAnchors
	{
		TopLeft, Top, TopRight, Left, Middle, Right, BottomLeft, Bottom, BottomRight
	}

	/// <summary>
	/// Font metrics in the font's own units, at PointSize.
	/// </summary>
	public class FaceInfo
	{
		public float PointSize;
		public float LineHeight;
		public float Ascender;
		public float Descender;
	}

	public class TMP_Glyph
	{
		public float xAdvance;
	}

	/// <summary>
	/// A font: its metrics and the glyphs it defines, by character code.
	/// </summary>
	public class TMP_FontAsset : ScriptableObject
	{
		public FaceInfo fontInfo;
		public Dictionary<int, TMP_Glyph> characterDictionary = new Dictionary<int, TMP_Glyph>();
	}

	public struct Extents
	{
		public Vector2 min;
		public Vector2 max;
	}

	public struct TMP_CharacterInfo
	{
		public Vector3 topLeft;
		public Vector3 topRight;
		public Vector3 bottomLeft;
		public Vector3 bottomRight;
	}

	public struct TMP_LineInfo
	{
		public int firstCharacterIndex;
		public int lastCharacterIndex;
		public float baseline;
		public Extents lineExtents;

		/// <summary>
		/// The point of the line's box that the alignment names (its top, midline, baseline or
		/// bottom; its left, centre or right), with y turned to the transform's downward axis as
		/// the character positions are.
		/// </summary>
		public Vector2 GetPosition(TextAlignmentOptions eAlignment)
		{
			string strName = eAlignment.ToString();
			float fX = (lineExtents.min.x + lineExtents.max.x) * 0.5f;
			if (strName.EndsWith("Left"))
				fX = lineExtents.min.x;
			else if (strName.EndsWith("Right"))
				fX = lineExtents.max.x;
			float fY = (lineExtents.min.y + lineExtents.max.y) * 0.5f;
			if (strName.StartsWith("Top"))
				fY = lineExtents.max.y;
			else if (strName.StartsWith("Bottom"))
				fY = lineExtents.min.y;
			else if (strName.StartsWith("Baseline"))
				fY = baseline;
			return new Vector2(fX, -fY);
		}
	}

	public class TMP_TextInfo
	{
		public int characterCount;
		public int lineCount;
		public TMP_CharacterInfo[] characterInfo;
		public TMP_LineInfo[] lineInfo;
	}

	/// <summary>
	/// The text's box: its size is the RectTransform's, placed about the origin by the anchor.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class TextContainer : MonoBehaviour
	{
		public TextContainerAnchors anchorPosition = TextContainerAnchors.Middle;

		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	/// <summary>
	/// Text and its settings. Layout works in the transform's local units: each character
	/// advances by its glyph's xAdvance scaled to fontSize (half an em for a character the font
	/// lacks, or with no font), lines break at '\n' and, with word wrapping, at the last space
	/// before the container's width; rich text tags take no room. Auto sizing picks the largest
	/// size between fontSizeMin and fontSizeMax that fits the container.
	/// </summary>
	public class TMP_Text : MonoBehaviour
	{
		public TMP_FontAsset font;
		public string text;
		public Color color = Color.white;
		public float fontSizeMin;
		public float fontSizeMax;
		public bool enableAutoSizing;
		public bool enableWordWrapping;
		public TextOverflowModes OverflowMode;
		public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
		public float lineSpacing;

		private float m_fFontSizeBase = 36f;	//	As set.
		private float m_fFontSize = 36f;		//	In use: the auto size when auto sizing.
		private string m_strSizedText;			//	Text and box the auto size was last found for.
		private Vector2 m_vSizedBox;

		public float fontSize
		{
			get { return m_fFontSize; }
			set { m_fFontSizeBase = value; m_fFontSize = value; }
		}

		public float alpha
		{
			get { return color.a; }
			set { Color c = color; c.a = value; color = c; }
		}

		public TMP_TextInfo GetTextInfo(string strText)
		{
			Vector2 vBox = ContainerSize();
			m_fFontSize = m_fFontSizeBase;
			if (enableAutoSizing)
			{
				float fLow = fontSizeMin, fHigh = fontSizeMax;
				if (Fits(Layout(strText, fHigh, vBox.x), vBox))
					fLow = fHigh;
				for (int i = 0; i < 16 && fHigh - fLow > 0.01f; ++i)
				{
					float fMid = (fLow + fHigh) * 0.5f;
					if (Fits(Layout(strText, fMid, vBox.x), vBox))
						fLow = fMid;
					else
						fHigh = fMid;
				}
				m_fFontSize = fLow;
			}
			return Layout(strText, m_fFontSize, vBox.x);
		}

		/// <summary>
		/// The auto size follows the text, as the text's mesh would be rebuilt before rendering.
		/// </summary>
		void LateUpdate()
		{
			if (enableAutoSizing && (text != m_strSizedText || ContainerSize() != m_vSizedBox))
			{
				GetTextInfo(text);
				m_strSizedText = text;
				m_vSizedBox = ContainerSize();
			}
		}

		private Vector2 ContainerSize()
		{
			TextContainer pContainer = GetComponent<TextContainer>();
			if (pContainer == null || pContainer.rectTransform == null)
				return Vector2.zero;
			return new Vector2(pContainer.rectTransform.rect.width, pContainer.rectTransform.rect.height);
		}

		private static bool Fits(TMP_TextInfo pInfo, Vector2 vBox)
		{
			if (pInfo.lineCount == 0)
				return true;
			float fTop = pInfo.lineInfo[0].lineExtents.max.y, fBottom = pInfo.lineInfo[pInfo.lineCount - 1].lineExtents.min.y;
			for (int i = 0; i < pInfo.lineCount; ++i)
			{
				Extents pExtents = pInfo.lineInfo[i].lineExtents;
				if (vBox.x > 0f && pExtents.max.x - pExtents.min.x > vBox.x + 0.001f)
					return false;
			}
			return vBox.y <= 0f || fTop - fBottom <= vBox.y + 0.001f;
		}

		private float Advance(char c, float fScale, float fSize)
		{
			TMP_Glyph pGlyph;
			if (font != null && font.characterDictionary.TryGetValue(c, out pGlyph))
				return pGlyph.xAdvance * fScale;
			return fSize * 0.5f;
		}

		private TMP_TextInfo Layout(string strText, float fSize, float fWidth)
		{
			// Font metrics scaled to the size; an em box of 0.8 above and 0.2 below without a font.
			float fScale = 1f, fAscender = fSize * 0.8f, fDescender = -fSize * 0.2f, fLineHeight = fSize;
			if (font != null && font.fontInfo != null && font.fontInfo.PointSize > 0f)
			{
				fScale = fSize / font.fontInfo.PointSize;
				fAscender = font.fontInfo.Ascender * fScale;
				fDescender = font.fontInfo.Descender * fScale;
				fLineHeight = font.fontInfo.LineHeight * fScale;
			}
			float fLineAdvance = fLineHeight + lineSpacing * 0.01f * fSize;

			// Visible characters, without rich text tags.
			List<char> lst_cChars = new List<char>();
			List<float> lst_fAdvances = new List<float>();
			string strSource = strText ?? string.Empty;
			for (int i = 0; i < strSource.Length; ++i)
			{
				if (strSource[i] == '<')
				{
					int iClose = strSource.IndexOf('>', i + 1);
					int iNextOpen = strSource.IndexOf('<', i + 1);
					if (iClose > i + 1 && (iNextOpen < 0 || iNextOpen > iClose))
					{
						i = iClose;
						continue;
					}
				}
				lst_cChars.Add(strSource[i]);
				lst_fAdvances.Add(strSource[i] == '\n' ? 0f : Advance(strSource[i], fScale, fSize));
			}

			// Line breaks: [first, last] pairs.
			List<int> lst_iFirst = new List<int>(), lst_iLast = new List<int>();
			int iLineStart = 0, iLastSpace = -1;
			float fX = 0f;
			for (int i = 0; i < lst_cChars.Count; ++i)
			{
				char c = lst_cChars[i];
				if (c == '\n')
				{
					lst_iFirst.Add(iLineStart); lst_iLast.Add(i);
					iLineStart = i + 1; iLastSpace = -1; fX = 0f;
					continue;
				}
				if (enableWordWrapping && fWidth > 0f && c != ' ' && i > iLineStart && fX + lst_fAdvances[i] > fWidth)
				{
					int iBreak = iLastSpace >= iLineStart ? iLastSpace : i - 1;
					lst_iFirst.Add(iLineStart); lst_iLast.Add(iBreak);
					iLineStart = iBreak + 1; iLastSpace = -1; fX = 0f;
					for (int j = iLineStart; j < i; ++j)
						fX += lst_fAdvances[j];
				}
				if (c == ' ')
					iLastSpace = i;
				fX += lst_fAdvances[i];
			}
			if (iLineStart < lst_cChars.Count)
			{
				lst_iFirst.Add(iLineStart); lst_iLast.Add(lst_cChars.Count - 1);
			}

			TMP_TextInfo pInfo = new TMP_TextInfo();
			pInfo.characterCount = lst_cChars.Count;
			pInfo.lineCount = lst_iFirst.Count;
			pInfo.characterInfo = new TMP_CharacterInfo[lst_cChars.Count];
			pInfo.lineInfo = new TMP_LineInfo[lst_iFirst.Count];

			// The container's box about the origin, from its anchor.
			Vector2 vBox = ContainerSize();
			TextContainer pContainer = GetComponent<TextContainer>();
			string strAnchor = (pContainer != null ? pContainer.anchorPosition : TextContainerAnchors.Middle).ToString();
			float fBoxLeft = strAnchor.EndsWith("Left") ? 0f : strAnchor.EndsWith("Right") ? -vBox.x : -vBox.x * 0.5f;
			float fBoxTop = strAnchor.StartsWith("Top") ? 0f : strAnchor.StartsWith("Bottom") ? vBox.y : vBox.y * 0.5f;

			string strAlignment = alignment.ToString();
			int iLines = lst_iFirst.Count;
			float fBlockHeight = fAscender - fDescender + (iLines - 1) * fLineAdvance;
			float fFirstBaseline;
			if (strAlignment.StartsWith("Top"))
				fFirstBaseline = fBoxTop - fAscender;
			else if (strAlignment.StartsWith("Bottom"))
				fFirstBaseline = fBoxTop - vBox.y - fDescender + (iLines - 1) * fLineAdvance;
			else if (strAlignment.StartsWith("Baseline"))
				fFirstBaseline = fBoxTop - vBox.y * 0.5f;
			else
				fFirstBaseline = fBoxTop - vBox.y * 0.5f + fBlockHeight * 0.5f - fAscender;

			for (int iLine = 0; iLine < iLines; ++iLine)
			{
				int iFirst = lst_iFirst[iLine], iLast = lst_iLast[iLine];
				// Trailing white space takes no room in the line's width.
				int iVisibleLast = iLast;
				while (iVisibleLast >= iFirst && char.IsWhiteSpace(lst_cChars[iVisibleLast]))
					--iVisibleLast;
				float fLineWidth = 0f;
				for (int i = iFirst; i <= iVisibleLast; ++i)
					fLineWidth += lst_fAdvances[i];

				float fStartX = fBoxLeft;
				if (strAlignment.EndsWith("Right"))
					fStartX = fBoxLeft + vBox.x - fLineWidth;
				else if (!strAlignment.EndsWith("Left") && !strAlignment.EndsWith("Justified"))
					fStartX = fBoxLeft + (vBox.x - fLineWidth) * 0.5f;

				float fBaseline = fFirstBaseline - iLine * fLineAdvance;
				float fCharX = fStartX;
				for (int i = iFirst; i <= iLast; ++i)
				{
					TMP_CharacterInfo pChar;
					pChar.topLeft = new Vector3(fCharX, fBaseline + fAscender, 0f);
					pChar.bottomLeft = new Vector3(fCharX, fBaseline + fDescender, 0f);
					fCharX += lst_fAdvances[i];
					pChar.topRight = new Vector3(fCharX, fBaseline + fAscender, 0f);
					pChar.bottomRight = new Vector3(fCharX, fBaseline + fDescender, 0f);
					pInfo.characterInfo[i] = pChar;
				}

				TMP_LineInfo pLine;
				pLine.firstCharacterIndex = iFirst;
				pLine.lastCharacterIndex = iLast;
				pLine.baseline = fBaseline;
				pLine.lineExtents.min = new Vector2(fStartX, fBaseline + fDescender);
				pLine.lineExtents.max = new Vector2(fStartX + fLineWidth, fBaseline + fAscender);
				pInfo.lineInfo[iLine] = pLine;
			}
			return pInfo;
		}
	}

	[RequireComponent(typeof(TextContainer))]
	public class TextMeshPro : TMP_Text
	{
	}
}
