using System;
using System.IO;
using System.Text;
using System.Globalization;
using Evveto.Formativ.Utilities.RegexLib;
using System.Text.RegularExpressions; 

namespace Evveto.Formativ.Utilities
{
	/// <summary>
	/// Provides primitive file io methods on byte[] and string basis.
	/// </summary>
	public sealed class IoHelper
	{
		private const string DEFAULT_ILLEGAL_WIN_FILENAME_CHARS_REPLACE = "_";
		private const string BACK_PATH = "..";
		private const int IO_BUFFER_SIZE = 4096;

		private IoHelper()
		{

		}

		/// <summary>
		/// Gets file name without file path and invalid windows path characters
		/// </summary>
		/// <param name="fileName">File name</param>
		/// <returns>Cleared file name</returns>
		public static string GetLegalFileName(string fileName)
		{
			Regex regex = new IllegalWinFileNameCharsRegex();
			// Trim runs first, so whitespace at either end is dropped rather than replaced.
			return regex.Replace(fileName.Trim(), DEFAULT_ILLEGAL_WIN_FILENAME_CHARS_REPLACE);
		}

		/// <summary>
		/// Example with '/' as separator: source "a/b/c" and target "a/b/d/e" share two tokens, so
		/// the result is one ".." and the rest: "../d/e". Tokens compare ignoring case in the
		/// current culture.
		/// </summary>
		public static string GetRelativePath(string sourcePath, string targetPath)
		{
			if (sourcePath == null)
			{
				throw new ArgumentNullException("sourcePath");
			}
			if (targetPath == null)
			{
				throw new ArgumentNullException("targetPath");
			}
			string result;

			char sep = System.IO.Path.DirectorySeparatorChar;
			// Separators at both ends are trimmed, so "/a/b/" and "a/b" give the same tokens.
			string[] srcTok = sourcePath.Trim(sep).Split(sep);
			string[] tarTok = targetPath.Trim(sep).Split(sep);

			// determine and count equal prefix

			int equal = 0;
			bool match = true;
			int count = Math.Min(srcTok.Length, tarTok.Length);
			int pos = 0;
			while (pos < count && match != false)
			{
				// Set before each comparison. After a mismatch it holds the index of the first
				// differing token, which is the count of common ones.
				equal = pos;
				if (0 == String.Compare(srcTok[pos], tarTok[pos], true, CultureInfo.CurrentCulture))
				{
					pos++;
				}
				else
				{
					match = false;
				}
			}
			
			int len = Math.Max(srcTok.Length, tarTok.Length);
			// If no mismatch ended the loop, equal is one short and is raised here, unless both
			// paths have the same token count.
			if (true == match && pos < len)
			{
				equal++;
			}

			// form resulting string

			if (0 == equal)
			{
				// With no common first token the target is returned as given, untrimmed.
				result = targetPath;
			}
			else
			{
				StringBuilder path = new StringBuilder(targetPath.Length);

				// go back
				int need = srcTok.Length - equal;

				for (int i = 0; i < need; i++)
				{
					if (i > 0)
					{
						path.Append(sep);
					}
					path.Append(BACK_PATH);
				}

				// go forward
				for (int i = equal; i < tarTok.Length; i++)
				{
					// Every forward token but the first gets a separator before it; the first gets
					// one too when ".." precedes it.
					if (i > equal || need > 0)
					{
						path.Append(sep);
					}
					path.Append(tarTok[i]);
				}
				result = path.ToString();
			}
			return result;
		}

		public static byte[] LoadFromFile(string path)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}
			byte[] buffer;

			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				buffer = new byte[fs.Length];

