/*
 * Exercises Hound end to end: encryption, content loading, the game loop, sequence managers,
 * coroutines and their background waits, HTTP, save files and storage, the in-app store, localized
 * text, file reading and ranges. Most tests first build their inputs on disk, either as temp files
 * from HoundFiles or under /Documents. They then drive the code by hand, calling Run, Update or
 * Ready in a polling loop capped by a timeout, and assert on the returned values. Shared string
 * lists record lifecycle calls, so the assertions pin the exact order in which managers call
 * Awake, Initialize, Update, Draw and Destroy. Network tests talk to a local EchoServer; the
 * assertions expect its replies to hold the request method, the path and the body.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Hound;
using Hound.Audio;
using Hound.Content;
using Hound.Graphics;
using Hound.Network;
using Hound.Sequence;
using Hound.Storage;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Services;
using Sce.PlayStation.HighLevel.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Hound's loop, sequences, coroutines, loading, network, storage, encryption, store and text.
	/// In the "game" collection: these share process state with the game's tests (the input
	/// script, Encryption.iterationCount, the store, /Documents).
	/// </summary>
	[Collection("game")]
	public class HoundTests
	{
		[Fact]
		public void EncryptStringRoundTripsWithThePassword()
		{
			// The iteration count is static and shared with the game's tests, so it is set here to
			// keep the encrypt and decrypt calls on the same value.
			Encryption.iterationCount = 5;
			string secret = Encryption.EncryptString("uid=12345", "AgEAGe");

			Assert.NotEqual("uid=12345", secret);
			Assert.Equal("uid=12345", Encryption.DecryptString(secret, "AgEAGe"));
		}

		[Fact]
		public void EncryptedBytesComeBackWithTheByteKeyAndMd5MixesInItsKey()
		{
			byte[] data = Encoding.UTF8.GetBytes("save data");
			byte[] key = { 1, 2, 3, 4, 5, 6, 7, 8 };

			// The third argument must match on Decrypt; the round trip passes the same key and
			// count both ways.
			byte[] secret = Encryption.Encrypt(data, key, 10);

			Assert.NotEqual(data, secret);
			Assert.Equal(data, Encryption.Decrypt(secret, key, 10));
			// Pins the digest for one fixed input and key, so any change in how the key is mixed
			// in breaks this assertion.
			Assert.Equal("ac6f5b12a0c76dfa54be86d4a4402c6f", Hound.MD5.Encrypt("abc", "key"));
		}

		[Fact]
		public void ContentManagerLoadsAPngAsATextureOfItsSize()
		{
			string path = Path.Combine(Path.GetTempPath(), "hound-content-test.png");
			System.IO.File.WriteAllBytes(path, Resource.GetBinary("Hound.assets.white.png"));
			var content = new ContentManager();

			var texture = content.Load<Texture2D>(path);

			Assert.Equal(4, texture.Width);
			// A second Load of the same path must return the cached instance rather than decode
			// the file again.
			Assert.Same(texture, content.Load<Texture2D>(path));
		}

		[Fact]
		public void ContentManagerReadsAFontFileAndTheBitmapBesideIt()
		{
			string dir = HoundFiles.TempDir("font");
			System.IO.File.WriteAllBytes(Path.Combine(dir, "font.bmp"), HoundFiles.Bmp(16, 8));
			var font = new MemoryStream();
			// The font file is big-endian and written in order: a leading uint, four float
			// metrics, the highest character code (66), one glyph index per code from 0 to 66, the
			// glyph count and then eight ushorts per glyph.
			font.Write(HoundFiles.BigEndian(1u));
			foreach (float metric in new[] { 12f, 1f, 2f, 14f })
			{
				font.Write(HoundFiles.BigEndian(metric));
			}
			font.Write(HoundFiles.BigEndian((ushort)66));
			for (int code = 0; code <= 66; code++)
			{
				// Only 'A' (65) and 'B' (66) map to real glyphs; every other code points at glyph
				// 0.
				font.Write(HoundFiles.BigEndian((ushort)(code == 'A' ? 1 : code == 'B' ? 2 : 0)));
			}
			font.Write(HoundFiles.BigEndian(3u));
			// Glyph 0 is all zeros, so unmapped codes fall back to it.
			ushort[][] glyphs = { new ushort[8], new ushort[] { 0, 0, 6, 8, 1, 6, 7, 0 }, new ushort[] { 6, 0, 14, 8, 0, 8, 9, 0 } };
			foreach (ushort[] glyph in glyphs)
			{
				foreach (ushort value in glyph)
				{
					font.Write(HoundFiles.BigEndian(value));
				}
			}
			System.IO.File.WriteAllBytes(Path.Combine(dir, "font.fnt"), font.ToArray());
			// The trailing slash lets both font.fnt and the font.bmp beside it resolve under dir.
			var content = new ContentManager { Root = dir + "/" };

			var spriteFont = content.Load<SpriteFont>("font.fnt");

			// FontHeight comes from the first metric and FontYAdvance from the fourth.
			Assert.Equal(12f, spriteFont.FontHeight);
			Assert.Equal(14f, spriteFont.FontYAdvance);
			Assert.Equal(16, spriteFont.Texture.Width);
			// The font's bitmap is cached under its file name, so loading font.bmp directly
			// returns the same texture.
			Assert.Same(spriteFont.Texture, content.Load<Texture2D>("font.bmp"));
			GlyphAttribute b = spriteFont.GetGlyphAttribute('B');
			// U1, U2 and Advance are the first, third and seventh values of glyph 2.
			Assert.Equal(6, b.U1);
			Assert.Equal(14, b.U2);
			Assert.Equal(9, b.Advance);
			// The measured width sums the fifth and seventh values of each glyph: 1 and 7 from
			// 'A', then 0 and 9 from 'B', giving 17.
			Assert.Equal(1 + 7 + 0 + 9, spriteFont.MeasureString("AB").X);
		}

		/// <summary>
		/// Counts the loop's calls so the test can check how often, and in what order, Run drives
		/// Initialize, Update, Draw and Destroy.
		/// </summary>
		private class CountingGame : Game
		{
			public int Updates;
			public int Draws;
			public long Elapsed;
			public bool DeviceInInitialize;
			public bool Destroyed;

			public CountingGame()
			{
				FPS = 60;
				FrameSkip = false;
			}

			public override void Initialize()
			{
				// Records whether the graphics device already exists by the time Initialize runs.
				DeviceInInitialize = GraphicsDevice != null;
			}

			public override void Update(GameTime gameTime)
			{
				// The first frame's elapsed time is skipped, so only updates two to five, four
				// frames in all, add to Elapsed.
				if (++Updates > 1)
				{
					Elapsed += gameTime.Elapsed;
				}
				if (Updates == 5)
				{
					// Exit is called on the fifth update, yet the test expects five draws, so that
					// frame is still drawn.
					Exit();
				}
			}

			public override void Draw(GameTime gameTime)
			{
				Draws++;
			}

			public override void Destroy()
			{
				Destroyed = true;
			}
		}

		[Fact]
		public void GameRunsUpdateAndDrawAtItsFrameRateUntilExit()
		{
			// Clears PSM_SCRIPT so a value left by another test in the collection cannot carry
			// into this run.
			Environment.SetEnvironmentVariable("PSM_SCRIPT", null);
			var game = new CountingGame();

			game.Run();
			game.Dispose();

			Assert.True(game.DeviceInInitialize);
			Assert.Equal(5, game.Updates);
			Assert.Equal(5, game.Draws);
			// Four frames at 60 fps after the first.
			Assert.InRange(game.Elapsed, 60, 2000);
			Assert.True(game.Destroyed);
		}

		/// <summary>
		/// Appends "name.Method" to a shared log for every lifecycle call, so tests can assert the
		/// exact call order.
		/// </summary>
		private class LoggedSequence : Hound.Sequence.Sequence
		{
			private readonly string name;
			private readonly List<string> log;

			public LoggedSequence(string name, List<string> log) : base(null)
			{
				this.name = name;
				this.log = log;
			}

			public override void Awake() { log.Add(name + ".Awake"); }
			/// <summary>
			/// Optional hook run during Initialize, which lets a test start another sequence from
			/// inside a manager's update.
			/// </summary>
			public Action Initialized;

			public override void Initialize() { log.Add(name + ".Initialize"); Initialized?.Invoke(); }
			public override void Destroy() { log.Add(name + ".Destroy"); }
			public override void Update(GameTime gameTime) { log.Add(name + ".Update"); }
			public override void Draw(GameTime gameTime) { log.Add(name + ".Draw"); }
		}

		[Fact]
		public void SequenceManagerSwitchesSequencesOnTheNextUpdate()
		{
			var log = new List<string>();
			var time = new GameTime();
			var manager = new SequenceManager(null);
			manager.Initialize();
			var title = new LoggedSequence("title", log);
			var play = new LoggedSequence("play", log);

			manager.ChangeSequence(title);
			manager.Update(time);
			manager.Draw(time);
			manager.ChangeSequence(play);
			manager.Update(time);
			manager.Draw(time);
			manager.Destroy();

			// On the switch, play wakes before title is destroyed and is initialized only after
			// that destroy, then updated and drawn in the same pass.
			Assert.Equal(new[] { "title.Awake", "title.Initialize", "title.Update", "title.Draw",
				"play.Awake", "title.Destroy", "play.Initialize", "play.Update", "play.Draw", "play.Destroy" }, log);
			// The manager sets itself as the sequence's SequenceManager.
			Assert.Same(manager, play.SequenceManager);
		}

		[Fact]
		public void SequenceMultipleRunsSequencesSideBySideInOrder()
		{
			var log = new List<string>();
			var time = new GameTime();
			var manager = new SequenceMultiple(null);
			manager.Initialize();
			var hud = new LoggedSequence("hud", log);
			var field = new LoggedSequence("field", log);
			var popup = new LoggedSequence("popup", log);
			// Starting popup from inside hud's Initialize checks that a sequence added mid-update
			// is woken at once and still initialized in that same update.
			hud.Initialized = () => manager.StartSequence(popup, 2);

			manager.StartSequence(hud, 1);
			manager.StartSequence(field, 0);
			manager.Update(time);
			manager.StopSequence(field);
			manager.Update(time);

			// Awake runs when a sequence is started and Initialize runs in start order, but
			// updates go by ascending priority: field (0), hud (1), popup (2). A stopped sequence
			// is destroyed on the next Update, before the others update.
			Assert.Equal(new[] { "hud.Awake", "field.Awake", "hud.Initialize", "popup.Awake", "field.Initialize", "popup.Initialize",
				"field.Update", "hud.Update", "popup.Update", "field.Destroy", "hud.Update", "popup.Update" }, log);
			// All three sequences share one type; the lookup returns hud, the first one started.
			Assert.Same(hud, manager.FindSequence(typeof(LoggedSequence)));
		}

		private static IEnumerator Steps(List<string> log)
		{
			log.Add("start");
			// Yielding 2 pauses the coroutine for two more Run calls, so this step resumes only on
			// the fourth Run.
			yield return 2;
			log.Add("after two runs");
			// Resumes once 0.05 seconds have passed, which the test checks through its stopwatch.
			yield return new WaitForSeconds(0.05f);
			log.Add("after the wait");
			// Yielding an IEnumerator runs the child to completion before "end" is logged.
			yield return Child(log);
			log.Add("end");
		}

		private static IEnumerator Child(List<string> log)
		{
			log.Add("child");
			yield return null;
			log.Add("child end");
		}

		/// <summary>
		/// Never finishes, which keeps Works above zero until it is stopped by name.
		/// </summary>
		private static IEnumerator Forever()
		{
			while (true)
			{
				yield return null;
			}
		}

		[Fact]
		public void CoroutineManagerWaitsOnCountsSecondsAndChildren()
		{
			var log = new List<string>();
			var manager = new CoroutineManager();
			manager.StartCoroutine(Steps(log));
			manager.StartCoroutine(Forever());

			for (int i = 0; i < 3; i++)
			{
				manager.Run();
			}
			Assert.Equal(new[] { "start" }, log);
			manager.Run();
			Assert.Equal(new[] { "start", "after two runs" }, log);
			// Stops the coroutine by its iterator method's name; without this, Works never reaches
			// zero and the loop below runs until its five-second cap.
			manager.StopCoroutine("Forever");
			var clock = Stopwatch.StartNew();
			while (manager.Works > 0 && clock.ElapsedMilliseconds < 5000)
			{
				manager.Run();
				Thread.Sleep(5);
			}

			Assert.Equal(new[] { "start", "after two runs", "after the wait", "child", "child end", "end" }, log);
			Assert.Equal(0, manager.Works);
			// Requires at least 40 ms, a margin under the 50 ms wait.
			Assert.True(clock.ElapsedMilliseconds >= 40);
		}

		private class Loaded
		{
			public byte[] Bytes;
			public Texture2D Texture;
			public ImageAsset Image;
			public AudioPlayer Audio;
			public string Reply;
		}

		/// <summary>
		/// Each wait object is yielded and then read; the coroutine resumes only after that
		/// background load or request finishes, so the results are set by then.
		/// </summary>
		private static IEnumerator LoadAll(string dir, string url, Loaded result)
		{
			var load = new WaitForLoad(dir + "/sheet.png");
			yield return load;
			result.Bytes = load.Binary;
			var texture = new WaitForLoadTexture(dir + "/sheet.png", false);
			yield return texture;
			result.Texture = texture.Texture;
			var image = new WaitForLoadImageAsset(dir + "/sheet.png");
			yield return image;
			result.Image = image.Image;
			var audio = new WaitForLoadAudio(dir + "/hit.wav");
			yield return audio;
			result.Audio = audio.Audio;
			var http = new WaitForHttp(url + "ping");
			yield return http;
			result.Reply = http.Result.Text;
		}

		[Fact]
		public void WaitsFinishTheirBackgroundLoadsInACoroutine()
		{
			string dir = HoundFiles.TempDir("waits");
			byte[] png = HoundFiles.Png(8, 4, 10, 20, 30, 255);
			System.IO.File.WriteAllBytes(Path.Combine(dir, "sheet.png"), png);
			System.IO.File.WriteAllBytes(Path.Combine(dir, "hit.wav"), HoundFiles.Wav(500));
			var result = new Loaded();
			var manager = new CoroutineManager();

			// The server is disposed after the loop, so every request must be done within the
			// ten-second cap.
			using (var server = new EchoServer())
			{
				manager.StartCoroutine(LoadAll(dir, server.Url, result));
				var clock = Stopwatch.StartNew();
				while (manager.Works > 0 && clock.ElapsedMilliseconds < 10000)
				{
					manager.Run();
					Thread.Sleep(2);
				}
			}

			Assert.Equal(png, result.Bytes);
			Assert.Equal(8, result.Texture.Width);
			Assert.Equal(4, result.Texture.Height);
			Assert.True(result.Image.Ready);
			Assert.Equal(8, result.Image.Width);
			Assert.Equal(AudioType.Se, result.Audio.Type);
			result.Audio.Play();
			Assert.True(result.Audio.IsPlay());
			// A GET has an empty body, so the echoed reply ends with the path and a trailing
			// space.
			Assert.Equal("GET /ping ", result.Reply);
		}

		[Fact]
		public void HttpGetsWhenPolledAndPostsADictionaryAsJson()
		{
			using (var server = new EchoServer())
			{
				var get = new Http();
				string got = null;
				get.Succeeded += (sender, e) => got = e.Text;
				get.Get(server.Url + "version");
				var clock = Stopwatch.StartNew();
				while (got == null && clock.ElapsedMilliseconds < 10000)
				{
					// Without Update calls this Http never raises Succeeded, so the loop polls
					// until a reply arrives.
					get.Update();
					Thread.Sleep(2);
				}

				// Constructed with true, the test waits on its events alone and never calls
				// Update.
				var post = new Http(true);
				var done = new ManualResetEventSlim();
				string posted = null;
				post.Succeeded += (sender, e) => { posted = e.Text; done.Set(); };
				post.Failed += (sender, e) => done.Set();
				// The dictionary is sent as JSON in insertion order, as the expected echo below
				// shows.
				post.Post(server.Url + "login", new Dictionary<string, object> { { "uid", "42" }, { "name", "Alice" } });
				Assert.True(done.Wait(10000));

				Assert.Equal("GET /version ", got);
				Assert.Equal(Http.State.Success, get.Notify);
				Assert.Equal("POST /login {\"uid\":\"42\",\"name\":\"Alice\"}", posted);
			}

			var refused = new Http(true);
			var failed = new ManualResetEventSlim();
			refused.Failed += (sender, e) => failed.Set();
			// Port 9 on loopback is expected to refuse the connection, which must raise Failed and
			// set Notify to Failed.
			refused.Get("http://127.0.0.1:9/");
			Assert.True(failed.Wait(10000));
			Assert.Equal(Http.State.Failed, refused.Notify);
		}

		[Fact]
		public void SaveDataSaveBinaryAndStorageServiceRoundTripUnderDocuments()
		{
			Assert.NotNull(Host.Root);
			try
			{
				var save = new SaveData("hound-save.txt", "hound-key", 10);
				save.SetInt("score", 1200);
				save.SetString("name", "Alice");
				save.SetBool("sound", false);
				Assert.Equal(SaveResult.Success, save.Save());
				var text = new SaveData("hound-save.txt", "hound-key", 10);
				Assert.Equal(LoadResult.Success, text.Load());
				Assert.Equal(1200, text.GetInt("score", 0));
				Assert.Equal("Alice", text.GetString("name", ""));
				Assert.False(text.GetBool("sound", true));
				// The saved file must not hold the plain value, so the text save is encrypted with
				// the key.
				Assert.DoesNotContain("Alice", System.IO.File.ReadAllText("/Documents/hound-save.txt"));

				var bin = new SaveBinary("hound-save.bin", "hound-key", 10);
				bin.Begin();
				bin.SetInt(77);
				bin.SetFloat(2.5f);
				bin.SetBool(true);
				Assert.Equal(SaveResult.Success, bin.Save());
				// Begin rewinds the cursor, so the same object reads back what it just wrote.
				bin.Begin();
				Assert.Equal(77, bin.GetInt(0));
				var back = new SaveBinary("hound-save.bin", "hound-key", 10);
				Assert.Equal(LoadResult.Success, back.Load());
				back.Begin();
				Assert.Equal(77, back.GetInt(0));
				// Values are read back in the order they were written; each argument is the
				// default returned when no value is left.
				Assert.Equal(2.5f, back.GetFloat(0));
				Assert.True(back.GetBool(false));
				Assert.Equal(LoadResult.NotExist, new SaveBinary("hound-none.bin").Load());

				byte[] data = { 1, 2, 3, 4, 5 };
				Assert.True(StorageService.WriteBinary("hound-store.bin", data));
				Assert.Equal(data, StorageService.ReadBinary("hound-store.bin"));
				Assert.Equal(5, StorageService.FileSize("hound-store.bin"));
				var wrote = new ManualResetEventSlim();
				StorageService.WriteBinaryAsync("hound-async.bin", data, result => wrote.Set());
				Assert.True(wrote.Wait(5000));
				object read = null;
				var readDone = new ManualResetEventSlim();
				StorageService.ReadBinaryAsync("hound-async.bin", result => { read = result; readDone.Set(); });
				Assert.True(readDone.Wait(5000));
				Assert.Equal(data, read);
				Assert.True(StorageService.FileDelete("hound-store.bin"));
				Assert.False(StorageService.FileExists("hound-store.bin"));
				Assert.Null(StorageService.ReadBinary("hound-store.bin"));
			}
			finally
			{
				foreach (string name in new[] { "hound-save.txt", "hound-save.bin", "hound-store.bin", "hound-async.bin" })
				{
					// File.Delete does not throw on a missing file, so cleanup works even when a
					// step above failed early.
					System.IO.File.Delete("/Documents/" + name);
				}
			}
		}

		[Fact]
		public void InAppServiceReadsTheStoreAndConsumesABoughtTicket()
		{
			InAppService.Reset();
			// Starts at a nonzero value so the loop runs; Ready is polled up to ten times until it
			// reports zero left.
			int left = 4;
			for (int i = 0; i < 10 && left > 0; i++)
			{
				left = InAppService.Ready();
			}

			Assert.Equal(0, left);
			Assert.Equal("COIN05", InAppService.GetName("COIN05"));
			Assert.Equal("COIN01", InAppService.GetName(0));
			Assert.Null(InAppService.GetName("NOPE"));
			// Purchase returns true, yet with the dialog flag off the status is FinishCancel and
			// nothing is billed.
			Assert.True(InAppService.Purchase("COIN05"));
			Assert.Equal(InAppStatus.FinishCancel, InAppService.Status());
			Assert.Null(InAppService.Billing());
			InAppPurchaseDialog.TestPurchaseSucceeds = true;
			try
			{
				// Index 1 is COIN05, as the bought SKU confirms.
				Assert.True(InAppService.Purchase(1));
				Assert.Equal(InAppStatus.FinishOK, InAppService.Status());
				Purchase bought = InAppService.Billing();
				Assert.Equal("COIN05", bought.SKU);
				Assert.True(InAppService.Consume(bought));
				Assert.Equal(InAppStatus.FinishOK, InAppService.Status());
				Assert.Null(InAppService.Billing());
			}
			finally
			{
				// The flag is static and shared with the collection, so it is reset even when an
				// assertion fails.
				InAppPurchaseDialog.TestPurchaseSucceeds = false;
			}
		}

		[Fact]
		public void LocalizeTextReadsTheFileOfTheLocaleOrItsLanguage()
		{
			string dir = HoundFiles.TempDir("text");
			// Encoding.Unicode writes UTF-16 with a byte order mark. Lines hold key=value pairs, a
			// blank line is allowed, each "@" is filled by the next argument, and the two
			// characters backslash and n become a newline.
			System.IO.File.WriteAllText(Path.Combine(dir, "text.ja.txt"), "hello=こんにちは\n\nscore=@点 @位\nlines=一\\n二\n", Encoding.Unicode);
			System.IO.File.WriteAllText(Path.Combine(dir, "text.en.txt"), "hello=Hello\nscore=@ points, rank @\n", Encoding.Unicode);

			LocalizeText.Setup(dir + "/text", "ja-JP");

			Assert.Equal("ja", LocalizeText.Locale);
			Assert.Equal("こんにちは", LocalizeText.GetText("hello"));
			Assert.Equal("120点 3位", LocalizeText.GetText("score", 120, 3));
			Assert.Equal("一\n二", LocalizeText.GetText("lines"));
			Assert.Equal("", LocalizeText.GetText("missing"));
			// No text.fr.txt exists, so the locale falls back to "en".
			LocalizeText.Setup(dir + "/text", "fr-FR");
			Assert.Equal("en", LocalizeText.Locale);
			Assert.Equal("Hello", LocalizeText.GetText("hello"));
		}

		[Fact]
		public void HoundFileReadsAFileItOpens()
		{
			string path = Path.Combine(HoundFiles.TempDir("file"), "data.bin");
			System.IO.File.WriteAllBytes(path, new byte[] { 9, 8, 7 });

			byte[] read = new byte[3];
			using (var file = new Hound.File(path, FileMode.Open))
			{
				Assert.Equal(3, file.Length);
				Assert.Equal(3, file.Read(read, 3));
			}

			Assert.Equal(new byte[] { 9, 8, 7 }, read);
			// Opening with FileMode.Create throws NotSupportedException.
			Assert.Throws<NotSupportedException>(() => new Hound.File(path, FileMode.Create));
		}

		[Fact]
		public void RangeMovedByLocationKeepsItsLength()
		{
			var range = new Hound.Range(10, 20);

			// Setting Location moves Min to 5 and shifts Max by the same 5, from 20 to 15, so
			// Length stays 10.
			range.Location = 5;

			Assert.Equal(5f, range.Min);
			Assert.Equal(15f, range.Max);
			Assert.Equal(10f, range.Length);
		}
	}
}
