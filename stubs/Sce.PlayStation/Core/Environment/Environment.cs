// Stand-in for the PlayStation Mobile SDK: system events, parameters, shell and common dialogs
// (Sce.PlayStation.Core.Environment).
using System;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.Core.Environment
{
	/// <summary>
	/// A dialog not yet opened is in neither state (0).
	/// </summary>
	public enum CommonDialogState
	{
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
	}

	public static class SystemEvents
	{
		/// <summary>
		/// The host ends the app: Environment.Exit(0). Tests may replace it.
		/// </summary>
		public static Action Quit = () => System.Environment.Exit( 0 );

		/// <summary>
		/// Called once a frame: steps the input script of PSM_SCRIPT by a frame (see ScriptInput).
		/// When the script quits or runs out, prints "script: quit at frame N" and calls Quit.
		/// </summary>
		public static void CheckEvents()
		{
			if ( !ScriptInput.Step() )
			{
				Console.WriteLine( "script: quit at frame " + ScriptInput.Frame );
				Quit();
			}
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
		/// Circle is Enter, as on a Japanese PS Vita.
		/// </summary>
		public static GamePadButtonMeaning GamePadButtonMeaning
		{
			get { return GamePadButtonMeaning.CircleIsEnter; }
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
	/// The on-screen keyboard. Open finishes at once: with Result OK and Text the answer of the
	/// script's next "text" step not yet taken, or with Result Canceled and Text unchanged when
	/// there is none.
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
			State = CommonDialogState.Finished;
			Result = CommonDialogResult.Canceled;
			if ( ScriptInput.Texts.Count > 0 )
			{
				Text = ScriptInput.Texts.Dequeue();
				Result = CommonDialogResult.OK;
			}
		}

		public void Dispose()
		{
		}
	}
}