				if (0 < buffer.Length)
				{
					byte[] data = new byte[IO_BUFFER_SIZE];
					int read = 0;
					long count = 0;

					// Read can return fewer bytes than asked for, so this loops until Read returns
					// 0.
					do
					{
						read = fs.Read(data, 0, IO_BUFFER_SIZE);
						if (0 < read)
						{
							Array.Copy(data, 0, buffer, count, read);
							count += read;
						}
					}
					while (0 < read);

					// A file shorter than its length at open is an error, never a short array.
					if (count < buffer.Length)
					{
						throw new IOException(
							String.Format(
								CultureInfo.CurrentCulture,
								"Read from file:\n\n{0}\n\n{1} bytes read, {2} bytes expected",
								path,
								count,
								buffer.Length
								)
							);
					}
				}
			}
			return buffer;
		}

		public static string LoadFromFile(string path, Encoding encoding)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}
			if (encoding == null)
			{
				throw new ArgumentNullException("encoding");
			}
			byte[] bytes = LoadFromFile(path);
			return encoding.GetString(bytes);
		}

		public static void SaveToFile(byte[] bytes, string path)
		{
			if (bytes == null)
			{
				throw new ArgumentNullException("bytes");
			}
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}
			using (FileStream fs = new FileStream(path, FileMode.Create))
			{
				fs.Write(bytes, 0, bytes.Length);
				fs.Flush();
			}
		}

		public static void CopyFile(string sourcePath, string destinationPath)
		{
			// A missing source is skipped with no error; an existing destination is overwritten.
			if (System.IO.File.Exists(sourcePath))
			{
				System.IO.File.Copy(sourcePath, destinationPath, true);
			}
		}

		public static void SaveToFile(string text, string path, Encoding encoding)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}
			if (encoding == null)
			{
				throw new ArgumentNullException("encoding");
			}
			byte[] bytes = encoding.GetBytes(text);
			SaveToFile(bytes, path);
		}
		
		/// <summary>
		/// Converts a long to an int if possible
		/// </summary>
		/// <param name="longValue">Long to convert</param>
		/// <returns>Corresponding int</returns>
		public static int ConvertLongToInt(long longValue)
		{
			// Values outside the int range give 0, the same result as a real zero.
			try
			{
				return Convert.ToInt32(longValue);
			}
			catch(Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// Create a directory
		/// </summary>
		/// <param name="path">Directory path</param>
		/// <param name="errorMessage">Error message</param>
		/// <returns>True on success, false otherwise</returns>
		public static bool CreateDirectory(string path, out string errorMessage)
		{
			bool success = false;
			errorMessage = string.Empty;

			try 
			{
				// Check if directory exists already
				if (false == Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				success = true;
			}
			catch (Exception ex)
			{
				errorMessage = string.Format("Failed to create directory '{0}', please check path and write access.\r\n\r\n{1}", path, ex.Message);
			}

			return success;
		}

		/// <summary>
		/// Check if directory exists and wipe it out
		/// </summary>
		/// <param name="path">Directory path</param>
		/// <param name="errorMessage">Error message</param>
		/// <returns>True on success, false otherwise</returns>
		public static bool DeleteDirectory(string path, out string errorMessage)
		{
			bool success = false;
			errorMessage = string.Empty;

			try
			{
				// Check if directory exists
				if (Directory.Exists(path))
				{
					Directory.Delete(path, true);
				}
				success = true;
			}
			catch (Exception ex)
			{
				errorMessage = string.Format("Failed to delete directory '{0}', please check path and write access.\r\n\r\n{1}", path, ex.Message);
			}

			return success;
		}
		
		/// <summary>
		/// Converts number of bytes in a more fashionable format.
		/// Example: 1024 B = 1 KB, 1048576 = 1 MB.
		/// </summary>
		/// <param name="byteCount">Number of bytes.</param>
		/// <returns>Converted number of bytes.</returns>
		public static string BytesToString(long byteCount)
		{
			string[] suf = { "B", "KB", "MB", "GB", "TB", "PB", "EB" }; //Longs run out around EB

			// Zero is handled first because its logarithm is undefined; this result has no space
			// before the unit.
			if (byteCount == 0)
			{
				return "0" + suf[0];
			}

			long bytes = Math.Abs(byteCount);

			// Example: 1536 gives floor(log1024 1536) = 1 and 1536 / 1024 = 1.5, so "1.5 KB".
			// long.MaxValue reaches place 6, the last suffix.
			int place = Convert.ToInt32(Math.Floor(Math.Log(bytes, 1024)));

			double num = Math.Round(bytes / Math.Pow(1024, place), 1);

			return string.Format("{0} {1}", Math.Sign(byteCount) * num, suf[place]);
		}
	}
}
