using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Evveto.Formativ.Utilities
{
	/// <summary>
	/// Implements additional helper methods to work
	/// with .Net string functions. For example
	/// Split function added, because it is not
	/// supported under .Net
	/// </summary>
	public sealed class StringHelper
	{
// Constructors
		/// <summary>
		/// Prohibit usage
		/// </summary>
		private StringHelper()
		{
		}

		/// <summary>
		/// This method determines that the text given
		/// contains only numbers starting from
		/// specified position.
		/// </summary>
		public static bool IsNumeric(string text, int startIndex)
		{
			// Passing text.Length as the count relies on the clamp below. For "x123" with start 1,
			// the count becomes 3.
			return IsNumeric(text, startIndex, text.Length);
		}

		/// <summary>
		/// This method determines that the text given
		/// contains only numbers for specified chars
		/// starting from specified position.
		/// </summary>
		public static bool IsNumeric(string text, int startIndex, int count)
		{
			// The clamp keeps the loop inside the string when the count runs past the end.
			if (startIndex + count > text.Length)
			{
				count = text.Length - startIndex;
			}

			// An empty range keeps the initial true. IsNumeric("12", 2) therefore returns true.
			bool bNumeric = true;
			for (int i = startIndex; i < startIndex + count && bNumeric != false; i++)
			{
				bNumeric = char.IsDigit(text[i]);
			}
			return bNumeric;
		}

		/// <summary>
		/// Makes text splitting by delimiter string given.
		/// </summary>
		public static string[] Split(string text, string delimiter)
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}
			if (delimiter == null)
			{
				throw new ArgumentNullException("delimiter");
			}
			// Each match advances past at least one character, so text.Length + 1 slots are
			// enough.
			int[] indexes = new int[text.Length + 1];
			int count = 0;

			int start = 0;
			int found;

			// If text ends with the delimiter, the final Substring yields an empty last section.
			// For example, "a::" gives "a" and "".
			while (start < text.Length && -1 != (found = text.IndexOf(delimiter, start)))
			{
				indexes[count++] = found;
				start = found + delimiter.Length;
			}
			// n delimiters always give n + 1 sections. For example, "a::b::c" with "::" gives
			// indexes 1 and 4, which makes 3 sections.
			string[] result = new string[count + 1];

			if (0 == count)
			{
				// no delimiter found... or single section message ;-)
				result[0] = text;
			}
			else
			{
				// leading section (may be wrong when message begins with delimiter)
				result[0] = text.Substring(0, indexes[0]);

				// process mid-sections
				count--;
				for (found = 0; found < count; found++)
				{
					start = indexes[found] + delimiter.Length;
					result[1 + found] = text.Substring(start, indexes[1 + found] - start);
				}

				// if last section exists the treat it
				result[1 + count] = text.Substring(indexes[count] + delimiter.Length);
			}
			return result;
		}

		/// <summary>
		/// Removes each left match through its paired right match, including both delimiters. The
		/// i-th left is paired with the i-th right.
		/// </summary>
		public static string StripDelimited(string text, Regex regexL, Regex regexR)
		{
			if (regexL == null)
			{
				throw new ArgumentNullException("regexL");
			}
			if (regexR == null)
			{
				throw new ArgumentNullException("regexR");
			}
			string res = text;

			if (0 < res.Length)
			{
				MatchCollection gapsL = regexL.Matches(res);

				if (0 < gapsL.Count)
				{
					MatchCollection gapsR = regexR.Matches(res);

					// If the counts differ, the text is returned unchanged. So "a[b[c]" stays as
					// it is.
					if (gapsR.Count == gapsL.Count)
					{
						StringBuilder sbRes = new StringBuilder(text.Length);

						int index = 0;
						int len;
						for (int i = 0; i < gapsL.Count; i++)
						{
							len = gapsL[i].Index - index;
							if (0 < len)
							{
								sbRes.Append(res, index, len);
							}
							// The next kept slice starts right after the closing delimiter.
							index = gapsR[i].Index + gapsR[i].Length;
						}

						len = res.Length - index;
						if (0 < len)
						{
							sbRes.Append(res, index, len);
						}
						res = sbRes.ToString();
					}
				}
			}
			return res;
		}
	}
}
