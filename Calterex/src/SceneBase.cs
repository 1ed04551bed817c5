/*
 * Base class for the game's scenes, giving each one shortcuts to the shared activity, its data,
 * match, message, sound and save objects, plus math, random, touch hit-test, score-digit and
 * UI-widget helpers. The constructor caches the activity and three of its objects. Mode, level and
 * history accessors forward to the activity, so every scene shares that state. Sub-scenes such as
 * fade, background, lab and network are fetched through the scene manager and created on first
 * use. The PSMUI helpers place UI widgets in a Y-flipped space, either with negative heights or
 * with a -90 degree rotation and swapped width and height.
 */
using System;
using System.Linq;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;
using Label = Sce.PlayStation.HighLevel.UI.Label;

namespace Calterex {
	/// <summary>
	/// シーン基本クラス
	/// </summary>
	public abstract class SceneBase: Sce.PlayStation.HighLevel.GameEngine2D.Scene {

		/// <summary>
		/// Filled once in the constructor from the activity; data, match and message are read at
		/// that moment and not refreshed later.
		/// </summary>
		CalterexActivity m_rGameMain;
		CalterexData m_rGameData;
		CalterexMatch m_rGameMatch;
		CalterexMessage m_rGameMessage;
		/// <summary>
		/// Draw order given at construction; InstanceLabo compares it to decide whether an existing
		/// lab scene must be recreated.
		/// </summary>
		int m_Order;

		/// <summary>
		/// ランダム
		/// </summary>
		System.Random random;

		/// <summary>
		/// シーン状態に対応
		/// </summary>
		abstract public void Destroy();
		abstract public void Update(int elapsedtime);

		/// <summary>
		/// 描画順
		/// </summary>
		public int Order() { return m_Order; }
		public void Order(int value) { m_Order = value; }

		/// <summary>
		/// ゲームインスタンス参照
		/// </summary>
		public GameBase Game() { return m_rGameMain; }
		public CalterexActivity Main() { return m_rGameMain; }
		public CalterexData Data() { return m_rGameData; }
		public CalterexMatch Match() { return m_rGameMatch; }
		public CalterexMessage Message() { return m_rGameMessage; }

		/// <summary>
		/// Unlike the cached fields, these are looked up on the activity at every call.
		/// </summary>
		public SceneManager SceneManager() { return m_rGameMain.SceneManager(); }
		public AudioManager<CalterexTypes.Bgm, CalterexTypes.Se> Sound() { return m_rGameMain.Sound(); }
		public SaveData SaveData() { return m_rGameMain.SaveData(); }

		/// <summary>
		/// 動作モード
		/// </summary>
		public int GameMode() { return m_rGameMain.GameMode(); }
		/// <summary>
		/// These getters and setters store nothing here; they forward to the activity, so a value
		/// written in one scene is seen by every other.
		/// </summary>
		public void GameMode(int value) { m_rGameMain.GameMode(value); }

		/// <summary>
		/// ゲームレベル
		/// </summary>
		public int GameLevel() { return m_rGameMain.GameLevel(); }
		public void GameLevel(int value) { m_rGameMain.GameLevel(value); }

		/// <summary>
		/// レベル補正
		/// </summary>
		public int GameHosei() { return m_rGameMain.GameHosei(); }
		public void GameHosei(int value) { m_rGameMain.GameHosei(value); }

		/// <summary>
		/// イベント発生履歴
		/// </summary>
		public int EventHistory() { return m_rGameMain.EventHistory(); }
		public void EventHistory(int value) { m_rGameMain.EventHistory(value); }

		/// <summary>
		/// 初期化
		/// </summary>
		public SceneBase(GameBase game): this(game, 0) {}
		/// <summary>
		/// The cast requires the game passed in to be a CalterexActivity; any other GameBase makes
		/// the cast throw InvalidCastException.
		/// </summary>
		public SceneBase(GameBase game, int order) {

			// ゲームオブジェクト
			m_rGameMain = (CalterexActivity)game;
			m_rGameData = m_rGameMain.Data();
			m_rGameMatch = m_rGameMain.Match();
			m_rGameMessage = m_rGameMain.Message();

			// 描画順
			m_Order = order;

		}
		/// <summary>
		/// Replaces any generator already made lazily by the Random helpers.
		/// </summary>
		public virtual void Initialize() {
			random = new Random();
		}

