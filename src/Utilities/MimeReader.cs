using System;
using System.Text;
using System.Globalization;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using Evveto.Formativ.Utilities.RegexLib;
using Evveto.Formativ.Framework;

namespace Evveto.Formativ.Utilities
{
	/// <summary>
	/// Different tools to ease editing of MIME file messages.
	/// </summary>
	public sealed class MimeReader : FormativDisposable
	{
// Constants
		private const byte AsciiEquals  = 0x3D;
		private const byte AsciiNine    = 0x39;
		private const byte AsciiUpperA  = 0x41;
		private const byte AsciiUpperF  = 0x46;
		private const byte AsciiZero    = 0x30;

		private const string CONTENT_TRANSFER_ENCODING_7BIT = "7bit";
		private const string CONTENT_TYPE_NAME = "Content-Type";
		private const string CONTENT_TYPE_TEXT = "TEXT";

// Fields
		private bool disposed = false;

		/// <summary>
		/// Each SpacedEncodedWordsRegex match is replaced by its first group. A null field throws;
		/// an empty one is returned as is.
		/// </summary>
		private string TrimEncodedWords(string field)
		{
			if (field == null)
			{
				throw new ArgumentNullException("field");
			}
			string res = field;

			if (0 < res.Length)
			{
				StringBuilder sbResult = new StringBuilder(res.Length);

				string breaker;
				Regex regex = new SpacedEncodedWordsRegex();
				Match gap;
				int index = 0;

				do
				{
					gap = regex.Match(res, index);
					if (gap.Success)
					{
						breaker = gap.Groups[1].Value;

						sbResult.Append(res, index, gap.Index - index);
						sbResult.Append(breaker);
						// The last two characters of a match are not consumed. They are copied
						// with the following text and can start the next match.
						index = gap.Index + gap.Length - 2;
					}
				}
				while (gap.Success);

				sbResult.Append(res, index, res.Length - index);
				res = sbResult.ToString();
			}
			return res;
		}

		/// <summary>
		/// Decodes each EncodedWordRegex match from its charset (group 1), method letter (group 2)
		/// and text (group 3), keeping the text between matches. An unknown charset makes
		/// GetEncoding throw, and bad base64 throws FormatException.
		/// </summary>
		private string DecodeNonAsciiWords(string field)
		{
			string res = field;

			if (0 < res.Length)
			{
				res = TrimEncodedWords(res);

				Regex regex = new EncodedWordRegex();
				MatchCollection matches = regex.Matches(res);

				if (0 < matches.Count)
				{
					StringBuilder sbResult = new StringBuilder(res.Length);
					int index = 0;

					byte[] buff;
					char ch;
					Encoding encoding;
					string charset;
					string strValue;
					string strWord;

					foreach (Match entry in matches)
					{
						charset  = entry.Groups[1].Value;
						ch       = entry.Groups[2].Value[0];
						strValue = entry.Groups[3].Value;

						encoding = Encoding.GetEncoding(charset);

						switch (char.ToUpper(ch, CultureInfo.InvariantCulture))
						{
							case 'B':
								buff = Convert.FromBase64String(strValue);
								strWord = encoding.GetString(buff);
								break;
							case 'Q':
								// Underscores become spaces before the hex escapes are decoded, so
								// an escaped underscore still comes out as an underscore.
								strWord = UnescapeHexEncodings(strValue.Replace('_', ' '), encoding);
								break;
							default:
								strWord = string.Empty;
								break;
						}
						sbResult.Append(res, index, entry.Index - index);
						sbResult.Append(strWord);
						index = entry.Index + entry.Length;
					}
					sbResult.Append(res, index, res.Length - index);
					res = sbResult.ToString();
				}
			}
			return res;
		}

