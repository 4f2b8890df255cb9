// Stands in for Mathos.Parser's MathParser: evaluates arithmetic formulas over named variables in decimal.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Mathos.Parser
{
	/// <summary>
	/// Evaluates formulas such as "Value*1.5" or "max(1, USER_LEVEL/10)^2" with the variables held in
	/// LocalVariables. Operators: + - * / % ^ and parentheses; functions: abs, sqrt, pow, min, max,
	/// round, floor, ceil, exp, ln, log; constants pi and e.
	/// </summary>
	public class MathParser
	{
		/// <summary>
		/// pi and e are not stored in this dictionary, unlike Mathos.Parser, which adds its
		/// predefined constants to LocalVariables when loadPreDefinedVariables is set; here
		/// GetVariable falls back to them only when no entry of the same name exists, so a caller's
		/// entry named pi or e shadows the constant.
		/// </summary>
		public Dictionary<string, decimal> LocalVariables = new Dictionary<string, decimal>();

		private readonly bool m_bFunctions;
		private readonly bool m_bOperators;
		private readonly bool m_bConstants;

		private string m_strText;
		private int m_iPos;

		public MathParser(bool loadPreDefinedFunctions = true, bool loadPreDefinedOperators = true, bool loadPreDefinedVariables = true)
		{
			m_bFunctions = loadPreDefinedFunctions;
			m_bOperators = loadPreDefinedOperators;
			m_bConstants = loadPreDefinedVariables;
		}

		/// <summary>
		/// Evaluates the formula; throws ArithmeticException on a syntax error or an unknown name.
		/// </summary>
		public decimal Parse(string mathExpression)
		{
			m_strText = mathExpression ?? string.Empty;
			m_iPos = 0;
			decimal mResult = ParseSum();
			SkipSpaces();
			if (m_iPos < m_strText.Length)
			{
				throw new ArithmeticException("Unexpected '" + m_strText[m_iPos] + "' in formula: " + m_strText);
			}
			return mResult;
		}

		private decimal ParseSum()
		{
			decimal mValue = ParseProduct();
			while (true)
			{
				if (Accept('+'))
				{
					mValue += ParseProduct();
				}
				else if (Accept('-'))
				{
					mValue -= ParseProduct();
				}
				else
				{
					return mValue;
				}
			}
		}

		private decimal ParseProduct()
		{
			decimal mValue = ParseUnary();
			while (true)
			{
				if (Accept('*'))
				{
					mValue *= ParseUnary();
				}
				else if (Accept('/'))
				{
					mValue /= ParseUnary();
				}
				else if (m_bOperators && Accept('%'))
				{
					mValue %= ParseUnary();
				}
				else
				{
					return mValue;
				}
			}
		}

		private decimal ParseUnary()
		{
			if (Accept('-'))
			{
				return -ParseUnary();
			}
			if (Accept('+'))
			{
				return ParseUnary();
			}
			return ParsePower();
		}

		private decimal ParsePower()
		{
			decimal mBase = ParseAtom();
			if (m_bOperators && Accept('^'))
			{
				// Right-associative: 2^3^2 is 2^(3^2).
				decimal mExponent = ParseUnary();
				return Power(mBase, mExponent);
			}
			return mBase;
		}

		private decimal ParseAtom()
		{
			SkipSpaces();
			if (Accept('('))
			{
				decimal mValue = ParseSum();
				Expect(')');
				return mValue;
			}
			if (m_iPos < m_strText.Length && (char.IsDigit(m_strText[m_iPos]) || m_strText[m_iPos] == '.'))
			{
				int iStart = m_iPos;
				while (m_iPos < m_strText.Length && (char.IsDigit(m_strText[m_iPos]) || m_strText[m_iPos] == '.'))
				{
					m_iPos++;
				}
				return decimal.Parse(m_strText.Substring(iStart, m_iPos - iStart), NumberStyles.Float, CultureInfo.InvariantCulture);
			}
			if (m_iPos < m_strText.Length && (char.IsLetter(m_strText[m_iPos]) || m_strText[m_iPos] == '_'))
			{
				int iStart = m_iPos;
				while (m_iPos < m_strText.Length && (char.IsLetterOrDigit(m_strText[m_iPos]) || m_strText[m_iPos] == '_'))
				{
					m_iPos++;
				}
				string strName = m_strText.Substring(iStart, m_iPos - iStart);
				if (Accept('('))
				{
					List<decimal> lst_mArgs = new List<decimal>();
					if (!Accept(')'))
					{
						do
						{
							lst_mArgs.Add(ParseSum());
						}
						while (Accept(','));
						Expect(')');
					}
					return CallFunction(strName, lst_mArgs);
				}
				return GetVariable(strName);
			}
			throw new ArithmeticException("Unexpected end or symbol in formula: " + m_strText);
		}

		private decimal GetVariable(string strName)
		{
			decimal mValue;
			if (LocalVariables.TryGetValue(strName, out mValue))
			{
				return mValue;
			}
			if (m_bConstants)
			{
				switch (strName.ToLowerInvariant())
				{
					case "pi": return (decimal)Math.PI;
					case "e": return (decimal)Math.E;
				}
			}
			throw new ArithmeticException("Unknown variable '" + strName + "' in formula: " + m_strText);
		}

		private decimal CallFunction(string strName, List<decimal> lst_mArgs)
		{
			if (m_bFunctions && lst_mArgs.Count > 0)
			{
				decimal mFirst = lst_mArgs[0];
				switch (strName.ToLowerInvariant())
				{
					case "abs": return Math.Abs(mFirst);
					case "sqrt": return (decimal)Math.Sqrt((double)mFirst);
					case "round": return Math.Round(mFirst, lst_mArgs.Count > 1 ? (int)lst_mArgs[1] : 0, MidpointRounding.AwayFromZero);
					case "floor": return Math.Floor(mFirst);
					case "ceil": return Math.Ceiling(mFirst);
					case "exp": return (decimal)Math.Exp((double)mFirst);
					case "ln": return (decimal)Math.Log((double)mFirst);
					case "log": return (decimal)(lst_mArgs.Count > 1 ? Math.Log((double)mFirst, (double)lst_mArgs[1]) : Math.Log10((double)mFirst));
					case "pow": if (lst_mArgs.Count == 2) { return Power(mFirst, lst_mArgs[1]); } break;
					case "min": return Reduce(lst_mArgs, Math.Min);
					case "max": return Reduce(lst_mArgs, Math.Max);
				}
			}
			throw new ArithmeticException("Unknown function '" + strName + "' in formula: " + m_strText);
		}

		private static decimal Reduce(List<decimal> lst_mArgs, Func<decimal, decimal, decimal> funcPick)
		{
			decimal mResult = lst_mArgs[0];
			for (int i = 1; i < lst_mArgs.Count; ++i)
			{
				mResult = funcPick(mResult, lst_mArgs[i]);
			}
			return mResult;
		}

		private static decimal Power(decimal mBase, decimal mExponent)
		{
			if (mExponent == Math.Floor(mExponent) && Math.Abs(mExponent) <= 64)
			{
				decimal mResult = 1;
				for (int i = 0; i < Math.Abs((int)mExponent); ++i)
				{
					mResult *= mBase;
				}
				return (mExponent < 0) ? 1 / mResult : mResult;
			}
			return (decimal)Math.Pow((double)mBase, (double)mExponent);
		}

		private void SkipSpaces()
		{
			while (m_iPos < m_strText.Length && char.IsWhiteSpace(m_strText[m_iPos]))
			{
				m_iPos++;
			}
		}

		private bool Accept(char c)
		{
			SkipSpaces();
			if (m_iPos < m_strText.Length && m_strText[m_iPos] == c)
			{
				m_iPos++;
				return true;
			}
			return false;
		}

		private void Expect(char c)
		{
			if (!Accept(c))
			{
				throw new ArithmeticException("Expected '" + c + "' in formula: " + m_strText);
			}
		}
	}
}