		/// <summary>
		/// クランプ処理
		/// </summary>
		public int Clamp(int now, int min, int max) {
			if(now < min) return min;
			if(now > max) return max;
			return now;
		}
		public float Clamp(float now, float min, float max) {
			if(now < min) return min;
			if(now > max) return max;
			return now;
		}
		/// <summary>
		/// Amount is not clamped, so values past 1 extrapolate: amount 0.25, start 10, end 30 gives
		/// 10 + 20 * 0.25 = 15, while amount 2 gives 50.
		/// </summary>
		public float Lerp(float amount, float start, float end) {
			float value = (end - start) * amount;
			return start + value;
		}
		/// <summary>
		/// Inverse of Lerp: places lerp between value1 and value2 as a 0 to 1 fraction, e.g. 15
		/// between 10 and 30 gives 5 / 20 = 0.25, with values outside the range pinned to 0 or 1.
		/// </summary>
		public float Amount(float lerp, float value1, float value2) {
			if(lerp < value1) {
				return 0.0f;
			}else if(lerp > value2) {
				return 1.0f;
			}else {
				return (lerp - value1) / (value2 - value1);
			}
		}
		public float Amount01(float lerp, float value1, float value2) {
			return Clamp(Amount(lerp, value1, value2), 0.0f, 1.0f);
		}

		/// <summary>
		/// 乱数
		/// </summary>
		protected int Random() {
			if(random == null) {
				random = new Random();
			}
			// NextDouble is below 1, so the truncated result runs from 0 to 99.
			return (int)(random.NextDouble() * 100);
		}
		public int Random(int range) {
			if(random == null) {
				random = new Random();
			}
			// For a positive range the result runs from 0 to range - 1; a range of 0 always gives
			// 0.
			return (int)(random.NextDouble() * range);
		}
		public float FRandom() {
			if(random == null) {
				random = new Random();
			}
			// Result lies in [0, 1).
			return (float)random.NextDouble();
		}

		/// <summary>
		/// タッチパネルが押された座標
		/// </summary>
		public Vector2 TouchPos() {
			// Converts the first touch from normalized screen coordinates to world space, then
			// into this scene's local space, and negates Y so it matches the flipped Y used by the
			// hit tests and UI helpers.
			var pos = Camera2D.NormalizedToWorld(Input2.Touch00.Pos);
			var lpos = WorldToLocal(pos);
			lpos.Y *= -1;
			return lpos;
		}

		/// <summary>
		/// タッチパネルの状態を取得
		/// </summary>
		public bool IsTouchTrg() {
			// True only on the frame the touch begins, so the hit tests below fire once per tap
			// rather than while held.
			return Input2.Touch00.Press;
		}
		public bool IsTouchFree() {
			// True whenever the first touch is not held down.
			return !Input2.Touch00.Down;
		}

		/// <summary>
		/// スプライトをタッチ（追加）
		/// </summary>
		public bool IsTouchSprite(SpriteObj sprite) {
			return IsTouchSprite(sprite, 0, 0);
		}
		/// <summary>
		/// Treats sprite.Position as the centre of a box of Source size, widened by half of each
		/// extra amount on every side; integer division drops odd remainders, so addwidth 5 adds 2
		/// per side.
		/// </summary>
		public bool IsTouchSprite(SpriteObj sprite, int addwidth, int addheight) {
			if(IsTouchTrg()) {
				var dw = (int)(sprite.Source.Width * 0.5f + (addwidth / 2));
				var dh = (int)(sprite.Source.Height * 0.5f + (addheight / 2));
				var pos = ConvTouchPosition(Input2.Touch00.Pos);
				var spos = sprite.Position;
				if((spos.X - dw <= pos.X) && (pos.X <= spos.X + dw) &&
				   (spos.Y - dh <= pos.Y) && (pos.Y <= spos.Y + dh)) {
					return true;

				}
			}
			return false;
		}