		/// <summary>
		/// Like the overload above, but Q words are unescaped on bytes: sourceEncoding turns the
		/// text back into bytes, and the charset decodes them.
		/// </summary>
		private string DecodeNonAsciiWords(string field, Encoding sourceEncoding)
		{
			string res = field;

			if (0 < res.Length)
			{
				res = TrimEncodedWords(res);

				Regex regex = new EncodedWordRegex();
				MatchCollection matches = regex.Matches(res);

				if (0 < matches.Count)
				{
					StringBuilder sbResult = new StringBuilder(res.Length);
					int index = 0;

					byte[] buff;
					char ch;
					Encoding encoding;
					string charset;
					string strValue;
					string strWord;
					string message;
					foreach (Match entry in matches)
					{
						charset  = entry.Groups[1].Value;
						ch       = entry.Groups[2].Value[0];
						strValue = entry.Groups[3].Value;

						try
						{
							encoding = Encoding.GetEncoding(charset);
						}
						catch (Exception ex)
						{
							// Callers get a plain Exception whose message is built from the
							// charset and the original error's message.
							message = string.Format(Globals.IdsEncodingNotAvailable, charset, ex.Message);
							throw new Exception(message);
						}
						
						if (null != encoding)
						{
							switch (char.ToUpper(ch, CultureInfo.InvariantCulture))
							{
								case 'B':
									buff = Convert.FromBase64String(strValue);
									strWord = encoding.GetString(buff);
									break;
								case 'Q':
									strWord = UnescapeHexEncodings(strValue.Replace('_', ' '), sourceEncoding, encoding);
									break;
								default:
									strWord = string.Empty;
									break;
							}
						}
						else
						{
							strWord = entry.Value;
						}
						sbResult.Append(res, index, entry.Index - index);
						sbResult.Append(strWord);
						index = entry.Index + entry.Length;
					}
					sbResult.Append(res, index, res.Length - index);
					res = sbResult.ToString();
				}
			}
			return res;
		}

