using System;
using System.Text;

namespace Evveto.Formativ.Framework
{
	/// <summary>
	/// Base of the disposable Formativ classes: keeps the disposed state
	/// and lets the derived classes check it.
	/// </summary>
	public abstract class FormativDisposable : IDisposable
	{
		private bool disposed;

		/// <summary>
		/// Registers the code page encodings (Windows-1252, windows-1251, koi8-r...)
		/// that the derived readers ask for by name.
		/// </summary>
		static FormativDisposable()
		{
			// Runs once before any derived type is first used, so the readers can get code page
			// charsets from GetEncoding by name.
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}

		/// <summary>
		/// Releases the object; its members throw <see cref="ObjectDisposedException" /> from then on.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Marks the object disposed; derived classes override it and call it last.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// Only the flag is kept here; there is nothing else to release.
			disposed = true;
		}

		/// <summary>
		/// Throws <see cref="ObjectDisposedException" /> once the object is disposed.
		/// </summary>
		protected void CheckDisposed()
		{
			if (disposed)
			{
				throw new ObjectDisposedException(GetType().Name);
			}
		}
	}
}
