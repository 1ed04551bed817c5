/*
 * Wraps one platform camera in static state for live preview and still capture. Initialize counts
 * cameras and creates device 0, but does not open it. Start opens the device at the chosen preview
 * size and builds a texture matched to that preview. From then on, the FrameChanged handler copies
 * each frame into Buffer and marks it dirty, and Update uploads that buffer to the texture while
 * the device is Active. TakePicture requests a still; the completion handler stores its file name,
 * which DecodeImage and DecodeTexture read. Call Initialize first, Update every frame and Destroy
 * at the end.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Device;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

namespace Hound.Device
{
	/**************************************************************
		カメラクラス
		
		Camera.Initialize();	    // ライブラリ起動時に初期化
		Camera.Update();	        // 毎フレーム更新
		Camera.Destroy();           // ライブラリ終了時に破棄
 
		bool Camera.Start()		    // カメラのプレビュー開始
		bool Camera.Stop()		    // カメラのプレビュー終了
		void Camera.SetDevice()	    // 使用するカメラを切り替える
		void Camera.SetSize()       // 使用する表示サイズ/写真サイズを切り替える
		
		void Camera.TakePicture()	// カメラから写真を取得する
		
		Image Camera.DecodeImage()  // 画像をImageクラスにデコードして返す
		Texture2D Camera.DecodeTexture() //  画像をテクスチャにデコードして返す
	 *************************************************************/

	public class Camera
	{
		/// <summary>
		/// 使用可能なカメラ数
		/// </summary>
		public static int Count
		{
			// Cached by Initialize, so it stays 0 until Initialize runs.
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
			// True in any device state other than Closed or Opened, for example Active.
			get { return IsRunning(); }
		}

		/// <summary>
		/// 現在のデバイスID
		/// </summary>
		public static int DeviceID
		{
			get { return m_CamID; }
		}

		/// <summary>
		/// 現在のプレビューサイズID
		/// </summary>
		public static int PreviewSizeID
		{
			get { return m_CamPrevSizeId; }
		}

		/// <summary>
		/// 現在の写真サイズID
		/// </summary>
		public static int PictureSizeID
		{
			get { return m_PicTakeSizeId; }
		}

		/// <summary>
		/// サポート中のプレビューサイズ一覧
		/// </summary>
		public static System.Collections.Generic.List<CameraSize> SupportedPreviewSizes
		{
			// Queried again on every read for the current m_CamID; SetSize clamps its indices
			// against these counts.
			get { return Sce.PlayStation.Core.Device.Camera.GetCameraInfo(m_CamID).SupportedPreviewSizes; }
		}

		/// <summary>
		/// サポート中の写真サイズ一覧
		/// </summary>
		public static System.Collections.Generic.List<CameraSize> SupportedPictureSizes
		{
			get { return Sce.PlayStation.Core.Device.Camera.GetCameraInfo(m_CamID).SupportedPictureSizes; }
		}

		/// <summary>
		/// カメラ表示テクスチャ
		/// </summary>
		public static Texture2D TargetTexture
		{
			get { return m_RenderTarget; }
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
			if (m_CamCount > 0)
			{
				// Only creates the device object; preview does not begin until Start.
				CreateCamera(0);
			}
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public static void Destroy()
		{
			DeleteCamera();
		}

		/// <summary>
		/// 更新
		/// </summary>
		public static void Update()
		{
			if (null == m_Camera)
				return;

			// Frames are uploaded only while the device is Active.
			if (CameraState.Active == m_Camera.CameraState)
			{
				UpdateRenderTarget();
			}
		}

		/// <summary>
		/// 起動
		/// </summary>
		/// <returns></returns>
		public static bool Start()
		{
			// Returns false instead of throwing when there is no device, the state is Untrusted,
			// or preview is already running.
			if (!(IsSafeState() && (null != m_Camera)))
			{
				return false;
			}
			else if (IsRunning())
			{
				return false;
			}

			m_Camera.Open(m_CamPrevSizeId);
			m_Camera.Start();

			// Must come after Open, because CreateRenderTarget reads the device's current preview
			// size and format.
			CreateRenderTarget();

			// Cleared so DecodeImage returns null until a new picture completes.
			m_PicFilename = null;

			return true;
		}

		/// <summary>
		/// 停止
		/// </summary>
		/// <returns></returns>
		public static bool Stop(bool cleartarget = true)
		{
			if (!(IsSafeState() && (null != m_Camera)))
			{
				return false;
			}
			else if (!IsRunning())
			{
				return false;
			}

			m_Camera.Stop();
			m_Camera.Close();

			// Passing false keeps the texture with the last uploaded preview frame for display
			// after stopping.
			if (cleartarget)
			{
				DeleteRenderTarget();
			}

			return true;
		}

		/// <summary>
		/// 撮像に使用するカメラを切り替える
		/// </summary>
		/// <param name="deviceid"></param>
		public static void SetDevice( int deviceid )
		{
			// Out-of-range ids are pinned to the valid range: with 2 cameras, deviceid 5 becomes
			// 1.
			int id = MathHelper.Clamp(deviceid, 0, (Count - 1));
			if (!IsSafeState() || ( m_CamID == id ) )
			{
				return;
			}

			// Read before CreateCamera, which disposes the old device and stops it if it is
			// Active, so the new device can resume preview.
			bool isrunning = IsRunning();

			// CreateCamera also resets both size ids to 0.
			CreateCamera(id);

			if (isrunning)
			{
				Start();
			}
		}

		/// <summary>
		/// 表示サイズ／写真サイズの切り替え
		/// </summary>
		/// <param name="prevsizeid"></param>
		/// <param name="takesizeid"></param>
		public static void SetSize( int prevsizeid, int takesizeid )
		{
			// For example, a request of 7 with 3 supported preview sizes becomes index 2.
			int  prevsizeindex = MathHelper.Clamp(prevsizeid, 0, (SupportedPreviewSizes.Count - 1));
			int picsizeindex = MathHelper.Clamp(takesizeid, 0, (SupportedPictureSizes.Count - 1));

			// Only a preview size change needs a restart; the picture size is read at the next
			// TakePicture.
			bool isprevsizechaged = (m_CamPrevSizeId != prevsizeindex);
			bool isrunning = IsRunning();

			// 切り替え
			m_CamPrevSizeId = prevsizeindex;
			m_PicTakeSizeId = picsizeindex;

			// プレビューサイズが変更された場合
			// 再起動する必要がある
			if (isprevsizechaged)
			{
				// Stop deletes the texture and Start rebuilds it at the new size; if preview was
				// not running, Stop just returns false.
				Stop();
				if (isrunning)
				{
					Start();
				}
			}
		}

		/// <summary>
		/// 写真を撮る（コールバック版）
		/// </summary>
		static public void TakePicture()
		{
			if (!(IsSafeState() && (null != m_Camera)))
			{
				return;
			}

			try
			{
				// The result arrives later through PictureStateChanged; any exception is dropped
				// here, so PictureFilename keeps its previous value.
				m_Camera.TakePicture(m_PicTakeSizeId);
			}
			catch (System.Exception /*e*/)
			{
			}
		}

		/// <summary>
		/// 撮影した写真をImage クラスに変換する
		/// </summary>
		/// <returns>撮影画像</returns>
		static public Image DecodeImage()
		{
			return DecodeImage( 1024 );
		}

		/// <summary>
		/// 撮影した写真をImage クラスに変換する
		/// </summary>
		/// <returns>撮影画像</returns>
		static public Image DecodeImage( int maxlength )
		{
			if (string.IsNullOrEmpty(m_PicFilename))
			{
				return null;
			}

			Image picture = new Image(m_PicFilename);
			int maxsize = System.Math.Max( picture.Size.Width, picture.Size.Height );
			// Images whose longer side fits are decoded at full size; a 2048x1536 photo with
			// maxlength 1024 gets ratio 0.5 and decodes at 1024x768.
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
			// Null means no picture has completed since the last Start.
			Image picture = DecodeImage(maxlength);
			if (null == picture)
			{
				return null;
			}

			Texture2D capturedtexture = null;

			// The Image is disposed once its pixels are copied; the returned texture belongs to
			// the caller.
			using (picture)
			{
				capturedtexture = new Texture2D( picture.Size.Width, picture.Size.Height, false, PixelFormat.Rgba );
				capturedtexture.SetPixels( 0, picture.ToBuffer() );
			}

			return capturedtexture;
		}

		//--------------------------------------------------------------
		// 以下 プライベート

		static bool IsSafeState()
		{
			// False when there are no cameras, no device, or the device state is Untrusted.
			if( !Enable || (m_Camera == null))
			{
				return false;
			}
			if (m_Camera.CameraState == CameraState.Untrusted)
			{
				return false;
			}

			return true;
		}

		static bool IsRunning()
		{
			if( !Enable || (m_Camera == null))
			{
				return false;
			}
			// Closed and Opened count as idle; every other state counts as running.
			if( m_Camera.CameraState == CameraState.Closed || m_Camera.CameraState == CameraState.Opened )
			{
				return false;
			}

			return true;
		}

		static void CreateCamera( int camid )
		{
			// With no device yet this proceeds; an existing device blocks replacement only when
			// its state is Untrusted.
			if( !Enable || ( null != m_Camera && !IsSafeState() ) )
				return;
	
			// The previous device is released first, so only one device object exists at a time.
			DeleteCamera();

			m_CamID = camid;
			m_CamPrevSizeId = 0;
			m_PicTakeSizeId = 0;

			m_Camera = new Sce.PlayStation.Core.Device.Camera(m_CamID);

			// The frame handler clones each frame into Buffer and sets the dirty flag; both
			// properties take their own locks, since the handler and Update share these fields.
			m_Camera.FrameChanged += delegate(object sender, Sce.PlayStation.Core.Device.Camera.FrameChangedEventArgs e) { Buffer = e.FrameBuffer.Clone() as byte[]; IsDirtyBuffer = true; };
			// The file name is stored only when the picture state reaches Completed.
			m_Camera.PictureStateChanged += delegate(object sender, Sce.PlayStation.Core.Device.Camera.PictureStateChangedEventArgs e) { if(PictureState.Completed == e.PictureState){ m_PicFilename = m_Camera.PictureFilename; } };
		}

		static void DeleteCamera()
		{
			if( null != m_Camera )
			{
				if( CameraState.Active == m_Camera.CameraState )
				{
					// Stop closes the device and deletes the texture before the device is
					// disposed.
					Stop();
				}

				m_Camera.Dispose();
				m_Camera = null;
			}
		}

		static void CreateRenderTarget()
		{
			DeleteRenderTarget();

			int width = m_Camera.CurrentPreviewSize.Width;
			int height = m_Camera.CurrentPreviewSize.Height;

			// With zero width or height no texture is created, so Update uploads nothing.
			if( 0 >= width || 0 >= height )
				return;

			CameraImageFormat format = m_Camera.CurrentPreviewImageFormat;

			m_RenderTarget = new Texture2D( width, height, false, (CameraImageFormat.Yuv420 == format) ? PixelFormat.Rgba : PixelFormat.Rgb565, PixelBufferOption.Renderable );

			// Yuv420 previews use an Rgba texture at 4 bytes per pixel; other formats use Rgb565
			// at 2. For 640x480 that is 1,228,800 or 614,400 bytes.
			int pixelbits = (CameraImageFormat.Yuv420 == format) ? 4 : 2;
			int buffersize = width * height * pixelbits;

			Buffer = new byte[buffersize];

			// Uploads the zero-filled buffer so the texture starts blank until the first frame
			// arrives.
			m_RenderTarget.SetPixels( 0, Buffer );
		}

		static void DeleteRenderTarget()
		{
			if( null != m_RenderTarget )
			{
				m_RenderTarget.Dispose();
				m_RenderTarget = null;
			}
		}

		static void UpdateRenderTarget()
		{
			if( null == m_RenderTarget )
			{
				return;
			}

			// The flag is set by the FrameChanged handler.
			if( !IsDirtyBuffer )
			{
				return;
			}

			m_RenderTarget.SetPixels( 0, Buffer );
		}

		//--------------------------------------------------------------

		static Sce.PlayStation.Core.Device.Camera m_Camera = null;

		static int m_CamCount = 0;
		static int m_CamID = 0;
		/// <summary>
		/// Index into SupportedPreviewSizes; m_PicTakeSizeId indexes SupportedPictureSizes.
		/// </summary>
		static int m_CamPrevSizeId = 0;

		static string m_PicFilename = null;
		static int m_PicTakeSizeId = 0;

		static Texture2D m_RenderTarget = null;

		/// <summary>
		/// Buffer and IsDirtyBuffer each have their own lock object.
		/// </summary>
		static object m_LockObjectForBuffer = new object();
		static byte[] _buffer = null;
		static byte[] Buffer
		{
			get{ lock(m_LockObjectForBuffer){ return _buffer; } }
			set{ lock(m_LockObjectForBuffer){ _buffer = value; } }
		}

		static object m_LockObjectForIsDirtyBuffer = new object();
		static bool _isdirtybuffer = false;
		static bool IsDirtyBuffer
		{
			get{ lock(m_LockObjectForIsDirtyBuffer){ return _isdirtybuffer; } }
			set{ lock(m_LockObjectForIsDirtyBuffer){ _isdirtybuffer = value; } }
		}
	}
}
