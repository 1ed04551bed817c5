/*
 * Runs the startup version check as a state machine advanced one step per Update call: Update
 * dispatches on m_State, and each handler steps through m_Cnt across frames. The check step asks a
 * network scene for version information and then moves on to the data download, the app-update
 * prompt or the error dialog, or it simply ends. The data download fetches each listed file and
 * writes it on a thread-pool worker. It then saves the new version, runs the mods setup while
 * reporting ZipUtil progress, and shows a completion dialog. modthread and m_WriteError are shared
 * between the update loop and that worker, and callers poll IsEnd, IsError and IsMaintenance.
 */
using System;
using System.Text;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using calterex;

namespace Calterex
{
	public class SceneInitialize : SceneBase
	{
		/// <summary>
		/// Values of m_State; every transition resets m_Cnt to 0, so each state starts at its first
		/// step.
		/// </summary>
		const int STATE_CHECK = 0;
		const int STATE_DATA = 1;
		const int STATE_APPLI = 2;
		const int STATE_ERROR = 3;

		/// <summary>
		/// Version answer from the check; its change value picks the next state, and its url,
		/// filename, filecnt and version fields drive the download.
		/// </summary>
		private ArgVersion m_Version;
		private bool m_End;
		private bool m_Error;
		private bool m_Maintenance;
		/// <summary>
		/// Last path segment of the file being downloaded, which the worker uses to name the stored
		/// file.
		/// </summary>
		private string m_DLName;
		private int m_DLCnt;
		/// <summary>
		/// Set by the thread-pool worker and read by the update loop in step 4, so it is volatile.
		/// </summary>
		private volatile bool m_WriteError;

		private int m_State;
		private int m_Cnt;

		private System.Object g = null;
		/// <summary>
		/// Non-null while background work (a file write or Mods.Setup) is in progress; the steps
		/// poll it until it returns to null.
		/// </summary>
		private System.Object modthread = null;

		public SceneInitialize(GameBase game) : base(game)
		{
		}

		#region シーン管理

		/// <summary>
		/// シーンの初期化を行います
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();

			m_Version = null;
			m_End = false;
			m_Error = false;
			m_Maintenance = false;
			m_DLCnt = 0;
			m_WriteError = false;

			m_State = STATE_CHECK;
			m_Cnt = 0;
		}

		/// <summary>
		/// シーンの終了処理を行います
		/// </summary>
		public override void Destroy()
		{
			m_Version = null;
		}

		/// <summary>
		/// シーンの更新
		/// </summary>
		/// <param name="elapsedtime"></param>
		public override void Update(int elapsedtime)
		{
			// After the end, the scene does nothing more, even if Update keeps being called.
			if (m_End) return;

			switch (m_State)
			{
				case STATE_CHECK: UpdateCheck(g, elapsedtime); break;
				case STATE_DATA: UpdateData(g, elapsedtime); break;
				case STATE_APPLI: UpdateAppli(g, elapsedtime); break;
				case STATE_ERROR: UpdateError(g, elapsedtime); break;
			}
		}

		#endregion

		#region メソッド

		public bool IsEnd()
		{
			return m_End;
		}

		public bool IsError()
		{
			return m_Error;
		}

		public bool IsMaintenance()
		{
			return m_Maintenance;
		}

		#endregion

		#region 更新

