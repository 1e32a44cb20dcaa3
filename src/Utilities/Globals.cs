namespace Evveto.Formativ.Utilities
{
	/// <summary>
	/// Globally-scoped strings for multiple locale support.
	/// </summary>
	internal class Globals
	{
		private Globals()
		{
		}
		
		/// <summary>
		/// Format pattern: argument 0 is the charset name, argument 1 follows the colon.
		/// </summary>
		internal static string IdsEncodingNotAvailable = "Encoding not available for charset \"{0}\": {1}";
	}
}
