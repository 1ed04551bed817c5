// Stand-in for the PlayStation Mobile SDK: the host's input fed from a script, the file named by
// the environment variable PSM_SCRIPT (read again when it names another file). One step a line (blank lines and lines starting with '#'
// are skipped); X Y are pixels of the 960x544 screen, origin top left:
//     tap X Y       the finger goes down at (X,Y) this frame and up there the next frame
//     press X Y     the finger goes down (Down this frame, then Move every frame while it is held)
//     release X Y   the finger goes up at (X,Y)
//     wait N        N frames with no new event
//     text STRING   the answer of the next TextInputDialog (OK, Text = STRING); takes no frame
//     quit          the app ends (as when the script runs out)
// A frame is one SystemEvents.CheckEvents call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Sce.PlayStation.Core.Graphics;

namespace Sce.PlayStation.Core.Input
{
	internal static class ScriptInput
	{
		private static List<string[]> steps;
		private static string loaded;
		private static int next;
		private static int waitFrames;
		private static bool releaseNext;
		private static bool ended;
		private static TouchData finger;

		/// <summary>
		/// The answers of the "text" steps read so far that no TextInputDialog has taken yet.
		/// </summary>
		internal static readonly Queue<string> Texts = new Queue<string>();

		/// <summary>
		/// Frames stepped so far.
		/// </summary>
		internal static int Frame;

		/// <summary>
		/// Starts a frame: sets InputSource.Touches from the script (read from PSM_SCRIPT on the
		/// first call). False on the frame the script quits or runs out; true otherwise, and always
		/// when there is no script or it has ended.
		/// </summary>
		internal static bool Step()
		{
			string path = System.Environment.GetEnvironmentVariable( "PSM_SCRIPT" );
			if ( steps == null || path != loaded )
			{
				// A new script (a test's next run in the same process) starts from its first step.
				loaded = path;
				ended = string.IsNullOrEmpty( path );
				steps = ended ? new List<string[]>() : Load( path );
				next = waitFrames = Frame = 0;
				releaseNext = false;
				finger = new TouchData();
				Texts.Clear();
			}
			if ( ended )
			{
				return true;
			}
			Frame++;
			// A finger still down reports Move; one that went up is gone.
			finger.Status = ( finger.Status == TouchStatus.Down || finger.Status == TouchStatus.Move ) ? TouchStatus.Move : TouchStatus.None;
			bool more = Advance();
			InputSource.Touches.Clear();
			if ( !more )
			{
				ended = true;
				return false;
			}
			if ( finger.Status != TouchStatus.None )
			{
				InputSource.Touches.Add( finger );
			}
			return true;
		}

		/// <summary>
		/// Reads steps up to the next one that takes a frame; false at quit or the script's end.
		/// </summary>
		private static bool Advance()
		{
			while ( true )
			{
				if ( releaseNext )
				{
					releaseNext = false;
					finger.Status = TouchStatus.Up;
					return true;
				}
				if ( waitFrames > 0 )
				{
					waitFrames--;
					return true;
				}
				if ( next == steps.Count )
				{
					return false;
				}
				string[] step = steps[next++];
				switch ( step[0] )
				{
				case "text":
					Texts.Enqueue( step[1] );
					break;
				case "wait":
					waitFrames = int.Parse( step[1], CultureInfo.InvariantCulture );
					break;
				case "tap":
					Touch( step, TouchStatus.Down );
					releaseNext = true;
					return true;
				case "press":
					Touch( step, TouchStatus.Down );
					return true;
				case "release":
					Touch( step, TouchStatus.Up );
					return true;
				default:
					return false;
				}
			}
		}

		/// <summary>
		/// TouchData X and Y are -0.5 .. 0.5 from the screen's centre (Y down).
		/// </summary>
		private static void Touch( string[] step, TouchStatus status )
		{
			finger.Status = status;
			finger.X = float.Parse( step[1], CultureInfo.InvariantCulture ) / GraphicsContext.ScreenWidth - 0.5f;
			finger.Y = float.Parse( step[2], CultureInfo.InvariantCulture ) / GraphicsContext.ScreenHeight - 0.5f;
		}

		/// <summary>
		/// The steps of the file, each checked; a faulty line throws FormatException.
		/// </summary>
		private static List<string[]> Load( string path )
		{
			var list = new List<string[]>();
			string[] lines = File.ReadAllLines( path );
			for ( int i = 0; i < lines.Length; i++ )
			{
				string line = lines[i].Trim();
				if ( line.Length == 0 || line.StartsWith( "#" ) )
				{
					continue;
				}
				string[] words = line.Split( new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries );
				float f;
				int n;
				bool ok;
				switch ( words[0] )
				{
				case "text":
					words = new[] { "text", line.Substring( 4 ).TrimStart() };
					ok = true;
					break;
				case "tap":
				case "press":
				case "release":
					ok = words.Length == 3 && float.TryParse( words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out f )
						&& float.TryParse( words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out f );
					break;
				case "wait":
					ok = words.Length == 2 && int.TryParse( words[1], NumberStyles.None, CultureInfo.InvariantCulture, out n );
					break;
				case "quit":
					ok = words.Length == 1;
					break;
				default:
					ok = false;
					break;
				}
				if ( !ok )
				{
					throw new FormatException( string.Format( "{0}:{1}: not a script step: \"{2}\"", path, i + 1, line ) );
				}
				list.Add( words );
			}
			return list;
		}
	}
}
