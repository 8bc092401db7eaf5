/*
 * Converts comparison and logical operators between integer codes and their text. GetOperator
 * turns a token into a code, or -1 if unknown. OpString turns a code back into text through the
 * m_Strings table that the constructor fills and indexes by code.
 */
using System;

namespace BioLib
{
	// ---------------------------------------------------------------------------
	/// <summary>
	/// comparison and logical operators with their string forms
	/// </summary>
	public class Operators
	{
		/// <summary>
		/// Each code is also its index into m_Strings, so codes 0 to 5 give these comparison
		/// strings.
		/// </summary>
		public const int LessThan = 0;
		public const int LessThanOrEqual = 1;
		public const int Equal = 2;
		public const int GreaterThanOrEqual = 3;
		public const int GreaterThan = 4;
		public const int NotEqual = 5;


		public const string StringLessThan = "<";
		public const string StringLessThanOrEqual = "<=";
		public const string StringEqual = "=";
		public const string StringGreaterThanOrEqual = ">=";
		public const string StringGreaterThan = ">";
		public const string StringNotEqual = "!=";

		/// <summary>
		/// Logical codes start at 10, so slots 6 to 9 of m_Strings stay empty.
		/// </summary>
		public const int And = 10;
		public const int Or = 11;
		public const int AndNot = 12;

		public const string StringAnd = "AND";
		public const string StringOr = "OR";
		public const string StringAndNot = "ANDNOT";

		public string[] m_Strings;

		/// <summary>
		/// Matching is exact, so a spelling not listed returns -1, for example "aNd".
		/// </summary>
		public int
		GetOperator(String s)
		{
			switch(s)
			{
				case "<" : return LessThan;
				case "<=" : return LessThanOrEqual;
				case "=" : return Equal;
				case ">=" : return GreaterThanOrEqual;
				case ">" : return GreaterThan;
				case "!=" : return NotEqual;

				case "AND":
				case "and":
				case "And" : return And;

				case "OR":
				case "or":
				case "Or" : return Or;

				case "ANDNOT":
				case "andnot":
				case "Andnot":
				case "AndNot":
				case "andNot" : return AndNot;
			}
			return -1;
		}

		// -------------------------------------------------------------------------
		public Operators()
		{
			m_Strings = new String [13]
				{
					 Operators.StringLessThan ,
					 Operators.StringLessThanOrEqual ,
					 Operators.StringEqual ,
					 Operators.StringGreaterThanOrEqual,
					 Operators.StringGreaterThan,
					 Operators.StringNotEqual,
					 "",
					 "",
					 "",
					 "",
					 StringAnd,
					 StringOr,
					 StringAndNot
				};
		}

		/// <summary>
		/// Codes 6 to 9 give an empty string, and codes outside 0 to 12 throw
		/// IndexOutOfRangeException.
		/// </summary>
		public string
		OpString(int opIndex)
		{
			return m_Strings[opIndex];
		}
	}
}