		private void UpdateCheck(System.Object g,int elapsedtime)
		{
			SceneNetworkConnect n=null;

			switch (m_Cnt)
			{
			case 0:

				n = InstanceNetworkScene(g);
				// The request carries the saved download value for the current language, which
				// UpdateData overwrites only after every file has been written.
				n.StartVersion(SaveData().GetDownload(Main().Language()));
				m_Cnt = 1;
				break;

			case 1:
				n = InstanceNetworkScene(g);
				// A result of 0 means no answer yet, so this step repeats each frame; 1 is
				// success, and any other non-zero value is a failure.
				if (n.GetResult() != 0)
				{
					if (n.GetResult() == 1)
					{
						m_Version=n.GetVersion();

						if (m_Version.change == 1)
						{
							// データ更新の必要性がある
							m_State = STATE_DATA;
							m_Cnt = 0;
						}
						else if (m_Version.change == 10)
						{
							// アプリの更新の必要性がある
							m_State = STATE_APPLI;
							m_Cnt = 0;
						}
						else
						{
							// 状態は問題ない
							m_End = true;
						}
					}
					else
					{
						// Maintenance ends the scene with the error and maintenance flags set,
						// without showing the connect-error dialog.
						if (n.GetMaintenance())
						{
							m_End = true;
							m_Error = true;
							m_Maintenance = true;
						}
						else
						{
							m_State = STATE_ERROR;
							m_Cnt = 0;
						}
					}
					// The network scene is closed only once a result has arrived, whichever branch
					// was taken.
					CloseNetworkScene(g);
				}
				break;
			}
		}

		private void UpdateData(System.Object g, int elapsedtime)
		{
			// Step 0 commits the mods version and falls into the switch in the same call, so the
			// wait dialog opens on the first frame.
			if (m_Cnt == 0)
			{
				Data().Mods.VersionCommit(Game());
				m_Cnt = 1;
				modthread = null;
			}

			switch (m_Cnt)
			{
			case 1:

				Message().text = StringTable.GetString("DOWNLOAD");
				Message().mode = CalterexMessage.MSGID_WAIT;
				Message().progress = 0.0f;
				SceneManager().CallScene(g, CalterexTypes.DIALOG_MESSAGE);
				m_Cnt = 2;
				m_DLCnt = 0;
				break;

			case 2:

				// Steps 2, 3 and 4 loop once per file; with filecnt 2 the sequence is
				// 2,3,4,2,3,4,2,5.
				if (m_DLCnt < m_Version.filecnt)
				{
					string filename = m_Version.url + m_Version.filename[m_DLCnt];
					m_DLName = m_Version.filename[m_DLCnt];
					// Keeps the text after the last slash, so "a/b/c.zip" becomes "c.zip"; a name
					// with no slash stays whole, because LastIndexOf returns -1.
					m_DLName = m_DLName.Substring(m_DLName.LastIndexOf("/")+1);

					Network.Download(Game(), filename);
					m_Cnt = 3;
					// The index advances as soon as the download starts, so it already points at
					// the next file.
					m_DLCnt++;
				}
				else
				{

					SaveData().SetDownload(m_Version.version, Main().Language());
					SaveData().Save();

					m_Cnt = 5;
				}
				break;

			case 3:

				Network.Update(elapsedtime);

				if (Network.GetState() == (int)Hound.Network.Http.State.Success)
				{
					m_Cnt = 4;

					// The null check lets at most one write worker run at a time.
					if (modthread == null)
					{
						System.GC.Collect();

						modthread = new System.Object();
						System.Threading.WaitCallback task1 = delegate(System.Object state)
						{
							try
							{
								// The worker stores the downloaded bytes under a language-specific
								// name and records a failed write or any exception in
								// m_WriteError.
								byte[] work = Network.GetArgs().Source;
								bool ret = StorageUtil.writeBinary(Game(), ModifyResource.FileName(m_DLName, Main().Language()), work);
								if (ret)
								{
									// なにもしない
								}
								else
								{
									m_WriteError = true;
								}																
							}
							catch (System.Exception exception)
							{
								System.Console.WriteLine(exception);
								m_WriteError = true;
							}
							// Clearing modthread tells step 4 that the write has finished, whether
							// it succeeded or not.
							modthread = null;
						};
						System.Threading.ThreadPool.QueueUserWorkItem(task1);
					}
				}
				else if (Network.GetState() == (int)Hound.Network.Http.State.Failed)
				{
					// A failed download closes the wait dialog, and step 9 then hands over to the
					// error state.
					SceneManager().ExitScene(g, CalterexTypes.DIALOG_MESSAGE);
					m_Cnt = 9;
				}
				break;

			case 4:

				if (modthread == null)
				{
					// The next file is requested only after the previous write has finished
					// without error.
					if (m_WriteError)
					{
						SceneManager().ExitScene(g, CalterexTypes.DIALOG_MESSAGE);
						m_Cnt = 9;
					}
					else
					{
						m_Cnt = 2;
					}
				}

				break;

			case 5:

				// Mods.Setup runs on this thread; step 6 then watches ZipUtil.Progress.
				m_Cnt = 6;
				if (modthread == null)
				{
					System.GC.Collect();

					modthread = new System.Object();
					Data().Mods.Setup(Game());
				}
				break;

			case 6:

				// Progress is shown once it is positive; at 1.0 or above modthread is cleared, so
				// SetupFinish runs in that same call.
				if(ZipUtil.Progress > 0.0f)
				{
					Message().progress = ZipUtil.Progress;
					if (ZipUtil.Progress >= 1.0f)
					{
						modthread = null;
					}
				}
				if (modthread == null)
				{
					Data().Mods.SetupFinish(Game());

					m_Cnt = 7;
				}
				break;

			case 7:

				SceneManager().ExitScene(g, CalterexTypes.DIALOG_MESSAGE);

				Message().text = StringTable.GetString("DOWNLOAD_OK");
				Message().mode = 1;
				SceneManager().CallScene(g, CalterexTypes.DIALOG_MESSAGE);
				m_Cnt = 8;

				break;

			case 8:

				{
					DialogMessage d = (DialogMessage)SceneManager().SubScene(CalterexTypes.DIALOG_MESSAGE);
					int action = d.EvtAction();

					// Any dialog action other than MSGID_NONE closes the dialog and ends the scene
					// without an error.
					if (action != CalterexMessage.MSGID_NONE)
					{
						SceneManager().ExitScene(g, CalterexTypes.DIALOG_MESSAGE);
						m_End = true;
					}
				}

				break;

			case 9:

				m_State = STATE_ERROR;

				m_Cnt = 0;
				break;

			}
		}

