/*
 * Turns HTML into plain text and rewrites markup for saving, with regex classes doing each match.
 * HtmlToPlainText strips comments, scripts, styles, meta tags and then all tags, decodes entities
 * through DecodeEntities, and collapses whitespace. ResolveContentIDs and CommentBaseElement wrap
 * the original markup in an HTML comment and follow it with a rewritten version. UnescapeUri turns
 * percent escapes into text as UTF-8. Public members other than GetCharset and the two-argument
 * UnescapeUri call CheckDisposed first, so they fail once the instance is disposed.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Text.RegularExpressions;
using Evveto.Formativ.Framework;
using Evveto.Formativ.Utilities.RegexLib;

namespace Evveto.Formativ.Utilities
{
	public sealed class HtmlReader : FormativDisposable
	{
		/// <summary>
		/// Set once by Dispose so that later calls to Dispose do nothing.
		/// </summary>
		private bool disposed;

		/// <summary>
		/// Processes a <see cref="MatchEvaluator" />
		/// </summary>
		/// <param name="m">Input m</param>
		/// <returns>Normalized m</returns>
		private string NormalizeWhitespace( Match m )
		{
			string str = m.Value;
			// Only the first character decides, and the whole match is replaced: "\r\n" becomes
			// one space, while a match starting with any other character is returned unchanged.
			switch( str[ 0 ] )
			{
				case '\t':
					str = " ";
					break;
				case '\r':
					str = " ";
					break;
				case '\n':
					str = " ";
					break;
			}
			return str;
		}

		private string DecodeEntities( string html, Encoding encoding )
		{
			string str = html;
			if( 0 < str.Length  )
			{
				str = System.Web.HttpUtility.HtmlDecode( str );
				// Non-breaking spaces left by HtmlDecode become ordinary spaces, so the later
				// whitespace regexes can collapse them.
				Regex regex = new Regex( "\xA0" , RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant );
				str = regex.Replace( str , " " );
				//Deal with encoding of control characters, like copyright symbol (in Windows-1252), which takes the form of \u00xx-\u009f
				regex = new C1Regex();
				MatchCollection matches = regex.Matches( str );
				if( 0 < matches.Count )
				{
					// Each character the C1Regex matches is narrowed to its low byte and decoded
					// as Windows-1252. The text between matches is copied as it is.
					encoding = Encoding.GetEncoding( "Windows-1252" );
					StringBuilder stringBuilder = new StringBuilder( str.Length );
					byte [] buffer = new byte[ 1 ];
					char [] chars = new char[ 1 ];
					int startIndex = 0;
					foreach( Match match in matches )
					{
						stringBuilder.Append( str , startIndex , match.Index - startIndex );
						// Only the first character of a match is kept; any further characters in
						// the same match are dropped.
						buffer[ 0 ] = (byte)match.Value[ 0 ];
						encoding.GetChars( buffer , 0 , 1 , chars , 0 );
						stringBuilder.Append( chars );
						startIndex = match.Index + match.Length;
					}
					stringBuilder.Append( str , startIndex , str.Length - startIndex );
					str = stringBuilder.ToString();
				}
			}
			return str;
		}

		protected override void Dispose( bool disposing )
		{
			// The guard makes repeated calls no-ops. The finally block still passes the call to
			// the base class.
			if( !disposed )
			{
				try
				{
					disposed = true;
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
		}

		public HtmlReader()
		{

		}

		public string CommentBaseElement( string html , string comment )
		{
			CheckDisposed();
			if( html == null )
			{
				throw new ArgumentNullException( "html" );
			}
			if( comment == null )
			{
				throw new ArgumentNullException( "comment" );
			}

			string str = html;
			if( 0 < str.Length )
			{
				Regex regex = new BaseTagRegex();
				// Only the first base tag found is used. String.Replace then wraps every identical
				// copy of it.
				Match match = regex.Match( str );
				if( match.Success )
				{
					string before = match.Value;
					// For comment "saved", a tag <base href="x"> becomes a comment block holding
					// "saved" and the tag on its own lines, so the tag no longer takes effect.
					string after = "\r\n<!-- " + comment + "\r\n" + before + "\r\n-->";
					str = str.Replace( before , after );
				}
			}
			return str;
		}

		/// <summary>
		/// Gets the charset specified in the html
		/// </summary>
		public string GetCharset( string html)
		{
			string charSet = String.Empty;
			Regex regex = new MetaTagCharsetRegex();
			// Returns the empty string when no meta charset is found. Otherwise it returns capture
			// group 1.
			Match match = regex.Match( html );
			if (match.Success)
			{
				charSet = match.Groups[1].Value;
			}
			return charSet;
		}

		public string HtmlToPlainText( string html , Encoding encoding , bool isPreserveFormatOn )
		{
			CheckDisposed();
			string str = html;
			if( 0 < str.Length )
			{
				//Strip out comments
				Regex lCommentRegex = new LCommentDelimRegex();
				Regex rCommentRegex = new RCommentDelimRegex();
				// Comments, scripts and styles are removed as whole delimited blocks before tags
				// are stripped, so their contents don't end up in the text.
				str = StringHelper.StripDelimited( str , lCommentRegex , rCommentRegex );

				//Strip out scripts
				Regex lScriptTagRegex = new LScriptTagRegex();
				Regex rScriptTagRegex = new RScriptTagRegex();
				str = StringHelper.StripDelimited( str , lScriptTagRegex , rScriptTagRegex );

				//Strip out styles
				Regex lStyleTagRegex = new LStyleTagRegex();
				Regex rStyleTagRegex = new RStyleTagRegex();
				str = StringHelper.StripDelimited( str , lStyleTagRegex , rStyleTagRegex );

				//Strip out metatags
				Regex metaTagRegex = new MetaTagRegex();
				// No way to preserve format from Meta info
				str = metaTagRegex.Replace( str , string.Empty );

				if( isPreserveFormatOn )
				{
					//Normalize whitespace
					Regex spaceRegex = new SpaceRegex();
					// Source line breaks and tabs become spaces first, so only the br and p
					// conversions below produce output line breaks.
					str = spaceRegex.Replace( str , new MatchEvaluator( NormalizeWhitespace ) );

					//Replace <br> with \r\n
					Regex lineBreakTagsRegex = new LineBreakTagsRegex();
					str = lineBreakTagsRegex.Replace( str , "\r\n" );

					//Replace <p> with \r\n\r\n
					Regex doubleLineBreakTagsRegex = new DoubleLineBreakTagsRegex();
					str = doubleLineBreakTagsRegex.Replace( str , "\r\n\r\n" );
				}

				//Strip out all tags
				Regex tagRegex = new TagRegex();
				str = tagRegex.Replace( str , string.Empty );

				//Decode html entities, it must be done after tags removal.
				str = DecodeEntities( str , encoding );

				if( isPreserveFormatOn )
				{
					//Replace '\t' and '  ' (where n >= 1) with ' '
					Regex spaceMultiRegex = new TabMultiSpaceRegex();
					str = spaceMultiRegex.Replace( str , " " );

					//Replace ' +\r\n' with '\r\n'
					Regex spaceNewLineRegex = new SpaceNewLineRegex();
					str = spaceNewLineRegex.Replace( str , "\r\n" );

					//Replace '(\r\n){3,}' with '\r\n\r\n'
					Regex tripleNewLineRegex = new TripleNewLineRegex();
					str = tripleNewLineRegex.Replace( str , "\r\n\r\n" );
				}
				else
				{
					// Without format preservation, all whitespace runs, including line breaks,
					// collapse to single spaces.
					Regex spaceSeqRegex = new SpaceSeqRegex();
					str = spaceSeqRegex.Replace( str , " " );
				}

				str = str.Trim();
			}

			return str;
		}

		/// <summary>
		/// Converts references to other content, extract them and build a list of content ID's
		/// </summary>
		/// <returns>Returns the html with references refering to a content id</returns>
		public string ResolveContentIDs( string html , string comment , NameValueCollection contentIDs )
		{
			CheckDisposed();
			if( html == null )
			{
				throw new ArgumentNullException( "html" );
			}
			if( comment == null )
			{
				throw new ArgumentNullException( "comment" );
			}
			if( contentIDs == null )
			{
				throw new ArgumentNullException( "contentIDs" );
			}
			// The collection is cleared on entry and filled anew, so it holds only the IDs from
			// this html.
			contentIDs.Clear();

			string str = html;
			if( 0 < str.Length)
			{
				Regex contentIdRegex = new ContentIdInTagRegex();
				MatchCollection matches = contentIdRegex.Matches( str );

				if( 0 < matches.Count )
				{
					StringBuilder stringBuilder = new StringBuilder( str.Length );
					int startIndex = 0;

					foreach (Match match in matches)
					{
						string prefix = match.Groups[1].Value;
						string key = match.Groups[3].Value;
						string uri = match.Groups[4].Value;
						string suffix = match.Groups[5].Value;

						// The first occurrence of a key sets its value from the unescaped URI,
						// made file-name safe. Later matches with the same key reuse that value,
						// so each key has one entry.
						string value = contentIDs.Get( key );
						if( value == null )
						{
							value = UnescapeUri( uri );
							value = IoHelper.GetLegalFileName( value );
							contentIDs.Add( key , value );
						}
						string after = prefix + value + suffix;

						stringBuilder.Append( str , startIndex , match.Index - startIndex);
						// The original match is kept inside a comment, and the rewritten prefix +
						// value + suffix is written after it.
						stringBuilder.AppendFormat("<!-- {0}\r\n{1}\r\n-->{2}", comment, match.Value, after);
						startIndex = match.Index + match.Length;
					}

					stringBuilder.Append( str , startIndex , str.Length - startIndex );
					str = stringBuilder.ToString();
				}
			}
			return str;
		}

		/// <summary>
		/// Unescapes characters that have been escaped.
		/// </summary>
		public string UnescapeUri(string uri)
		{
			CheckDisposed();
			if( uri == null )
			{
				throw new ArgumentNullException( "uri" );
			}
			string str = uri;
			if( 0 < str.Length )
			{
				//%[0-9A-F]{2} or %[\u4e00-\u9fa5]
				Regex hexEncodingRegex = new UriHexEncodingRegex();
				MatchCollection matches = hexEncodingRegex.Matches( str );
				if( 0 < matches.Count )
				{
					// Each escape match shrinks the text by two characters, assuming
					// three-character matches, so the capacity fits the decoded length.
					StringBuilder stringBuilder = new StringBuilder( str.Length - matches.Count*2 );
					int startIndex = 0;
					// escapes in a row are decoded together, as UTF-8 takes several bytes for one char
					byte[] unicodeBytes = new byte[ matches.Count ];
					int count = 0;

					foreach (Match match in matches)
					{
						// A gap of plain text ends the current run of escapes. For example,
						// "%C3%A9x" gathers bytes C3 and A9 and decodes them together as "é"
						// before "x" is copied.
						if( startIndex < match.Index )
						{
							stringBuilder.Append( Encoding.UTF8.GetString( unicodeBytes , 0 , count ) );
							count = 0;
						}
						stringBuilder.Append( str , startIndex , match.Index - startIndex );
						unicodeBytes[ count++ ] = Convert.ToByte( match.Groups[ 1 ].Value, 16 );
						startIndex = match.Index + match.Length;
					}
					// Flushes the last run, which the loop never flushes itself.
					stringBuilder.Append( Encoding.UTF8.GetString( unicodeBytes , 0 , count ) );
					stringBuilder.Append( str , startIndex , str.Length - startIndex );
					str = stringBuilder.ToString();
				}
			}
			return str;
		}

		public string UnescapeUri(string uri, string charSet )
		{
			// The charSet argument is ignored, and decoding is always UTF-8.
			return UnescapeUri( uri );
		}
	}
}
