/*
 * Unit tests for MimeReader covering splitting a message at the empty line, loading header fields
 * with unfolding and encoded-word decoding, the default Content-Type and the error for an unknown
 * charset. They also cover splitting a multipart body at its boundary, reading the values of
 * Content-Type, Content-ID and Content-Transfer-Encoding fields, quoted-printable decoding and
 * deriving file names from Content-IDs. Header and Decoded are shared input and expected output
 * for the field-loading tests.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using Xunit;

namespace Evveto.Formativ.Utilities.Tests
{
	/// <summary>
	/// Jobs of <see cref="MimeReader" />.
	/// </summary>
	public class MimeReaderTests
	{
		/// <summary>
		/// A folded line (CRLF then tab) holding two encoded words, one B and one Q, in different
		/// charsets, separated by a space.
		/// </summary>
		private const string Header = "Subject: hi\r\nContent-Type: text/plain;\r\n\tname=\"=?windows-1251?B?z/Do4uXy?= =?utf-8?Q?caf=C3=A9?=\"";
		/// <summary>
		/// Expected result: the fold's CRLF removed but the tab kept, the space between the encoded
		/// words dropped, and each word decoded in its own charset.
		/// </summary>
		private const string Decoded = "Content-Type: text/plain;\tname=\"\u041f\u0440\u0438\u0432\u0435\u0442caf\u00e9\"";

		[Fact]
		public void SplitHeaderBodySplitsAtTheFirstEmptyLine()
		{
			string header, body;
			using (MimeReader reader = new MimeReader())
			{
				// Only the first empty line splits; later ones stay in the body.
				reader.SplitHeaderBody("A: 1\r\nB: 2\r\n\r\nbody\r\n\r\nmore", out header, out body);
				Assert.Equal("A: 1\r\nB: 2", header);
				Assert.Equal("body\r\n\r\nmore", body);

				// Without an empty line, both header and body are expected empty.
				reader.SplitHeaderBody("A: 1\r\nbody", out header, out body);
				Assert.Equal(string.Empty, header);
				Assert.Equal(string.Empty, body);
			}
		}

		[Fact]
		public void LoadHeaderFieldsUnfoldsAndDecodesEncodedWords()
		{
			NameValueCollection fields = new NameValueCollection();
			using (MimeReader reader = new MimeReader())
			{
				reader.LoadHeaderFields(Header, fields);
				// The lookup with "content-type" works because NameValueCollection compares keys
				// case-insensitively; the values are whole field lines.
				Assert.Equal(2, fields.Count);
				Assert.Equal("Subject: hi", fields["Subject"]);
				Assert.Equal(Decoded, fields["content-type"]);

				// Reloading into the same collection must still leave two fields.
				reader.LoadHeaderFields(Header, Encoding.ASCII, fields);
				Assert.Equal(2, fields.Count);
				Assert.Equal(Decoded, fields["Content-Type"]);
			}
		}

		[Fact]
		public void LoadHeaderFieldsDefaultsTheContentTypeAndRejectsUnknownCharsets()
		{
			NameValueCollection fields = new NameValueCollection();
			using (MimeReader reader = new MimeReader())
			{
				reader.LoadHeaderFields("Subject: hi", fields);
				// A header without Content-Type gets this field line as a default.
				Assert.Equal("Content-Type: text/plain; charset=US-ASCII", fields["Content-Type"]);

				// An encoded word naming an unknown charset throws, and the message names the
				// charset.
				Exception ex = Assert.ThrowsAny<Exception>(() => reader.LoadHeaderFields("Content-Type: text/plain; name==?x-no-such?Q?a?=", Encoding.ASCII, fields));
				Assert.StartsWith("Encoding not available for charset \"x-no-such\": ", ex.Message);
			}
		}

		[Fact]
		public void GetMimePartsSplitsAtTheBoundary()
		{
			string boundary;
			string body = "preamble\r\n--b1\r\nContent-Type: text/plain\r\n\r\none\r\n--b1\r\n\r\ntwo\r\n--b1--\r\n";
			using (MimeReader reader = new MimeReader())
			{
				string[] parts = reader.GetMimeParts(body, "Content-Type: multipart/mixed; boundary=\"b1\"", out boundary);
				// The boundary comes back with a leading CRLF and "--".
				Assert.Equal("\r\n--b1", boundary);
				// The first piece is the preamble, and the last piece is what follows the final
				// delimiter, starting with its closing "--".
				Assert.Equal(new[] { "preamble", "\r\nContent-Type: text/plain\r\n\r\none", "\r\n\r\ntwo", "--\r\n" }, parts);
			}
		}

		[Fact]
		public void FieldValuesAreReadFromTheirFields()
		{
			string type, subtype;
			using (MimeReader reader = new MimeReader())
			{
				Assert.True(reader.GetContentTypeValues("Content-Type: text/plain; charset=\"windows-1251\"", out type, out subtype));
				Assert.Equal("text", type);
				Assert.Equal("plain", subtype);
				// Returns false when the line is not a Content-Type field.
				Assert.False(reader.GetContentTypeValues("Subject: text/plain", out type, out subtype));

				Assert.Equal("windows-1251", reader.GetParameterValue("Content-Type: text/plain; charset=\"windows-1251\"", "charset"));
				// An unquoted value ends at the ';'.
				Assert.Equal("CP1251", reader.GetParameterValue("Content-Type: text/html; charset=CP1251; format=flowed", "charset"));
				Assert.Equal("a@b", reader.GetContentIdValue("Content-ID: <a@b>"));
				Assert.Equal("quoted-printable", reader.GetContentTransferEncodingValue("Content-Transfer-Encoding: quoted-printable"));
				// A line that is not a Content-Transfer-Encoding field gives "7bit".
				Assert.Equal("7bit", reader.GetContentTransferEncodingValue("Content-Type: text/plain"));
			}
		}

		[Fact]
		public void DecodeQuotedPrintableDecodesInTheEncoding()
		{
			using (MimeReader reader = new MimeReader())
			{
				// The soft line break "=\r\n" is removed, so the bytes C3 and A9 on either side
				// join into é.
				Assert.Equal("caf\u00e9 ok", reader.DecodeQuotedPrintable("caf=C3=\r\n=A9 ok", Encoding.UTF8));
				// The three-argument form decodes the unescaped bytes in the third encoding.
				Assert.Equal("caf\u00e9", reader.DecodeQuotedPrintable("caf=C3=A9", Encoding.ASCII, Encoding.UTF8));
				// With ASCII, A9 becomes "(c)", BD becomes "1/2", E9 becomes '?', and =3D becomes
				// '='.
				Assert.Equal("(c) 1/2 ? a=b", reader.DecodeQuotedPrintable("=A9 =BD =E9 a=3Db", Encoding.ASCII));
			}
		}

		[Fact]
		public void ContentIdToFileNameKeepsTheNameWithTheSubtype()
		{
			using (MimeReader reader = new MimeReader())
			{
				// The ID up to '@' is kept when its extension matches the subtype.
				Assert.Equal("image001.png", reader.ContentIdToFileName("image001.png@01D7A1B2.C3D4", "image", "png"));
				// An empty ID gives the upper-cased type; html maps to the extension .htm.
				Assert.Equal("TEXT.htm", reader.ContentIdToFileName(string.Empty, "text", "html"));
				// A mismatched extension gives the upper-cased type with the subtype's extension.
				Assert.Equal("IMAGE.png", reader.ContentIdToFileName("photo.jpg", "image", "png"));
				// An ID with more than one period is expected back unchanged.
				Assert.Equal("a.b.c", reader.ContentIdToFileName("a.b.c", "image", "png"));
			}
		}
	}
}
