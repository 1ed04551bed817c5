/*
 * Runs the system camera import dialog and reads back the picture it returns. Start opens the
 * dialog after resetting Result and PictureFilename. Update polls each frame until the dialog
 * reports Finished, and then Stop copies its result, keeps the file name only on OK and disposes
 * it. The decode methods load that file the same way Camera does, scaling large images down.
 * Update must be called each frame or the result is never collected.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Device;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Environment;

namespace Hound.Device
{
	/**************************************************************
		カメラダイアログクラス
		
		CameraDialog.Initialize();	    // ライブラリ起動時に初期化
		CameraDialog.Update();	        // 毎フレーム更新
		CameraDialog.Destroy();         // ライブラリ終了時に破棄
 
		bool CameraDialog.Start()		// カメラダイアログの開始
		bool CameraDialog.Stop()		// カメラダイアログの終了（通常は直接使用する必要はない）
 
		Image Camera.DecodeImage()      // 画像をImageクラスにデコードして返す
		Texture2D Camera.DecodeTexture()//  画像をテクスチャにデコードして返す
	 *************************************************************/
	public class CameraDialog
	{
		/// <summary>
		/// 使用可能なカメラ数
		/// </summary>
		public static int Count
		{
			// Zero until Initialize runs.
			get { return m_CamCount; }
		}

		/// <summary>
		/// 使用可能かどうか
		/// </summary>
		public static bool Enable
		{
			get { return m_CamCount > 0; }
		}

		/// <summary>
		/// 稼働中かどうか
		/// </summary>
		public static bool Running
		{
			// Becomes false on the first Update after the dialog finishes, once Stop has disposed
			// it.
			get { return (null != m_Dialog); }
		}

		/// <summary>
		/// ダイアログの終了ステータス
		/// </summary>
		public static CommonDialogResult Result
		{
			get { return m_Result; }
		}

		/// <summary>
		/// カメラから撮影された画像が入っているファイル
		/// </summary>
		public static string PictureFilename
		{
			get { return m_PicFilename; }
		}

		//--------------------------------------------------------------
		/// <summary>
		/// 初期化
		/// </summary>
		public static void Initialize()
		{
			m_CamCount = Sce.PlayStation.Core.Device.Camera.GetNumberOfCameras();
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public static void Destroy()
		{
			// Closes a dialog that is still open, collecting whatever result it holds.
			Stop();
		}

		/// <summary>
		/// 更新
		/// </summary>
		public static void Update()
		{
			if( m_Dialog == null )
				return;

			if( CommonDialogState.Finished == m_Dialog.State  )
			{
				Stop();
			}
		}

		/// <summary>
		/// 写真を撮る
		/// </summary>
		/// <returns>カメラ切り替え処理の成否(成功/失敗)</returns>
		public static bool Start()
		{
			if( !Enable )
			{
				return false;
			}
			else if( m_Dialog != null )
			{
				// Only one dialog may be open at a time.
				return false;
			}

			m_Dialog = new CameraImportDialog();
			m_Dialog.Open();
			// Preset to Canceled with the file name cleared, so values from an earlier dialog do
			// not remain while this one is open.
			m_Result = CommonDialogResult.Canceled;
			m_PicFilename = null;

			return true;
		}

		/// <summary>
		/// Private; returns false when no dialog is open.
		/// </summary>
		static bool Stop()
		{
			if( !Enable )
			{
				return false;
			}
			else if( m_Dialog == null )
			{
				return false;
			}

			m_Result = m_Dialog.Result;
			// On any other result, PictureFilename stays null as Start left it.
			if( m_Result == CommonDialogResult.OK ) {
				m_PicFilename = m_Dialog.Filename;
			}

			m_Dialog.Dispose();
			m_Dialog = null;

			return true;
		}

		/// <summary>
		/// 撮影した写真をImage クラスに変換する
		/// </summary>
		/// <returns>撮影画像</returns>
		static public Image DecodeImage()
		{
			return DecodeImage( 1024 );
		}

		static public Image DecodeImage( int maxlength )
		{
			if (string.IsNullOrEmpty(m_PicFilename))
			{
				return null;
			}

			Image picture = new Image(m_PicFilename);
			int maxsize = System.Math.Max( picture.Size.Width, picture.Size.Height );
			// Same scaling rule as Camera.DecodeImage: only a longer side above maxlength shrinks
			// the decode size.
			if( maxlength < maxsize )
			{
				//  長い辺が指定値よりも長い場合はデコードサイズを指定する。
				float ratio = (float)maxlength / (float)maxsize;
				picture.DecodeSize = new ImageSize( (int)( picture.Size.Width * ratio ), (int)( picture.Size.Height * ratio ) );
			}
			picture.Decode();

			return picture;
		}

		/// <summary>
		/// 撮影した写真をImage クラスに変換する
		/// </summary>
		/// <returns>撮影画像/returns>
		static public Texture2D DecodeTexture()
		{
			return DecodeTexture(1024); // テクスチャが2の乗数サイズ縛りがあるため
		}

		/// <summary>
		/// 撮影した写真をImage クラスに変換する
		/// </summary>
		/// <returns>撮影画像/returns>
		static public Texture2D DecodeTexture( int maxlength )
		{
			Image picture = DecodeImage(maxlength);
			if (null == picture)
			{
				return null;
			}

			Texture2D capturedtexture = null;

			// The Image is disposed after its pixels are copied; the caller owns the texture.
			using (picture)
			{
				capturedtexture = new Texture2D( picture.Size.Width, picture.Size.Height, false, PixelFormat.Rgba );
				capturedtexture.SetPixels( 0, picture.ToBuffer() );
			}

			return capturedtexture;
		}

		//--------------------------------------------------------------
		// 以下プライベート

		static Sce.PlayStation.Core.Device.CameraImportDialog m_Dialog = null;
		/// <summary>
		/// Reads OK until the first dialog is started.
		/// </summary>
		static Sce.PlayStation.Core.Environment.CommonDialogResult m_Result = CommonDialogResult.OK;

		static int m_CamCount = 0;

		static string m_PicFilename = null;
	}
}
