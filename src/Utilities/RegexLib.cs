using System.Text.RegularExpressions;

namespace Evveto.Formativ.Utilities.RegexLib
{
// Used by HtmlReader
	/// <summary>
	/// One C1 control character, \u0080-\u009F.
	/// </summary>
	internal sealed class C1Regex : Regex
	{
		/// <summary>
		/// IgnoreCase has no effect on this class; CultureInvariant only keeps the options the same
		/// as every other pattern here.
		/// </summary>
		public C1Regex() : base(@"[\u0080-\u009F]", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// A whole &lt;base&gt; tag.
	/// </summary>
	internal sealed class BaseTagRegex : Regex
	{
		public BaseTagRegex() : base(@"<base\b[^>]*>", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// A meta tag naming a charset; group 1 the charset.
	/// </summary>
	internal sealed class MetaTagCharsetRegex : Regex
	{
		/// <summary>
		/// The lazy prefix takes the first "charset" in the tag. The value stops at a quote, white
		/// space, ';', '/' or '&gt;'. So in content="text/html; charset=windows-1252", group 1 is
		/// "windows-1252".
		/// </summary>
		public MetaTagCharsetRegex() : base(@"<meta\b[^>]*?charset\s*=\s*[""]?([^""\s;/>]+)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// The opening delimiter of a comment.
	/// </summary>
	internal sealed class LCommentDelimRegex : Regex
	{
		/// <summary>
		/// Both comment delimiters are kept as separate patterns so a caller can match each side on
		/// its own.
		/// </summary>
		public LCommentDelimRegex() : base(@"<!--", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// The closing delimiter of a comment.
	/// </summary>
	internal sealed class RCommentDelimRegex : Regex
	{
		public RCommentDelimRegex() : base(@"-->", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// An opening &lt;script&gt; tag.
	/// </summary>
	internal sealed class LScriptTagRegex : Regex
	{
		public LScriptTagRegex() : base(@"<script\b[^>]*>", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// A closing &lt;/script&gt; tag.
	/// </summary>
	internal sealed class RScriptTagRegex : Regex
	{
		/// <summary>
		/// White space is allowed before '&gt;', but no attributes, so "&lt;/script &gt;" matches.
		/// </summary>
		public RScriptTagRegex() : base(@"</script\s*>", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// An opening &lt;style&gt; tag.
	/// </summary>
	internal sealed class LStyleTagRegex : Regex
	{
		public LStyleTagRegex() : base(@"<style\b[^>]*>", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// A closing &lt;/style&gt; tag.
	/// </summary>
	internal sealed class RStyleTagRegex : Regex
	{
		public RStyleTagRegex() : base(@"</style\s*>", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// A whole &lt;meta&gt; tag.
	/// </summary>
	internal sealed class MetaTagRegex : Regex
	{
		public MetaTagRegex() : base(@"<meta\b[^>]*>", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// One tab, carriage return or line feed.
	/// </summary>
	internal sealed class SpaceRegex : Regex
	{
		/// <summary>
		/// Only tab, CR and LF are matched. Plain spaces are left for TabMultiSpaceRegex.
		/// </summary>
		public SpaceRegex() : base(@"[\t\r\n]", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// A &lt;br&gt;, &lt;br/&gt; or &lt;br /&gt; tag.
	/// </summary>
	internal sealed class LineBreakTagsRegex : Regex
	{
		public LineBreakTagsRegex() : base(@"<br\s*/?>", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// An opening or closing paragraph tag.
	/// </summary>
	internal sealed class DoubleLineBreakTagsRegex : Regex
	{
		/// <summary>
		/// The '\b' keeps tags such as &lt;pre&gt; or &lt;param&gt; from matching as paragraphs.
		/// </summary>
		public DoubleLineBreakTagsRegex() : base(@"</?p\b[^>]*>", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// Any tag.
	/// </summary>
	internal sealed class TagRegex : Regex
	{
		/// <summary>
		/// This matches from '&lt;' to the first '&gt;', so a '&gt;' inside an attribute value ends
		/// the match early.
		/// </summary>
		public TagRegex() : base(@"<[^>]*>", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// A tab, or a run of two or more spaces or tabs.
	/// </summary>
	internal sealed class TabMultiSpaceRegex : Regex
	{
		/// <summary>
		/// The two-or-more branch is tried first, so a lone tab still matches as one. A single
		/// space never matches.
		/// </summary>
		public TabMultiSpaceRegex() : base(@"[ \t]{2,}|\t", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// Spaces before a line break.
	/// </summary>
	internal sealed class SpaceNewLineRegex : Regex
	{
		/// <summary>
		/// Only spaces are removed before a CRLF. A tab before a line break is not matched.
		/// </summary>
		public SpaceNewLineRegex() : base(@" +\r\n", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// Three or more line breaks in a row.
	/// </summary>
	internal sealed class TripleNewLineRegex : Regex
	{
		/// <summary>
		/// The repeat counts whole CRLF pairs. A bare LF or CR does not count.
		/// </summary>
		public TripleNewLineRegex() : base(@"(\r\n){3,}", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// A run of white space.
	/// </summary>
	internal sealed class SpaceSeqRegex : Regex
	{
		public SpaceSeqRegex() : base(@"\s+", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// A tag whose src, href or background value is cid:ID; group 1 the tag up to the value,
	/// group 3 the ID, group 4 the ID before any '@', group 5 the rest of the tag.
	/// </summary>
	internal sealed class ContentIdInTagRegex : Regex
	{
		/// <summary>
		/// Group 2 captures the optional quote, so both src="cid:x" and background=cid:x match. The
		/// lazy prefix takes the first src, href or background in the tag.
		/// </summary>
		public ContentIdInTagRegex() : base(@"(<[^>]*?\b(?:src|href|background)\s*=\s*([""]?))cid:(([^""\s>@]*)[^""\s>]*)([^>]*>)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// An escaped URI character %XX; group 1 the hex digits.
	/// </summary>
	internal sealed class UriHexEncodingRegex : Regex
	{
		/// <summary>
		/// With IgnoreCase, lowercase hex such as %3a also matches. A lone '%' or a non-hex pair is
		/// left unmatched.
		/// </summary>
		public UriHexEncodingRegex() : base(@"%([0-9A-F]{2})", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

// Used by IoHelper
	/// <summary>
	/// One character that a Windows file name cannot hold.
	/// </summary>
	internal sealed class IllegalWinFileNameCharsRegex : Regex
	{
		/// <summary>
		/// Control characters 0x00-0x1F are included along with the reserved punctuation.
		/// </summary>
		public IllegalWinFileNameCharsRegex() : base(@"[\\/:*?""<>|\x00-\x1F]", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

// Used by MimeReader
	/// <summary>
	/// White space between two encoded words; group 1 the end of the first.
	/// </summary>
	internal sealed class SpacedEncodedWordsRegex : Regex
	{
		/// <summary>
		/// Only white space between "?=" and "=?" is matched. Other text between two encoded words
		/// is never touched.
		/// </summary>
		public SpacedEncodedWordsRegex() : base(@"(\?=)\s+=\?", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// An encoded word =?charset?B|Q?text?=; groups 1 to 3 the charset, the letter and the text.
	/// </summary>
	internal sealed class EncodedWordRegex : Regex
	{
		/// <summary>
		/// With IgnoreCase, 'b' and 'q' are accepted as well as 'B' and 'Q'. Group 3 may be empty.
		/// </summary>
		public EncodedWordRegex() : base(@"=\?([^?\s]+)\?([BQ])\?([^?\s]*)\?=", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// A quoted-printable =XX; group 1 the hex digits.
	/// </summary>
	internal sealed class QPHexEncodingRegex : Regex
	{
		/// <summary>
		/// Lowercase hex digits also match because of IgnoreCase.
		/// </summary>
		public QPHexEncodingRegex() : base(@"=([0-9A-F]{2})", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// One period.
	/// </summary>
	internal sealed class PeriodRegex : Regex
	{
		public PeriodRegex() : base(@"\.", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// A Content-ID field; group 1 the id without its angle brackets.
	/// </summary>
	internal sealed class ContentIdRegex : Regex
	{
		/// <summary>
		/// '^' without Multiline anchors at the start of the whole input. The field must therefore
		/// be passed alone or first.
		/// </summary>
		public ContentIdRegex() : base(@"^Content-ID:\s*<?([^<>\s]*)>?", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// A Content-Transfer-Encoding field; group 1 its value.
	/// </summary>
	internal sealed class ContentTransferEncodingRegex : Regex
	{
		/// <summary>
		/// The value stops at white space, ';' or '(', so a trailing comment is not included.
		/// </summary>
		public ContentTransferEncodingRegex() : base(@"^Content-Transfer-Encoding:\s*([^\s;(]+)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// A Content-Type field; group 1 the type, group 2 the subtype.
	/// </summary>
	internal sealed class ContentTypeRegex : Regex
	{
		public ContentTypeRegex() : base(@"^Content-Type:\s*([^/\s;]+)/([^\s;(]+)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// A leading unquoted parameter value.
	/// </summary>
	internal sealed class ParamValueRegex : Regex
	{
		public ParamValueRegex() : base(@"^[^;\s(]+", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// The line break of a folded header line.
	/// </summary>
	internal sealed class HeaderFoldRegex : Regex
	{
		/// <summary>
		/// The lookahead leaves the leading space or tab in place. Unfolding therefore removes only
		/// the CRLF.
		/// </summary>
		public HeaderFoldRegex() : base(@"\r\n(?=[ \t])", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// A header line; group 1 the field name.
	/// </summary>
	internal sealed class HeaderFieldRegex : Regex
	{
		/// <summary>
		/// '^' anchors at the start of the input. The name may hold any non-space character except
		/// ':'.
		/// </summary>
		public HeaderFieldRegex() : base(@"^([^\s:]+):", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}

	/// <summary>
	/// The empty line between header and body.
	/// </summary>
	internal sealed class DoubleNewLineRegex : Regex
	{
		public DoubleNewLineRegex() : base(@"\r\n\r\n", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
		{
		}
	}
}
