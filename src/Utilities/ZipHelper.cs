using System;
using System.IO;

using ICSharpCode.SharpZipLib.Zip.Compression.Streams ;

namespace Evveto.Formativ.Utilities
{
	/// <summary>
	/// Provides by-need ZIP de/compression
	/// methods on byte[] basis.
	/// </summary>
	public sealed class ZipHelper
	{
// Constructors
		/// <summary>
		/// Prohibit usage
		/// </summary>
		private ZipHelper()
		{
		}

		public static byte[] Compress(byte[] source)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}

			// Starting capacity is an eighth of the input, e.g. 800 bytes reserves 100.
			System.IO.MemoryStream msTo = new System.IO.MemoryStream(source.Length >> 3);
			DeflaterOutputStream zipStream = new DeflaterOutputStream(msTo);

			zipStream.Write(source, 0, source.Length);
			// Finish writes out the buffered deflate data; skipping it leaves the result
			// incomplete.
			zipStream.Finish();

			return msTo.ToArray();
		}
	}
}
