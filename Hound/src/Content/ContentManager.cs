using System;
using System.Collections.Generic;

namespace Hound.Content
{
	/// <summary>
	/// リソースの読み込み
	/// </summary>
	public class ContentManager : IDisposable
	{
		/// <summary>
		/// リソースのリーダー
		/// </summary>
		protected Dictionary<string, ContentReader> contentReaders = new Dictionary<string, ContentReader>();

		/// <summary>
		/// ロードしたコンテンツ
		/// </summary>
		protected Dictionary<string, Object> loadedContents = new Dictionary<string, Object>();

		/// <summary>
		/// 読み込み先のルートパス
		/// </summary>
		public string Root { get; set; }


		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ContentManager()
		{
			// An empty Root means asset names are used exactly as given.
			this.Root = "";

			// 基本のリーダー
			this.Add(new Texture2DReader());
			// Add ignores a reader whose name is already registered, so these defaults cannot be
			// replaced by a later Add.
			this.Add(new SpriteFontReader());
		}

		/// <summary>
		/// 解放
		/// </summary>
		/// <remarks>
		/// 読み込んだコンテンツのうちIDisposableなものをまとめて開放
		/// </remarks>
		public void Dispose()
		{
			// Disposes the cached objects but leaves them in the dictionary.
			foreach (var loadedContent in this.loadedContents)
			{
				if (loadedContent.Value is IDisposable)
				{ 
					((IDisposable)loadedContent.Value).Dispose();
				}
			}
		}

		/// <summary>
		/// 独自リーダーを登録する
		/// </summary>
		/// <param name="contentReader"></param>
		public void Add(ContentReader contentReader)
		{
			// On a duplicate name the first reader stays registered.
			if (!this.contentReaders.ContainsKey(contentReader.GetName()))
			{
				this.contentReaders.Add(contentReader.GetName(), contentReader);
			}
		}

		/// <summary>
		/// 読み込む
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="assetName"></param>
		/// <returns></returns>
		public T Load<T>(string assetName) where T : class
		{
			if (assetName.IndexOf("../") == 0)
			{
				System.Console.WriteLine(".");
			}

			// ルートを追加
			if (!string.IsNullOrEmpty(this.Root))
			{
				// Joined with no separator, so Root needs its own trailing slash, e.g.
				// "Application/" + "a.png".
				assetName = this.Root + assetName;
			}

			// The reader is found by T's full name, which must equal that reader's GetName().
			var typeName = typeof(T).FullName;

			// ロード実行
			if (this.loadedContents.ContainsKey(assetName))
			{
				// リロードしない
				return (T)this.loadedContents[assetName];
			}
			else if (this.contentReaders.ContainsKey(typeName))
			{
				// The file is closed when the reader returns, so a reader must not keep it.
				using (var file = new File(assetName, System.IO.FileMode.Open))
				{
					// 読み込む
					var r = (T)this.contentReaders[typeName].Read(
						this,
						file
						);

					// The cache key is the rooted path, and a later Load with another T on this
					// key fails the cast.
					this.loadedContents[assetName] = r;

					return r;
				}
			}

			// 想定外のリーダー
			throw new Exception(typeName + "を読み込むためのリーダーが設定されていません");
		}

		/// <summary>
		/// 指定したアセットが読み込み済みか調べる
		/// </summary>
		/// <param name="assetName"></param>
		/// <returns></returns>
		public bool ContainsLoad(string assetName)
		{
			// Looks up the key as given, with no Root prefix, so pass the rooted name.
			return this.loadedContents.ContainsKey(assetName);
		}
	}
}
