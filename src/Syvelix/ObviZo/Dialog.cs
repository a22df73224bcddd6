/*
 * Shows error text in a native Android alert, with title and button text from StringDatabase.
 */
namespace Syvelix.ObviZo
{
	public class Dialog
	{
		/// <summary>
		/// Shows an error message.
		/// </summary>
		public static void ShowError( string message )
		{
			EtceteraAndroid.showAlert( StringDatabase.Error, message, StringDatabase.Ok );
		}
	}
}