		/// <summary>
		/// Makes conversion of codes from 128 to 255
		/// to corresponding codes from 1 to 127
		/// with more suitable symbols to resemble
		/// the original character as close as possible.
		/// a good analogue for quoted-printable strings.
		/// Here are some mystical codes and symbols:
		/// 
		/// a0.  .  NBSP      non-breaking space
		/// a1.  ¡  iexcl     inverted exclamation
		/// a2.  ¢  cent      cent sign
		/// a3.  £  pound     pound sterling
		/// a4.  ¤  curren    general currency
		/// a5.  ¥  yen       yen sign
		/// a6.  ¦  brvbar    broken vertical bar = |
		/// a7.  §  sect      section sign
		/// a8.  ¨  uml       diaeresis
		/// a9.  ©  copy      copyright sign      = (c)
		/// aa.  ª  ordf      feminine ordinal
		/// ab.  «  laquo     left angle quote    = <<
		/// ac.  ¬  not       not sign
		/// ad.  ­  shy       soft hyphen
		/// ae.  ®  reg       registered trademark = (r)
		/// af.  ¯  macr      macron
		/// b0.  °  deg       degree sign
		/// b1.  ±  plusmn    plus or minus
		/// b2.  ²  sup2      superscript two
		/// b3.  ³  sup3      superscript three
		/// b4.  ´  acute     acute accent
		/// b5.  µ  micro     micro sign
		/// b6.  ¶  para      pilcrow (paragraph sign)
		/// b7.  ·  middot    middle dot
		/// b8.  ¸  cedil     cedilla
		/// b9.  ¹  sup1      superscript one
		/// ba.  º  ordm      masculine ordinal
		/// bb.  »  raquo     right angle quote
		/// bc.  ¼  frac14    fraction one-fourth
		/// bd.  ½  frac12    fraction one-half
		/// be.  ¾  frac34    fraction three-fourths
		/// bf.  ¿  iquest    inverted question mark
		/// c0.  À  Agrave    capital A, grave accent
		/// c1.  Á  Aacute    capital A, acute accent
		/// c2.  Â  Acirc     capital A, circumflex accent
		/// c3.  Ã  Atilde    capital A, tilde
		/// c4.  Ä  Auml      capital A, dieresis or umlaut mark
		/// c5.  Å  Aring     capital A, ring
		/// c6.  Æ  AElig     capital AE, dipthong (ligature)
		/// c7.  Ç  Ccedil    capital C, cedilla
		/// c8.  È  Egrave    capital E, grave accent
		/// c9.  É  Eacute    capital E, acute accent
		/// ca.  Ê  Ecirc     capital E, circumflex accent
		/// cb.  Ë  Euml      capital E, dieresis or umlaut mark
		/// cc.  Ì  Igrave    capital I, grave accent
		/// cd.  Í  Iacute    capital I, acute accent
		/// ce.  Î  Icirc     capital I, circumflex accent
		/// cf.  Ï  Iuml      capital I, dieresis or umlaut mark
		/// d0.  Ð  ETH       capital Eth, Icelandic
		/// d1.  Ñ  Ntilde    capital N, tilde
		/// d2.  Ò  Ograve    capital O, grave accent
		/// d3.  Ó  Oacute    capital O, acute accent
		/// d4.  Ô  Ocirc     capital O, circumflex accent
		/// d5.  Õ  Otilde    capital O, tilde
		/// d6.  Ö  Ouml      capital O, dieresis or umlaut mark
		/// d7.  ×  times     multiply sign
		/// d8.  Ø  Oslash    capital O, slash
		/// d9.  Ù  Ugrave    capital U, grave accent
		/// da.  Ú  Uacute    capital U, acute accent
		/// db.  Û  Ucirc     capital U, circumflex accent
		/// dc.  Ü  Uuml      capital U, dieresis or umlaut mark
		/// dd.  Ý  Yacute    capital Y, acute accent
		/// de.  Þ  THORN     capital THORN, Icelandic
		/// df.  ß  szlig     small sharp s, German (sz ligature)
		/// e0.  à  agrave    small a, grave accent
		/// e1.  á  aacute    small a, acute accent
		/// e2.  â  acirc     small a, circumflex accent
		/// e3.  ã  atilde    small a, tilde
		/// e4.  ä  auml      small a, dieresis or umlaut mark
		/// e5.  å  aring     small a, ring
		/// e6.  æ  aelig     small ae, dipthong (ligature)
		/// e7.  ç  ccedil    small c, cedilla
		/// e8.  è  egrave    small e, grave accent
		/// e9.  é  eacute    small e, acute accent
		/// ea.  ê  ecirc     small e, circumflex accent
		/// eb.  ë  euml      small e, dieresis or umlaut mark
		/// ec.  ì  igrave    small i, grave accent
		/// ed.  í  iacute    small i, acute accent
		/// ee.  î  icirc     small i, circumflex accent
		/// ef.  ï  iuml      small i, dieresis or umlaut mark
		/// f0.  ð  eth       small eth, Icelandic
		/// f1.  ñ  ntilde    small n, tilde
		/// f2.  ò  ograve    small o, grave accent
		/// f3.  ó  oacute    small o, acute accent
		/// f4.  ô  ocirc     small o, circumflex accent
		/// f5.  õ  otilde    small o, tilde
		/// f6.  ö  ouml      small o, dieresis or umlaut mark
		/// f7.  ÷  divide    divide sign
		/// f8.  ø  oslash    small o, slash
		/// f9.  ù  ugrave    small u, grave accent
		/// fa.  ú  uacute    small u, acute accent
		/// fb.  û  ucirc     small u, circumflex accent
		/// fc.  ü  uuml      small u, dieresis or umlaut mark
		/// fd.  ý  yacute    small y, acute accent
		/// fe.  þ  thorn     small thorn, Icelandic
		/// ff.  ÿ  yuml      small y, dieresis or umlaut mark
		/// </summary>
		private string ByteToAscii(byte b)
		{
			// Only the bytes listed in this switch have a substitute; every other byte becomes
			// "?". Some results are several characters long, so the output length need not match
			// the byte count.
			switch (b)
			{
				case 0x82:
					return ",";
				case 0x85:
					return "...";
				case 0x88:
					return "^";
				case 0x8B:
					return "<";
				case 0x91:
				case 0x92:
					return "'";
				case 0x93:
				case 0x94:
					return "\"";
				case 0x96:
				case 0x97:
					return "-";
				case 0x98:
					return "~";
				case 0x99:
					return "(tm)";
				case 0x9B:
					return ">";
				case 0xA0:
					return " ";
				case 0xA6:
					return "|";
				case 0xA9:
					return "(c)";
				case 0xAB:
					return "<<";
				case 0xAE:
					return "(r)";
				case 0xB4:
					return "'";
				case 0xB7:
					return ".";
				case 0xBB:
					return ">>";
				case 0xBC:
					return "1/4";
				case 0xBD:
					return "1/2";
				case 0xBE:
					return "3/4";
				case 0xD7:
					return "*";
				case 0xF7:
					return "/";
				default:
					return "?";
			}
		}

