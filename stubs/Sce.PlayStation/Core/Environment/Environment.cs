// Stand-in for the PlayStation Mobile SDK: system events, parameters, shell and common dialogs
// (Sce.PlayStation.Core.Environment).
using System;

namespace Sce.PlayStation.Core.Environment
{
	public enum CommonDialogState
	{
		None = 0,
		Running = 1,
		Finished = 2,
	}

	/// <summary>
	/// Result of a common dialog. Cancel is another name for Canceled (both spellings are used by
	/// the code).
	/// </summary>
	public enum CommonDialogResult
	{
		OK = 0,
		Canceled = 1,
		Cancel = Canceled,
		Aborted = 2,
		Error = 3,
		NotSupported = 4,
	}

	public enum GamePadButtonMeaning
	{
		CircleIsEnter = 0,
		CrossIsEnter = 1,
	}

	public static class SystemEvents
	{
		/// <summary>
		/// Does nothing: the stand-in has no system events.
		/// </summary>
		public static void CheckEvents()
		{
		}
	}

	public static class SystemParameters
	{
		/// <summary>
		/// The environment variable PSM_LANGUAGE, else "en-US".
		/// </summary>
		public static string Language
		{
			get
			{
				string language = System.Environment.GetEnvironmentVariable( "PSM_LANGUAGE" );
				return string.IsNullOrEmpty( language ) ? "en-US" : language;
			}
		}

		/// <summary>
		/// Cross is Enter, as on a western PS Vita.
		/// </summary>
		public static GamePadButtonMeaning GamePadButtonMeaning
		{
			get { return GamePadButtonMeaning.CrossIsEnter; }
		}
	}

	public static class Shell
	{
		public struct Action
		{
			internal string Uri;

			public static Action BrowserAction( string uri )
			{
				return new Action { Uri = uri };
			}
		}

		/// <summary>
		/// Opens nothing: prints "Shell.Execute: &lt;uri&gt;" to the console.
		/// </summary>
		public static void Execute( ref Action action )
		{
			Console.WriteLine( "Shell.Execute: " + action.Uri );
		}
	}

	/// <summary>
	/// The on-screen keyboard. Open finishes at once with Result OK and the Text unchanged.
	/// </summary>
	public class TextInputDialog : IDisposable
	{
		public TextInputDialog()
		{
			Text = "";
		}

		public string Text { get; set; }

		public CommonDialogState State { get; private set; }

		public CommonDialogResult Result { get; private set; }

		public void Open()
		{
			if ( State == CommonDialogState.Running )
			{
				throw new InvalidOperationException( "The dialog is already open" );
			}
			State = CommonDialogState.Finished;
			Result = CommonDialogResult.OK;
		}

		public void Dispose()
		{
		}
	}
}
