/*
 * Unit tests for IoHelper, StringHelper and ZipHelper covering file-name cleaning, relative paths,
 * saving and loading files, directory creation and deletion with messages, size and number
 * conversion, string splitting, digit checks, delimited stripping, and zlib compression. Tests
 * that touch the disk each work in a fresh temporary directory and delete it in a finally block,
 * even when an assertion fails. Expected paths are written with '/' and passed through P so they
 * hold on any platform.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Evveto.Formativ.Utilities.Tests
{
	/// <summary>
	/// Jobs of <see cref="IoHelper" />, <see cref="StringHelper" /> and <see cref="ZipHelper" />.
	/// </summary>
	public class HelperTests
	{
		private static readonly char Sep = Path.DirectorySeparatorChar;

		/// <summary>
		/// On Windows "/a/b" becomes "\a\b"; elsewhere the path is unchanged.
		/// </summary>
		private static string P(string path)
		{
			return path.Replace('/', Sep);
		}

		[Fact]
		public void GetLegalFileNameReplacesIllegalCharacters()
		{
			// Outer spaces are trimmed and each of / : * ? becomes '_'.
			Assert.Equal("a_b_c__.txt", IoHelper.GetLegalFileName(" a/b:c*?.txt "));
		}

		[Fact]
		public void GetRelativePathWalksFromSourceToTarget()
		{
			Assert.Equal(P("../d/e"), IoHelper.GetRelativePath(P("/a/b/c"), P("/a/b/d/e")));
			// When the paths share only the root, the whole target is expected back.
			Assert.Equal(P("/x/y"), IoHelper.GetRelativePath(P("/a/b"), P("/x/y")));
			Assert.Equal(P("c/d"), IoHelper.GetRelativePath(P("/a/b"), P("/a/b/c/d")));
			// One ".." is expected for each level climbed from d up to b.
			Assert.Equal(P("../.."), IoHelper.GetRelativePath(P("/a/b/c/d"), P("/a/b")));
		}

		[Fact]
		public void SavedFilesLoadBackTheSame()
		{
			string dir = Directory.CreateTempSubdirectory().FullName;
			try
			{
				byte[] bytes = { 0, 1, 255 };
				IoHelper.SaveToFile(bytes, Path.Combine(dir, "a.bin"));
				Assert.Equal(bytes, IoHelper.LoadFromFile(Path.Combine(dir, "a.bin")));

				IoHelper.SaveToFile("caf\u00e9", Path.Combine(dir, "a.txt"), Encoding.Latin1);
				IoHelper.CopyFile(Path.Combine(dir, "a.txt"), Path.Combine(dir, "b.txt"));
				// Latin-1 stores é as the single byte E9, and the copy keeps every byte.
				Assert.Equal(new byte[] { 0x63, 0x61, 0x66, 0xE9 }, IoHelper.LoadFromFile(Path.Combine(dir, "b.txt")));
				Assert.Equal("caf\u00e9", IoHelper.LoadFromFile(Path.Combine(dir, "b.txt"), Encoding.Latin1));
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void DirectoriesAreCreatedAndDeletedOrTheFailureIsTold()
		{
			string dir = Directory.CreateTempSubdirectory().FullName;
			try
			{
				string message;
				string sub = Path.Combine(dir, "sub");
				Assert.True(IoHelper.CreateDirectory(sub, out message));
				Assert.True(Directory.Exists(sub));
				Assert.Equal(string.Empty, message);

				File.WriteAllText(Path.Combine(sub, "f"), "x");
				// Creating a directory below a path that is a file must return false and explain
				// itself in the message.
				Assert.False(IoHelper.CreateDirectory(Path.Combine(sub, "f", "g"), out message));
				Assert.StartsWith("Failed to create directory '", message);

				Assert.True(IoHelper.DeleteDirectory(sub, out message));
				Assert.False(Directory.Exists(sub));
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void NumbersAreConverted()
		{
			// 1536 is 1.5 × 1024.
			Assert.Equal("1.5 KB", IoHelper.BytesToString(1536));
			Assert.Equal(42, IoHelper.ConvertLongToInt(42L));
			// A value outside the int range is expected to give 0.
			Assert.Equal(0, IoHelper.ConvertLongToInt(long.MaxValue));
		}

		[Fact]
		public void StringHelperSplitsTestsAndStrips()
		{
			Assert.Equal(new[] { "a", "b", "c" }, StringHelper.Split("a::b::c", "::"));
			Assert.True(StringHelper.IsNumeric("x123", 1));
			Assert.False(StringHelper.IsNumeric("12a4", 0));
			// Checks the two characters from index 2, "ab", which are not digits.
			Assert.False(StringHelper.IsNumeric("12ab", 2, 2));
			Regex left = new Regex("\\[");
			Regex right = new Regex("\\]");
			Assert.Equal("ac", StringHelper.StripDelimited("a[b]c", left, right));
			// When a second left delimiter comes before the right one, the string is expected back
			// unchanged.
			Assert.Equal("a[b[c]", StringHelper.StripDelimited("a[b[c]", left, right));
		}

		[Fact]
		public void CompressInflatesBack()
		{
			byte[] source = Encoding.ASCII.GetBytes("compress me, compress me, compress me");
			using (MemoryStream inflated = new MemoryStream())
			{
				// The output is read back through ZLibStream, so Compress must produce zlib-format
				// data.
				using (ZLibStream zlib = new ZLibStream(new MemoryStream(ZipHelper.Compress(source)), CompressionMode.Decompress))
				{
					zlib.CopyTo(inflated);
				}
				Assert.Equal(source, inflated.ToArray());
			}
		}
	}
}