		/// <summary>
		/// Decodes header field depending on field name
		/// and type of content encoding in it.
		/// </summary>
		private string DecodeHeaderField(string name, string field)
		{
			string res = field;
			if (0 < res.Length)
			{
				// Encoded words are decoded only in Content-Type and Content-Disposition, matched
				// ignoring case; every other field is returned unchanged. The field is the whole
				// header line, name included.
				if (0 == string.Compare(name, "Content-Type", true, CultureInfo.InvariantCulture) ||
					0 == string.Compare(name, "Content-Disposition", true, CultureInfo.InvariantCulture))
				{
					// E-mail client used special encoding when writing message
					// =?charset?B?encoded_text?= or
					// =?charset?Q?encoded_text?= where:
					// ? = special delimiters
					// charset = encoding used (example: =?windows-1251?1?)
					// B = corresponds to base64 encoding
					// Q = corresponds to quoted-printable encoding using ascii []
					res = DecodeNonAsciiWords(res);
				}
			}
			return res;
		}

		/// <summary>
		/// Decodes header field depending on field name
		/// and type of content encoding in it.
		/// </summary>
		private string DecodeHeaderField(string name, string field, Encoding encoding)
		{
			string res = field;
			if (0 < res.Length)
			{
				if (0 == string.Compare(name, "Content-Type", true, CultureInfo.InvariantCulture) ||
					0 == string.Compare(name, "Content-Disposition", true, CultureInfo.InvariantCulture))
				{
					// E-mail client used special encoding when writing message
					// =?charset?B?encoded_text?= or
					// =?charset?Q?encoded_text?= where:
					// ? = special delimiters
					// charset = encoding used (example: =?windows-1251?1?)
					// B = corresponds to base64 encoding
					// Q = corresponds to quoted-printable encoding using ascii []
					res = DecodeNonAsciiWords(res, encoding);
				}
			}
			return res;
		}

		/// <summary>
		/// Translates hex encoding to corresponding
		/// ASCII characters. This conversion should
		/// be done after conversion to 7-bit US ASCII
		/// </summary>
		private string UnescapeHexEncodings(string text, Encoding encoding)
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}
			if (encoding == null)
			{
				throw new ArgumentNullException("encoding");
			}
			string res = text;

			if (0 < res.Length)
			{
				// Group 1 of each QPHexEncodingRegex match is parsed as a hex byte; Convert.ToByte
				// throws if it is not one.
				Regex regex = new QPHexEncodingRegex();
				MatchCollection matches = regex.Matches(res);

				if (0 < matches.Count)
				{
					StringBuilder printBuilder = new StringBuilder(res.Length - matches.Count * 2);

					// hex chars in a row are decoded together, as a multi-byte charset takes several for one char
					byte[] hexbyte = new byte[matches.Count];
					int count = 0;
					int index = 0;
					// For an ASCII target, bytes above 0x7F are not decoded. Each one is replaced
					// by ByteToAscii after the bytes before it are flushed, so the order holds.
					bool bAscii = (0 == string.Compare(encoding.EncodingName, Encoding.ASCII.EncodingName, false, CultureInfo.InvariantCulture));
					foreach (Match entry in matches)
					{
						// Ordinary text before this match ends the current run of bytes, so the
						// run is decoded first and the text is appended after it.
						if (index < entry.Index)
						{
							printBuilder.Append(encoding.GetString(hexbyte, 0, count));
							count = 0;
						}
						// append ordinary char
						printBuilder.Append(res, index, entry.Index - index);

						// append mime char from hex char
						hexbyte[count] = Convert.ToByte(entry.Groups[1].Value, 16);

						if (bAscii && 0x7F < hexbyte[count])
						{
							printBuilder.Append(encoding.GetString(hexbyte, 0, count));
							printBuilder.Append(ByteToAscii(hexbyte[count]));
							count = 0;
						}
						else
						{
							count++;
						}
						index = entry.Index + entry.Length;
					}
					printBuilder.Append(encoding.GetString(hexbyte, 0, count));
					printBuilder.Append(res, index, res.Length - index);
					res = printBuilder.ToString();
				}
			}
			return res;
		}

		/// <summary>
		/// Translates hex encoding to corresponding
		/// to chars characters. This conversion should
		/// be done after conversion to 7-bit US ASCII
		/// </summary>
		private string UnescapeHexEncodings(string text, Encoding sourceEncoding, Encoding targetEncoding)
		{
			// Decodes in place on the bytes. ixTo never passes ixFrom, so a write never overwrites
			// a byte still to be read. Example: "a=3Db" becomes the bytes 'a', 0x3D, 'b', then
			// "a=b".
			byte[] buff = sourceEncoding.GetBytes(text);
			byte aHi, aLo;
			bool bHexFound;
			int ixTo = 0;
			int ixFrom;
			for (ixFrom = 0; ixFrom < buff.Length; ixFrom++)
			{
				bHexFound = false;
				// The '=' needs two more bytes after it. Anything that is not '=' followed by two
				// hex digits is copied as it is, such as a lowercase escape or the '=' of a line
				// break.
				if (AsciiEquals == buff[ixFrom] && ixFrom + 2 < buff.Length)
				{
					int ixNext = ixFrom + 1;
					if (IsAsciiHexDigit(buff[ixNext], out aHi))
					{
						ixNext++;
						if (IsAsciiHexDigit(buff[ixNext], out aLo))
						{
							bHexFound = true;
							// Example: "=C3" gives (12 << 4) + 3 = 195.
							buff[ixTo] = (byte)((aHi << 4) + aLo);
							ixFrom = ixNext;
						}
					}
				}
				// Until the first escape, bytes are already in place and are not copied.
				if (!bHexFound && ixTo < ixFrom)
				{
					buff[ixTo] = buff[ixFrom];
				}
				ixTo++;
			}
			string res = targetEncoding.GetString(buff, 0, ixTo);
			return res;
		}

		/// <summary>
		/// Checks whether the byte code
		/// corresponds to corresponding HEX
		/// ASCII hex character digit.
		/// code = [48+9+1] OR
		/// code = [65+6+1]
		/// </summary>
		private bool IsAsciiHexDigit(byte code, out byte val)
		{
			// Only '0'-'9' and uppercase 'A'-'F' count; lowercase digits return false. On false,
			// val holds the code unchanged. Example: 'B' (0x42) gives 0x42 - 0x41 + 10 = 11.
			bool res = true;
			val = code;

			if (AsciiZero <= code && code <= AsciiNine)
			{
				val = (byte)(val - AsciiZero);
			}
			else if (AsciiUpperA <= code && code <= AsciiUpperF)
			{
				val = (byte)(val - AsciiUpperA + 10);
			}
			else
			{
				res = false;
			}
			return res;
		}