		private void UpdateAppli(System.Object g, int elapsedtime)
		{
			switch (m_Cnt)
			{
				// This state never sets m_End. Each dialog action clears the event and opens the
				// fixed web page again.
				case 0:

					this.Message().text = StringTable.GetString("APPLIUPDATE1");
					this.Message().mode = 1;
					this.SceneManager().CallScene(g, CalterexTypes.DIALOG_MESSAGE);
					m_Cnt = 1;

					break;

				case 1:
					{
						DialogMessage d = (DialogMessage)SceneManager().SubScene(CalterexTypes.DIALOG_MESSAGE);
						int action = d.EvtAction();

						if (action != CalterexMessage.MSGID_NONE)
						{
							d.EventClear();
							JumpURL(@"http://p0.dl.playstation.net/p0/psns/psnschk.htm?a=psns%3Abrowse%3Fproduct%3DJM0023-NPPA00151_00-0000000000000000&type=psm");
						}
					}
					break;

			}
		}

		private void UpdateError(System.Object g, int elapsedtime)
		{
			DialogConnectError errorsc=null;

			switch (m_Cnt)
			{
				case 0:

					SceneManager().CallScene(g, CalterexTypes.DIALOG_CONNECTERROR);
					m_Cnt = 1;

					break;

				case 1:

					errorsc = (DialogConnectError)SceneManager().SubScene(CalterexTypes.DIALOG_CONNECTERROR);

					// Only result 1 closes the dialog and ends the scene with the error flag;
					// other results keep it waiting.
					if (errorsc.GetResult() == 1)
					{
						SceneManager().ExitScene(g, CalterexTypes.DIALOG_CONNECTERROR);

						m_End = true;
						m_Error = true;
					}

					break;

			}
		}

		#endregion
	}
}
