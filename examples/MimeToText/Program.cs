/*
 * Reads a MIME message file and prints each part: its header field lines, its type and subtype, a
 * file name derived from any Content-ID, and for text parts the decoded text, with HTML reduced to
 * plain text. Main loads the file and creates one MimeReader and one HtmlReader, which every
 * recursive PrintPart call shares and which are disposed after the whole message is printed.
 * PrintPart splits a part into header and body and reads its fields. It then either recurses into
 * the inner parts of a multipart or decodes a text body by its transfer encoding and charset.
 */
using System;
using System.Collections.Specialized;
using System.Text;

namespace Evveto.Formativ.Utilities.Examples
{
	/// <summary>
	/// Prints a MIME message as text: the header fields of each part,
	/// its type, its text, and the file name of a part with a Content-ID.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: MimeToText MESSAGE.eml");
				return 1;
			}
			// Latin-1 keeps every byte of the file as one character
			string message = IoHelper.LoadFromFile(args[0], Encoding.Latin1);
			using (MimeReader mime = new MimeReader())
			using (HtmlReader html = new HtmlReader())
			{
				PrintPart(mime, html, message);
			}
			return 0;
		}

		private static void PrintPart(MimeReader mime, HtmlReader html, string part)
		{
			string header, body, type, subtype;
			NameValueCollection fields = new NameValueCollection();
			mime.SplitHeaderBody(part, out header, out body);
			mime.LoadHeaderFields(header, fields);
			foreach (string name in fields)
			{
				Console.WriteLine(fields[name]);
			}

			// A part without Content-Type is handled as text/plain. The fallback is a whole field
			// line, because the reader calls below take field lines rather than bare values.
			string contentType = fields["Content-Type"] ?? "Content-Type: text/plain";
			mime.GetContentTypeValues(contentType, out type, out subtype);
			Console.WriteLine("=== {0}/{1}", type, subtype);

			if (fields["Content-ID"] != null)
			{
				Console.WriteLine("file name: {0}", mime.ContentIdToFileName(mime.GetContentIdValue(fields["Content-ID"]), type, subtype));
			}
			if (0 == string.Compare(type, "multipart", true))
			{
				// the first part is the preamble, the last what follows the closing delimiter
				string boundary;
				// The CRLF is prepended because the returned boundary starts with a line break
				// (the tests expect "\r\n--b1"), so a delimiter on the body's very first line
				// would otherwise not match.
				string[] parts = mime.GetMimeParts("\r\n" + body, contentType, out boundary);
				// Skips the first and last pieces; the test's four-piece split prints pieces 1 and
				// 2 only.
				for (int i = 1; i < parts.Length - 1; i++)
				{
					Console.WriteLine();
					PrintPart(mime, html, parts[i]);
				}
			}
			else if (0 == string.Compare(type, "text", true))
			{
				string charset = mime.GetParameterValue(contentType, "charset");
				// An absent charset parameter comes back empty and falls back to US-ASCII.
				Encoding encoding = Encoding.GetEncoding(0 < charset.Length ? charset : "US-ASCII");
				string text;
				// A missing field becomes an empty string, which falls through to the plain branch
				// below.
				string transferEncoding = mime.GetContentTransferEncodingValue(fields["Content-Transfer-Encoding"] ?? string.Empty);
				if (0 == string.Compare(transferEncoding, "quoted-printable", true))
				{
					text = mime.DecodeQuotedPrintable(body, Encoding.Latin1, encoding);
				}
				else if (0 == string.Compare(transferEncoding, "base64", true))
				{
					text = encoding.GetString(Convert.FromBase64String(body));
				}
				else
				{
					// Latin-1 turns each character back into its original byte, which is then
					// decoded in the part's charset; UTF-8 "é" read as the two characters C3 A9
					// becomes "é" again.
					text = encoding.GetString(Encoding.Latin1.GetBytes(body));
				}
				if (0 == string.Compare(subtype, "html", true))
				{
					NameValueCollection contentIDs = new NameValueCollection();
					// Runs before the plain-text conversion so the map of content IDs to file
					// names can be printed.
					text = html.ResolveContentIDs(text, "cid", contentIDs);
					foreach (string id in contentIDs)
					{
						Console.WriteLine("cid:{0} -> {1}", id, contentIDs[id]);
					}
					text = html.HtmlToPlainText(text, encoding, true);
				}
				Console.WriteLine(text);
			}
		}
	}
}