// Methods
		protected override void Dispose(bool disposing)
		{
			// A second call does nothing. The base flag is set in finally even if the body throws.
			if (disposed == false)
			{
				try
				{
					disposed = true;
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
		}

		/// <summary>
		/// This method gets string representation of Message's contentID
		/// and corresponding attachment content type and subtype and composes 
		/// a valid FileName for storing this attachment.
		/// </summary>
		public string ContentIdToFileName(string contentID, string contentType, string contentSubtype)
		{
			CheckDisposed();

			if (null == contentID)
				throw new ArgumentNullException("contentID");

			if (null == contentType)
				throw new ArgumentNullException("contentType");

			if (null == contentSubtype)
				throw new ArgumentNullException("contentSubtype");

			// An empty id gets a name made from the media type. An empty subtype returns the id
			// unchanged.
			string strResult = contentID;

			if (0 == strResult.Length)
			{
				strResult = MediaTypeToFileName(contentType, contentSubtype);
			}
			else if (0 < contentSubtype.Length)
			{
				try
				{
					string subtypeLower = contentSubtype.ToLower(CultureInfo.InvariantCulture);
					Regex regex = new PeriodRegex();
					MatchCollection matches = regex.Matches(strResult);

					// With more than one PeriodRegex match, the characters one past each match
					// start are compared with the subtype. On the first hit, the id is cut to run
					// from one past the previous match, or from its start, to the end of the
					// subtype. With no hit the id is kept whole.
					if (1 < matches.Count)
					{
						// look for context with extension specified
						int startP = 0, startName = 0;
						bool bFound = false;
						string subtype;

						while (startP < matches.Count && false == bFound)
						{
							subtype = strResult.Substring(1 + matches[startP].Index, subtypeLower.Length);
							if (0 == string.Compare(subtype, subtypeLower, true, CultureInfo.InvariantCulture))
							{
								bFound = true;
								strResult = strResult.Substring(startName, 1 + matches[startP].Index + subtypeLower.Length - startName);
							}
							else
							{
								startName = 1 + matches[startP].Index;
								startP++;
							}
						}
					}
					else
					{
						// at max one "dot" in the ContentId
						string subtype = contentID.Substring(contentID.Length - subtypeLower.Length, subtypeLower.Length);
						// With at most one match, only the last characters of the id, as many as
						// the subtype has, are compared. If they differ, a name is made from the
						// media type.
						if (0 != string.Compare(subtype, subtypeLower, true, CultureInfo.InvariantCulture))
						{
							// target extension not specified - synthesize
							strResult = MediaTypeToFileName(contentType, contentSubtype);
						}
					}
				}
				catch
				{
					// Substring throws when the id, or the text after a match, is shorter than the
					// subtype. The id is then used as is.
					strResult = contentID;
				}
			}

			return strResult;
		}

		/// <summary>
		/// Decodes quoted printable texts using encoding
		/// specified to:
		/// 1. delete whitespaces from between
		/// '=' and carriage return + line feed.
		/// 2. replace =HEX with corresponding codes
		/// 3. convert everything with codes more that
		/// 0xA0 (160) to their ANSI (ascii) suitable variants
		/// 4. return resulting text.
		/// </summary>
		public string DecodeQuotedPrintable(string text, Encoding encoding)
		{
			CheckDisposed();

			if (text == null)
			{
				throw new ArgumentNullException("text");
			}
			if (encoding == null)
			{
				throw new ArgumentNullException("encoding");
			}
			string res = text;

			if (0 < res.Length)
			{
				// Soft line breaks are removed first, so the '=' ending a line never reaches hex
				// decoding. Only "=\r\n" is removed; a bare "=\n" stays.
				res = res.Replace("=\r\n", string.Empty);
				res = UnescapeHexEncodings(res, encoding);
			}
			return res;
		}

		/// <summary>
		/// Decodes quoted printable texts using encoding
		/// specified to:
		/// 1. delete whitespaces from between
		/// '=' and carriage return + line feed.
		/// 2. replace =HEX with corresponding codes
		/// 3. convert everything with codes more that
		/// 0xA0 (160) to their ANSI (ascii) suitable variants
		/// 4. return resulting text.
		/// </summary>
		public string DecodeQuotedPrintable(string text, Encoding sourceEncoding, Encoding targetEncoding)
		{
			CheckDisposed();

			if (text == null)
			{
				throw new ArgumentNullException("text");
			}
			if (sourceEncoding == null)
			{
				throw new ArgumentNullException("sourceEncoding");
			}
			if (targetEncoding == null)
			{
				throw new ArgumentNullException("targetEncoding");
			}
			string res = text;

			if (0 < res.Length)
			{
				// Same order as above. In the byte decoder an '=' followed by CR would otherwise
				// be copied into the text.
				res = res.Replace("=\r\n", string.Empty);
				res = UnescapeHexEncodings(res, sourceEncoding, targetEncoding);
			}
			return res;
		}

		/// <summary>
		/// This method gets value of 'Content-ID' field
		/// and strips off 'Content-ID: ' part of it,
		/// returning value of Content-ID field;
		/// otherwise returns the field as specified.
		/// </summary>
		public string GetContentIdValue(string field)
		{
			CheckDisposed();

			if (null == field)
				throw new ArgumentNullException("field");

			string res = field;
			if (0 < res.Length)
			{
				Regex regex = new ContentIdRegex();
				Match match = regex.Match(res);

				if (match.Success)
				{
					res = match.Groups[1].Value;
				}
			}
			return res;
		}

		/// <summary>
		/// This method gets value of 'Content-Transfer-Encoding' field
		/// and returns strips off 'Content-Transfer-Encoding: ' prefix,
		/// returning content encoding name.
		/// In case if there is no good value specified returns '7bit'. 
		/// </summary>
		public string GetContentTransferEncodingValue(string field)
		{
			CheckDisposed();

			if (null == field)
				throw new ArgumentNullException("field");

			// Content-Transfer-Encoding: quoted-printable
			string res = field;
			// An empty field is returned empty, not "7bit". Only a non-empty field that does not
			// match falls back to "7bit".
			if (0 < res.Length)
			{
				ContentTransferEncodingRegex regex = new ContentTransferEncodingRegex();
				Match match = regex.Match(res);

				if (match.Success)
				{
					res = match.Groups[1].Value;
				}
				else
				{
					res = CONTENT_TRANSFER_ENCODING_7BIT;
				}
			}
			return res;
		}

		/// <summary>
		/// This method gets value of 'Content-Type' field
		/// and strips off 'Content-Type: ' part of it,
		/// returning both type and subtype.
		/// </summary>
		public bool GetContentTypeValues(string field, out string type, out string subtype)
		{
			CheckDisposed();

			if (field == null)
			{
				throw new ArgumentNullException("field");
			}
			type = string.Empty;
			subtype = string.Empty;

			if (0 == field.Length)
			{
				return false;
			}

			// Content-Type: text/plain; charset="windows-1251"
			// Content-Type: application/x-zip-compressed; name="1111.zip"
			Regex regex = new ContentTypeRegex();
			Match match = regex.Match(field);

			if (match.Success)
			{
				type = match.Groups[1].Value;
				subtype = match.Groups[2].Value;
				return true;
			}
			else
			{
				return false;
			}
		}

		public string[] GetMimeParts(string part, string contentTypeField, out string boundary)
		{
			CheckDisposed();

			if (part == null)
			{
				throw new ArgumentNullException("part");
			}
			if (contentTypeField == null)
			{
				throw new ArgumentNullException("contentTypeField");
			}
			// The separator includes the CRLF before "--", so a delimiter splits only at a line
			// start, and the body must begin with CRLF for the first delimiter to count. With no
			// boundary parameter the separator is CRLF followed by "--" alone.
			boundary = "\r\n--" + GetParameterValue(contentTypeField, "boundary");

			// The first piece is what comes before the first delimiter and the last is what
			// follows the final one; neither is a part.
			string[] sections = StringHelper.Split(part, boundary);
			return sections;
		}

		/// <summary>
		/// Example = Content-Type: text/html; charset=CP1251
		/// </summary>
		public string GetParameterValue(string field, string name)
		{
			CheckDisposed();

			if (field == null)
			{
				throw new ArgumentNullException("field");
			}
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			string res = string.Empty;

			// name is inserted into the pattern without escaping, so it must be a plain token such
			// as "charset" or "boundary". An empty field or name, or a missing parameter, gives an
			// empty string.
			if (0 < field.Length && 0 < name.Length)
			{
				// name="value"
				Regex regex = new Regex(name + "[ \\t]*=[ \\t]*(\"?)([^\"]*)(\"?)[ \\t]*[;\\(]*", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
				Match match = regex.Match(field);

				if (match.Success)
				{
					res = match.Groups[2].Value;
					// An unquoted value in group 2 runs to the next quote or to the end of the
					// field, so ParamValueRegex cuts it to its first match. A quoted value skips
					// this step: charset="utf-8" gives utf-8.
					if (0 == match.Groups[1].Value.Length)
					{
						// name=value_without_quotes
						regex = new ParamValueRegex();
						match = regex.Match(res);
						if (match.Success)
						{
							res = match.Value;
						}
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Loads all header fields found in specified header text
		/// into a supplied NameValueCollection. It is user's responsibility
		/// to handle possible exception thrown by NameValueCollection
		/// such as:
		/// ArgumentNullException 	name is a null reference (Nothing in Visual Basic)
		/// ArgumentException		The collection is read-only.
		/// InvalidOperationException The associated KeysCollection is read-only. 
		/// -or- The collection is read-only. 
		/// </summary>
		public void LoadHeaderFields(string header, NameValueCollection fields)
		{
			CheckDisposed();

			if (header == null)
			{
				throw new ArgumentNullException("header");
			}
			if (fields == null)
			{
				throw new ArgumentNullException("fields");
			}
			// The collection is cleared even for an empty header, which then gets no default
			// Content-Type.
			fields.Clear();

			if (0 < header.Length)
			{
				// form header string suitable for splitting
				Regex regex = new HeaderFoldRegex();
				// HeaderFoldRegex matches are removed from the trimmed header before it is split
				// into CRLF lines.
				header = regex.Replace(header.Trim(), string.Empty);

				string[] strHeaders = StringHelper.Split(header, "\r\n");

				Match match;
				string fieldName;

				foreach (string line in strHeaders)
				{
					regex = new HeaderFieldRegex();
					match = regex.Match(line);

					if (match.Success)
					{
						fieldName	= match.Groups[1].Value;
						// The value stored is the whole line, name included, which is why the
						// default below repeats "Content-Type:". A repeated name adds a second
						// value, and the collection's indexer returns the values joined by commas.
						fields.Add(fieldName, DecodeHeaderField(fieldName, line));
					}
				}

				// set the default for missing Content-Type field
				// Section 3.8.3.3 - p. 46
				// Section 4.7.2   - p. 59
				if (null == fields.Get(CONTENT_TYPE_NAME))
				{
					// Added only when the header had no Content-Type line; callers parse it like a
					// real one.
					fields.Add(CONTENT_TYPE_NAME, "Content-Type: text/plain; charset=US-ASCII");
				}
			}
		}

		public void LoadHeaderFields(string header, Encoding encoding, NameValueCollection fields)
		{
			CheckDisposed();

			if (header == null)
			{
				throw new ArgumentNullException("header");
			}
			if (encoding == null)
			{
				throw new ArgumentNullException("encoding");
			}
			if (fields == null)
			{
				throw new ArgumentNullException("fields");
			}
			fields.Clear();

			if (0 < header.Length)
			{
				// form header string suitable for splitting
				Regex regex = new HeaderFoldRegex();
				header = regex.Replace(header.Trim(), string.Empty);

				string[] strHeaders = StringHelper.Split(header, "\r\n");

				Match match;
				string fieldName;

				foreach (string line in strHeaders)
				{
					regex = new HeaderFieldRegex();
					match = regex.Match(line);

					if (match.Success)
					{
						fieldName	= match.Groups[1].Value;
						fields.Add(fieldName, DecodeHeaderField(fieldName, line, encoding));
					}
				}

				// set the default for missing Content-Type field
				// Section 3.8.3.3 - p. 46
				// Section 4.7.2   - p. 59
				if (null == fields.Get(CONTENT_TYPE_NAME))
				{
					fields.Add(CONTENT_TYPE_NAME, "Content-Type: text/plain; charset=US-ASCII");
				}
			}
		}

		// www.iana.org/assignments/media-types
		// www.iana.org/assignments/character-sets
		public string MediaTypeToFileName(string contentType, string contentSubtype)
		{
			CheckDisposed();

			if (contentType == null)
			{
				throw new ArgumentNullException("contentType");
			}
			if (contentSubtype == null)
			{
				throw new ArgumentNullException("contentSubtype");
			}
			// Example: text/plain gives "TEXT.txt", text/html gives "TEXT.htm" and image/png gives
			// "IMAGE.png". Only text subtypes are renamed.
			string type = contentType.ToUpper(CultureInfo.InvariantCulture);
			string subtype = contentSubtype.ToLower(CultureInfo.InvariantCulture);

			switch (type)
			{
				case CONTENT_TYPE_TEXT:
					switch (subtype)
					{
						case "plain":
							subtype = "txt";
							break;
						case "html":
							subtype = "htm";
							break;
						default:
							break;
					}
					break;

				default:
					break;
			}
			return type + "." + subtype;
		}

		/// <summary>
		/// Splits the part specified into header and body.
		/// There are several issues believe important to comment here:
		/// 1) In MIME part there must be at least 1 empty line
		///    separating header and body of the section. Therefore
		///    there must be AT LEAST 2 '\r\n' characters present marking
		///    this separating line.
		/// 
		/// 2) If no separating line is found, both header and body
		///    shall be marked as empty strings.
		///    
		/// The most controversal statement of the above is the following:
		/// the RFC 822 states that a header can be a free text in case if
		/// it is absent or is located not at the top of the message.
		/// Therefore this method COULD mark some free text as header.
		/// If it is true, the section/message will be treated as spoiled
		/// and should be checked/verified manually. In the circumstances
		/// met that case sounded impossible/unreal.
		/// </summary>
		public void SplitHeaderBody(string part, out string header, out string body)
		{
			CheckDisposed();

			if (part == null)
			{
				throw new ArgumentNullException("part");
			}
			Regex regex = new DoubleNewLineRegex();
			Match match = regex.Match(part);

			// The first DoubleNewLineRegex match splits the part, and the matched separator goes
			// to neither side. With no match both sides are empty, so the whole part is dropped.
			if (match.Success)
			{
 				header	= part.Substring(0, match.Index);
				body	= part.Substring(match.Index + match.Length);
			}
			else
			{
				header = string.Empty;
				body	= string.Empty;
			}
		}

// Constructors
		public MimeReader()
		{
		}
	}
}
