/*
 * A small text console that keeps a bounded history of output lines and dispatches typed lines to
 * registered callbacks. Enter splits its input on newlines, echoes each piece with a ">" prefix,
 * and passes each non-empty piece to _enter. _enter looks up the first word, case-insensitively,
 * among the names added with Register. Echo and _echo append to the history and set a change flag,
 * and ToString uses that flag to rebuild the joined text only when it is read after a change.
 */
using System;
using System.Collections.Generic;

namespace Hound
{
	public class CommandLine
	{
		/// <summary>
		/// Callbacks receive the console itself, so they can Echo their output, along with the
		/// lowercased command name and the remaining words.
		/// </summary>
		public delegate void CommandExecute(CommandLine host, string command, IList<string> arguments);

		private readonly int MaxLineCount = 32;

		private string m_LineString;
		/// <summary>
		/// Set by _echo and cleared by ToString, so the joined string in m_LineString is rebuilt
		/// only when lines have changed.
		/// </summary>
		private bool m_LineChange;

		private Queue<string> m_Lines;
		private Dictionary<string/*lower*/, CommandExecute> m_Commands;
	
		public CommandLine() : this(32) {
		}

		public CommandLine(int maxlinecount) {
			MaxLineCount = maxlinecount;
			m_LineString = "";
			m_Lines = new Queue<string>(MaxLineCount);
			m_Commands = new Dictionary<string, CommandExecute>();
		}

		protected void _enter(string command) {
			// 前後の空白を除去する
			command = command.Trim();

			// 空白で分けます
			var args = new List<string>(command.Split(
					new []{' '}, StringSplitOptions.RemoveEmptyEntries));
			if(args.Count == 0) {
				return;
			}

			// 登録されているか探します
			var cmd = args[0].ToLower();
			// For example, "  Say  hello world" gives cmd "say" and args ["hello", "world"],
			// because empty entries from repeated spaces are dropped.
			args.RemoveAt(0);
			if(m_Commands.ContainsKey(cmd)) {
				try {
					// An exception from a callback is caught and written to the history, so one
					// failing command does not stop the caller.
					m_Commands[cmd](this, cmd, args);
				} catch(Exception e) {
					Echo("Unhandled Exception occured");
					Echo(e.Message);
				}
			} else {
				Echo("Unknown Command");
			}
		}

		protected void _echo(string command) {
			// 必要な数まで削り取る
			while(m_Lines.Count >= MaxLineCount) {
				// Drops the oldest lines first; with a limit of 32, adding a 33rd line removes the
				// first.
				m_Lines.Dequeue();
			}
			// 追加
			m_Lines.Enqueue(command);
		
			// 更新フラグ
			m_LineChange = true;
		}

		/// <summary>
		/// Names are stored lowercased, so registering "Help" and then "help" throws.
		/// </summary>
		public void Register(string command, CommandExecute callback) {
			var c = command.ToLower();
			if(m_Commands.ContainsKey(c)) {
				throw new InvalidOperationException(
						string.Format("{0} Already registered", command));
			}
			m_Commands.Add(c, callback);
		}

		public void Enter(string command) {
			foreach(var s in new List<string>(command.Split(new char[]{'\n'}))) {
				_echo(">" + s);
				// The line is echoed before it is dispatched, so a command's output appears below
				// it; an empty line is echoed as ">" but never dispatched.
				if(!string.IsNullOrEmpty(s)) {
					_enter(s);
				}
			}
		}

		public void Echo(string command) {
			foreach(var s in new List<string>(command.Split(new char[]{'\n'}))) {
				_echo(s);
			}
		}

		public override string ToString() {
			if(m_LineChange) {
				m_LineChange = false;

				var index = 0;
				m_LineString = "";
				foreach(var p in m_Lines) {
					m_LineString += p;
					// A newline goes only between lines, so the result has no trailing newline.
					if((++index) < m_Lines.Count) {
						m_LineString += "\n";
					}
				}
			}
			return m_LineString;
		}
	}
}