		/// <summary>
		/// エリアのタッチ判定
		/// </summary>
		public bool IsTouchArea(float posX, float posY, int width, int height) {
			if(IsTouchTrg()) {
				// Same centred-box test as IsTouchSprite but with an explicit centre and size;
				// width 41 gives a half-width of 20.
				var dw = width / 2;
				var dh = height / 2;
				var pos = ConvTouchPosition(Input2.Touch00.Pos);
				if((posX - dw <= pos.X) && (pos.X <= posX + dw) &&
				   (posY - dh <= pos.Y) && (pos.Y <= posY + dh)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// スプライトの座標範囲判定
		/// </summary>
		public bool IsInSprite(SpriteObj sprite, int tx, int ty) {
			// Checks a given point instead of the touch, with no press required; tx and ty must
			// already be in the sprite's coordinate space.
			var dw = (int)(sprite.Source.Width * 0.5f);
			var dh = (int)(sprite.Source.Height * 0.5f);
			var spos = sprite.Position;
			if((spos.X - dw <= tx) && (tx <= spos.X + dw) &&
			   (spos.Y - dh <= ty) && (ty <= spos.Y + dh)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// スプライトの原点をセンタリング
		/// </summary>
		public void OriginCentering(SpriteObjEX sprite) {
			// Moves the origin to the source centre and shifts Position by the same amount, so the
			// sprite stays where it was drawn.
			var cx = (int)(sprite.Source.Width * 0.5f);
			var cy = (int)(sprite.Source.Height * 0.5f);
			// Example: width 64, height 32, origin (0,0) gives cx 32, cy 16, ex -32, ey -16, so
			// Position moves by +32 and +16.
			var ex = (int)(sprite.Origin.X - cx);
			var ey = (int)(sprite.Origin.Y - cy);
			sprite.Origin = new Vector2(cx, cy);
			sprite.Position = new Vector2(sprite.Position.X - ex, sprite.Position.Y - ey);
		}

		/// <summary>
		/// スコアの桁数を調べる
		/// </summary>
		public int ScoreDigit(int score) {
			// The do-while counts at least one digit, so 0 gives 1 and 1234 gives 4.
			int digit = 0;
			do {
				digit++;
				score /= 10;
			}while(score > 0);
			return digit;
		}

		/// <summary>
		/// スコアスプライトを桁分作成（予め桁分のスプライトを登録しておくこと）
		/// x, y			: スコアを配置する座標
		/// sprites			: スプライトのライブラリ配列
		/// digit			: スプライトの登録数
		/// score			: スコア値
		/// digits			: 数字スプライトの配列
		/// gap				: 数字間隔
		/// scale			: スケール値
		/// </summary>
		public void BuildScoreSpriteLEFT(int x, int y, SpriteObjEX[] sprites, int digit, int score, SpriteData[] datas, int gap, float scale = 1.0f) {
			BuildScoreSprite(x, y, sprites, digit, score, datas, gap, scale, -1);
		}
		public void BuildScoreSpriteCENTER(int x, int y, SpriteObjEX[] sprites, int digit, int score, SpriteData[] datas, int gap, float scale = 1.0f) {
			BuildScoreSprite(x, y, sprites, digit, score, datas, gap, scale, 0);
		}
		public void BuildScoreSpriteRIGHT(int x, int y, SpriteObjEX[] sprites, int digit, int score, SpriteData[] datas, int gap, float scale = 1.0f) {
			BuildScoreSprite(x, y, sprites, digit, score, datas, gap, scale, 1);
		}

		/// <summary>
		/// スプライトによるスコア表示
		/// </summary>
		private void BuildScoreSprite(int x, int y, SpriteObjEX[] sprites, int digit, int score, SpriteData[] datas, int gap, float scale, int anchor) {

			// スコア値をスプライトに反映
			int dispdigit = 0;
			// Horizontal step between digits is the scaled width of the first digit image plus
			// gap.
			int space = (int)(datas[0].src.Width * scale + gap);
			int now = 0;
			// Fills sprites from the ones place upward, sprites[0] holding the lowest digit. It
			// stops once the value reaches 0, so score 0 still shows one "0". It also stops after
			// digit slots, so with 3 slots, 12345 shows 345.
			while(now < digit) {
				dispdigit++;
				sprites[now].Attach(datas[score % 10]);
				sprites[now].Scale = new Vector2(scale, scale);
				sprites[now].Origin = Vector2.Zero;
				score /= 10;
				now++;
				// dispdigit ends as the number of slots actually used; leftover slots are hidden
				// below.
				if(score <= 0) {
					break;
				}
			}

			// 座標
			int stx = 0;
			// anchor 1 leaves stx at 0, fixing the ones digit at the right end of the field.
			if(anchor == -1) { // 左詰め
				stx = (digit - dispdigit) * space;
			}else if(anchor == 0) { // 中央
				stx = ((digit - dispdigit) * space) / 2;
			}

			// スプライト座標をセット
			int sX,sY;
			for(int i=0; i<digit; i++) {
				if(i < dispdigit) {
					// Slot i is placed at x - stx + space * (digit - 1 - i). Example with digit 5,
					// space 20 and score 42: left gives stx 60, putting the 4 at x and the 2 at x
					// + 20. Center gives stx 30, putting them at x + 30 and x + 50. Right puts
					// them at x + 60 and x + 80.
					sX = x - stx + (space * (digit - 1 - i));
					sY = y;
					sprites[i].Position = new Vector2(sX, sY);
					sprites[i].Visible =  true;
				}else {
					// Hidden rather than detached, so the same sprites can be reused for a longer
					// score later.
					sprites[i].Visible = false;
				}
			}
		}

		/// <summary>
		/// ログイン時間記録
		/// </summary>
		protected void RecordLoginTime() {
			// Stores the current local time in ticks and a limit 24 hours later, since 1000 * 60 *
			// 60 * 24 ms is one day.
			Main().LoginTime(DateTime.Now.Ticks);
			Main().LimitTime(DateTime.Now.AddMilliseconds(1000 * 60 * 60 * 24).Ticks);
		}
		protected bool CheckLoginLimit() {
			// Becomes true once the current time passes the limit set by RecordLoginTime.
			if(DateTime.Now.Ticks > Main().LimitTime()) {
			   return true;
			}
			return false;
		}

		/// <summary>
		/// シーンフェード
		/// </summary>
		protected SceneFade InstanceFade(Object g) {
			// Get-or-create: when no fade sub-scene exists, one is started and then read back from
			// the scene manager; the cast assumes that slot holds a SceneFade.
			SceneBase scene = SceneManager().SubScene(CalterexTypes.SCENE_FADE);
			if(scene == null) {
				SceneManager().CallScene(g, CalterexTypes.SCENE_FADE);
				scene = SceneManager().SubScene(CalterexTypes.SCENE_FADE);
			}
			return (SceneFade)scene;
		}
		protected void CloseFade(Object g) {
			SceneManager().ExitScene(g, CalterexTypes.SCENE_FADE);
		}
		protected void ResetFade(Object g) {
			// Exiting first makes InstanceFade start a fresh fade scene instead of returning the
			// old one.
			CloseFade(g);
			InstanceFade(g);
		}

		/// <summary>
		/// バックグラウンド
		/// </summary>
		protected SceneBackGround InstanceBackGround(Object g) {
			SceneBase scene = SceneManager().SubScene(CalterexTypes.SCENE_TITLEBG);
			if(scene == null) {
				SceneManager().CallScene(g, CalterexTypes.SCENE_TITLEBG);
				scene = SceneManager().SubScene(CalterexTypes.SCENE_TITLEBG);
			}
			return (SceneBackGround)scene;
		}
		protected void CloseBackGround(Object g) {
			SceneManager().ExitScene(g, CalterexTypes.SCENE_TITLEBG);
		}

		/// <summary>
		/// 化学実験室
		/// </summary>
		protected SceneLabo InstanceLabo(Object g) {
			return InstanceLabo(g, -1);
		}
		/// <summary>
		/// Besides get-or-create, a lab scene with a different draw order is exited and started
		/// again, so the returned scene always has the requested order; the default order is -1.
		/// </summary>
		protected SceneLabo InstanceLabo(Object g, int order) {
			SceneBase scene = SceneManager().SubScene(CalterexTypes.SCENE_LABO);
			if(scene == null) {
				SceneManager().CallScene(g, CalterexTypes.SCENE_LABO, order);
				scene = SceneManager().SubScene(CalterexTypes.SCENE_LABO);
			}else {
				// Order is only set in the constructor, so changing it means building a new scene.
				if(scene.Order() != order) {
					SceneManager().ExitScene(g, CalterexTypes.SCENE_LABO);
					SceneManager().CallScene(g, CalterexTypes.SCENE_LABO, order);
					scene = SceneManager().SubScene(CalterexTypes.SCENE_LABO);
				}
			}
			return (SceneLabo)scene;
		}
		protected void CloseLabo(Object g) {
			SceneManager().ExitScene(g, CalterexTypes.SCENE_LABO);
		}
		protected void ResetLabo(Object g) {
			CloseLabo(g);
			// Recreates the lab with order 1 rather than the default -1.
			InstanceLabo(g, 1);
		}

		/// <summary>
		/// ネットワーク接続シーン
		/// </summary>
		protected SceneNetworkConnect InstanceNetworkScene(Object g) {
			SceneBase scene = SceneManager().SubScene(CalterexTypes.SCENE_NETWORK_CONNECT);
			if(scene == null) {
				SceneManager().CallScene(g, CalterexTypes.SCENE_NETWORK_CONNECT);
				scene = SceneManager().SubScene(CalterexTypes.SCENE_NETWORK_CONNECT);
			}
			return (SceneNetworkConnect)scene;
		}
		protected void CloseNetworkScene(Object g) {
			SceneManager().ExitScene(g, CalterexTypes.SCENE_NETWORK_CONNECT);
		}
		protected void SceneConnectError(Object g) {
			// エラーが出たら初期化
			InstanceFade(g).Clear();
			SceneManager().NextScene(CalterexTypes.SCENE_TITLE);
			// Sets the activity's error-return flag after the title scene has been queued.
			Main().IsErrorBack(true);
		}

		/// <summary>
		/// アプリバージョンを取得
		/// </summary>
		protected int AppliVersion() {
			return 0;
		}

		/// <summary>
		/// 広告バナー
		/// </summary>
		protected void InstanceAdBanner(Object g) {
		}
		protected void CloseAdBanner(Object g) {
		}

		/// <summary>
		/// 広告クロスプロモーションを呼び出す
		/// </summary>
		protected void CallAdCrops() {
		}

		/// <summary>
		/// URLを開く
		/// </summary>
		protected void JumpURL(string url) {
			// Builds a browser action for the given address and hands it to Shell.Execute.
			var act = Shell.Action.BrowserAction(url);
			Shell.Execute(ref act);
		}

		/// <summary>
		/// ストアレビューを開く
		/// </summary>
		protected void JumpReview() {
			var act = Shell.Action.BrowserAction("http://p0.dl.playstation.net/p0/psns/psnschk.htm?a=psns%3Abrowse%3Fproduct%3DJM0023-NPPA00151_00-0000000000000000&type=psm");
			Shell.Execute(ref act);
		}


		/// <summary>
		/// アプリ内課金が有効か
		/// </summary>
		protected bool InAppSupported() { return Main().InAppSupported(); }
		/// <summary>
		/// アプリ内課金の準備完了
		/// </summary>
		protected bool InAppReady() {
			// Returns true after calling the activity's InAppReady whenever in-app billing is
			// supported, without checking what that call reports.
			if(Main().InAppSupported()) {
				Main().InAppReady();
				return true;
			}
			return false;
		}
		/// <summary>
		/// アプリ内課金のSKU情報チェック
		/// </summary>
		protected int InAppCheck() {
			// When billing is unsupported each wrapper returns a fixed value without calling the
			// activity: -1 here, false for purchase and consume, null for billing and 0 for
			// status.
			if(Main().InAppSupported()) {
				return Main().InAppCheck();
			}
			return -1;
		}
		/// <summary>
		/// アプリ内課金の購入処理
		/// </summary>
		protected bool InAppPurchase(int skuid) {
			if(Main().InAppSupported()) {
				return Main().InAppPurchase(skuid);
			}
			return false;
		}
		/// <summary>
		/// 登録完了動作
		/// </summary>
		protected Purchase InAppBilling() {
			if(Main().InAppSupported()) {
				return Main().InAppBilling();
			}
			return null;
		}
		/// <summary>
		/// 消費完了動作
		/// </summary>
		protected bool InAppConsume(Purchase purchase) {
			if(Main().InAppSupported()) {
				return Main().InAppConsume(purchase);
			}
			return false;
		}
		/// <summary>
		/// 状態チェック
		/// </summary>
		protected int InAppStatus() {
			if(Main().InAppSupported()) {
				return Main().InAppStatus();
			}
			return 0;
		}

		/// <summary>
		/// パネルを作成
		/// </summary>
		/// <returns>The view.</returns>
		/// <param name="parent">Parent.</param>
		public Panel PSMUIView(ContainerWidget parent) {

			var panel = new Panel();
			panel.Clip = true;
			panel.SetPosition(0, 0);
			panel.SetSize(parent.Width, parent.Height);
			parent.AddChildLast(panel);

			// return
			return panel;
		}

		public Panel PSMUIView(ContainerWidget parent, Rectangle rect) {

			// OpenGLの反転を考慮して子要素を再配置
			Vector2 z = LocalScreen.Zero(this);
			var panel = new Panel();
			panel.Clip = true;
			// Y is parent.Height + (rect.Y - z.Y) + rect.Height with a negative height, so the box
			// is given from its far edge. Example: parent height 544, rect.Y - z.Y = -100, height
			// 50 gives Y 494 and height -50.
			panel.SetPosition(rect.X - z.X, parent.Height + (rect.Y - z.Y) + rect.Height);
			panel.SetSize(rect.Width, -rect.Height);
			parent.AddChildLast(panel);

			// return
			return panel;
		}

		public void PSMUIResize(Widget view, Rectangle rect) {
			// サイズ変更時にOpenGLの反転を考慮して子要素を再配置
			Vector2 z = LocalScreen.Zero(this);
			// Width and height are swapped because, after the -90 degree turn below, the widget's
			// width runs along the screen's vertical.
			view.SetSize(-rect.Height, rect.Width);
			// The rotation applies first and the translation second, so the widget turns about its
			// own origin and then moves to the rect's corner in the flipped space.
			view.Transform3D = Matrix4.Translation(rect.X - z.X, view.Parent.Height + (rect.Y - z.Y), 0f) * Matrix4.RotationZ(FMath.Radians(-90.0f));
		}

		public ImageBox PSMUIImageView(ContainerWidget parent, Rectangle rect) {

			// OpenGLの反転を考慮して子要素を再配置
			Vector2 z = LocalScreen.Zero(this);
			var imageBox = new ImageBox();
			imageBox.SetSize(-rect.Height, rect.Width);
			imageBox.Transform3D = Matrix4.Translation(rect.X - z.X, parent.Height + (rect.Y - z.Y), 0f) * Matrix4.RotationZ(FMath.Radians(-90.0f));
			parent.AddChildLast(imageBox);

			// return
			return imageBox;
		}

		public Label PSMUITextView(ContainerWidget parent) {

			// OpenGLの反転を考慮して子要素を再配置
			Rectangle world = LocalScreen.Rect(this, 0, 0, parent.Width, parent.Height);
			Vector2 z = LocalScreen.Zero(this);
			var text = new Label();
			// Unlike the rect overload, this uses positive swapped sizes and takes its corner from
			// LocalScreen.Rect over the whole parent.
			text.SetSize(parent.Height, parent.Width); // 幅と高さを反転
			text.Transform3D = Matrix4.Translation(world.X - z.X, parent.Height + (world.Y - z.Y), 0f) * Matrix4.RotationZ(FMath.Radians(-90.0f));
			parent.AddChildLast(text);

			// return
			return text;
		}

		public Label PSMUITextView(ContainerWidget parent, Rectangle rect) {

			// OpenGLの反転を考慮して子要素を再配置
			Vector2 z = LocalScreen.Zero(this);
			var text = new Label();
			text.SetSize(-rect.Height, rect.Width);
			text.Transform3D = Matrix4.Translation(rect.X - z.X, parent.Height + (rect.Y - z.Y), 0f) * Matrix4.RotationZ(FMath.Radians(-90.0f));
			parent.AddChildLast(text);

			// return
			return text;
		}

		public EditableText PSMUIEditView(ContainerWidget parent, Rectangle rect) {

			// OpenGLの反転を考慮して子要素を再配置
			Vector2 z = LocalScreen.Zero(this);
			// The subclass exposes setters for PressState and Pressable so the code below can set
			// them on this instance.
			var edit = new UsernameEditableText();
			edit.SetSize(-rect.Height, rect.Width);
			edit.Transform3D = Matrix4.Translation(rect.X - z.X, parent.Height + (rect.Y - z.Y), 0f) * Matrix4.RotationZ(FMath.Radians(-90.0f));
			// The rotated text field is made unpressable; taps come instead from the unrotated
			// transparent button over the same area.
			edit.Pressable = false;
			parent.AddChildLast(edit);

			// 入力ボタン
			var input = new Button();
			input.Style = ButtonStyle.Transparent;
			input.SetPosition(rect.X - z.X, parent.Height + (rect.Y - z.Y) + rect.Height);
			input.SetSize(rect.Width, -rect.Height);
			// The handler captures edit and marks it pressed, which starts editing in the field
			// drawn under the button.
			input.ButtonAction += delegate (object sender, TouchEventArgs e) {
				edit.PressState = PressState.Pressed;
			};
			parent.AddChildLast(input);

			// return
			return edit;
		}

		public Button PSMUIButtonView(ContainerWidget parent, Rectangle rect) {

			// OpenGLの反転を考慮して子要素を再配置
			Vector2 z = LocalScreen.Zero(this);
			var button = new Button();
			button.SetPosition(rect.X - z.X, parent.Height + (rect.Y - z.Y) + rect.Height);
			button.SetSize(rect.Width, -rect.Height);
			parent.AddChildLast(button);

			// return
			return button;
		}

		public ScrollPanel PSMUIScrollView(ContainerWidget parent, Rectangle rect) {

			// OpenGLの反転を考慮して子要素を再配置
			Vector2 z = LocalScreen.Zero(this);
			var scrollpanel = new ScrollPanel();
			scrollpanel.SetPosition(rect.X - z.X, parent.Height + (rect.Y - z.Y) + rect.Height);
			scrollpanel.SetSize(rect.Width, -rect.Height);
			// The content size equals the visible size, so nothing scrolls until the caller
			// enlarges PanelWidth or PanelHeight; only horizontal scrolling is enabled.
			scrollpanel.PanelWidth = scrollpanel.Width;
			scrollpanel.PanelHeight = scrollpanel.Height;
			scrollpanel.ScrollBarVisibility = ScrollBarVisibility.ScrollingVisible;
			scrollpanel.HorizontalScroll = true;
			scrollpanel.VerticalScroll = false;
			parent.AddChildLast(scrollpanel);

			// return
			return scrollpanel;
		}

		public BusyIndicator PSMUIBusyView(ContainerWidget parent, Vector2 pos) {
			var busy = new BusyIndicator(true);
			var length = 48.0f; // アイコンのサイズ
			// Centres the 48-pixel indicator on pos with Y negated; pos (100, -200) gives (76,
			// 176).
			busy.SetPosition(pos.X - (length * 0.5f), -pos.Y - (length * 0.5f));
			parent.AddChildLast(busy);
			return busy;
		}

		public ProgressBar PSMUIProgressBar(ContainerWidget parent, Rectangle rect) {

			// OpenGLの反転を考慮して子要素を再配置
			Vector2 z = LocalScreen.Zero(this);
			var progress = new ProgressBar();
			progress.SetSize(-rect.Height, rect.Width);
			progress.Transform3D = Matrix4.Translation(rect.X - z.X, parent.Height + (rect.Y - z.Y), 0f) * Matrix4.RotationZ(FMath.Radians(-90.0f));
			parent.AddChildLast(progress);

			// return
			return progress;
		}

		public int PSMUIUtilTextHeight(string text, int uiwidth, int fontsize, LineBreak linebreak, float linegap) {
			var label = new Label();
			// The measured height depends on this width, since LineBreak wraps text into more
			// lines when it is narrower.
			label.Width = uiwidth;
			label.LineGap = linegap;
			label.LineBreak = linebreak;
			label.Font.Size = fontsize;
			label.Text = text;
			// The measuring label is never added to a parent and is used only to read TextHeight.
			// The fontsize argument sets the font size used for measuring.
			return (int)label.TextHeight;
		}

		/// <summary>
		/// タッチパネルが押された座標
		/// </summary>
		Vector2 ConvTouchPosition(Vector2 pos) {
			// Same conversion as TouchPos, but for any normalized position passed in.
			var cpos = Camera2D.NormalizedToWorld(pos);
			var lpos = WorldToLocal(cpos);
			lpos.Y *= -1;
			return lpos;
		}

		/// <summary>
		/// ユーザ名入力用
		/// </summary>
		class UsernameEditableText: EditableText {
			/// <summary>
			/// Both properties are redeclared with new and set-only access, so they take effect
			/// only through a reference typed as UsernameEditableText, as in PSMUIEditView.
			/// </summary>
			public new PressState PressState {
				set { base.PressState = value; }
			}

			public new bool Pressable {
				set { base.Pressable = value; }
			}
		}

	}

}
