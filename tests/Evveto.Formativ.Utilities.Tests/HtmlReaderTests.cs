/*
 * Unit tests for HtmlReader covering plain-text conversion with and without line breaks,
 * commenting out the base tag, reading the charset from meta tags, and replacing cid references
 * with file names. They also cover decoding %XX escapes in URIs and checking that disposed readers
 * throw.
 */
using System.Collections.Specialized;
using System.Text;
using Xunit;

namespace Evveto.Formativ.Utilities.Tests
{
	/// <summary>
	/// Jobs of <see cref="HtmlReader" />.
	/// </summary>
	public class HtmlReaderTests
	{
		[Fact]
		public void HtmlToPlainTextDropsMarkupAndDecodesEntitiesInBothModes()
		{
			string html = "<html><head><meta charset=\"utf-8\"><style>p { color: red; }</style><script type=\"text/javascript\">var a = 1 < 2;</script></head>"
				+ "<body><!-- note --><p>Hello&nbsp;&amp; <b>world</b>&#150;x<br>line2\tend</p></body></html>";
			using (HtmlReader reader = new HtmlReader())
			{
				// Expects the head, style, script and comment content to be gone, &nbsp; to become
				// a space, &#150; to become an en dash, the tab to become a space and <br> to
				// become CRLF.
				Assert.Equal("Hello & world\u2013x\r\nline2 end", reader.HtmlToPlainText(html, Encoding.UTF8, true));
				// With false, the <br> leaves no break at all, so "x" and "line2" join.
				Assert.Equal("Hello & world\u2013xline2 end", reader.HtmlToPlainText(html, Encoding.UTF8, false));
				// Expects at most two line breaks in a row, no spaces left before a break, and
				// double spaces collapsed to one.
				Assert.Equal("a\r\n\r\nb\r\nx y\r\n\r\nd", reader.HtmlToPlainText("a  <br><p>b <br/>x  y</p>d", Encoding.UTF8, true));
			}
		}

		[Fact]
		public void CommentBaseElementWrapsTheBaseTagInAComment()
		{
			using (HtmlReader reader = new HtmlReader())
			{
				// The base tag is kept inside a comment labelled with the given text, with CRLFs
				// around it.
				Assert.Equal("<head>\r\n<!-- moved\r\n<base href=\"http://x/\">\r\n--></head>",
					reader.CommentBaseElement("<head><base href=\"http://x/\"></head>", "moved"));
			}
		}

		[Fact]
		public void GetCharsetReadsTheMetaTag()
		{
			using (HtmlReader reader = new HtmlReader())
			{
				Assert.Equal("windows-1252", reader.GetCharset("<META http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1252\">"));
				Assert.Equal("utf-8", reader.GetCharset("<meta charset=\"utf-8\">"));
				Assert.Equal(string.Empty, reader.GetCharset("<p>no meta</p>"));
			}
		}

		[Fact]
		public void ResolveContentIDsReplacesReferencesWithFileNames()
		{
			NameValueCollection ids = new NameValueCollection();
			using (HtmlReader reader = new HtmlReader())
			{
				string html = reader.ResolveContentIDs("<p><img src=\"cid:image001.png@01D7A1B2\"><td background=cid:my%20bg.gif>", "cid", ids);
				// Each referring tag is kept inside a comment labelled with the prefix, followed
				// by a copy whose ID is replaced by a file name: the part before '@', with %XX
				// escapes decoded.
				Assert.Equal("<p><!-- cid\r\n<img src=\"cid:image001.png@01D7A1B2\">\r\n--><img src=\"image001.png\">"
					+ "<!-- cid\r\n<td background=cid:my%20bg.gif>\r\n--><td background=my bg.gif>", html);
			}
			// The collection maps each original ID, escapes included, to its file name.
			Assert.Equal(2, ids.Count);
			Assert.Equal("image001.png", ids["image001.png@01D7A1B2"]);
			Assert.Equal("my bg.gif", ids["my%20bg.gif"]);
		}

		[Fact]
		public void UnescapeUriDecodesHexEscapes()
		{
			using (HtmlReader reader = new HtmlReader())
			{
				Assert.Equal("my file:1.png", reader.UnescapeUri("my%20file%3A1.png"));
				Assert.Equal("my file:1.png", reader.UnescapeUri("my%20file%3a1.png", "utf-8"));
				// The one-argument form is expected to decode the escaped bytes as UTF-8.
				Assert.Equal("men\u00fc.png", reader.UnescapeUri("men%C3%BC.png"));
			}
		}

		[Fact]
		public void DisposedReadersThrow()
		{
			HtmlReader html = new HtmlReader();
			html.Dispose();
			Assert.Throws<System.ObjectDisposedException>(() => html.HtmlToPlainText("<p>x</p>", Encoding.UTF8, true));
			MimeReader mime = new MimeReader();
			mime.Dispose();
			Assert.Throws<System.ObjectDisposedException>(() => mime.GetContentIdValue("Content-ID: <a@b>"));
		}
	}
}
