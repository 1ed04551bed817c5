/*
 * Keeps the textures shown in the lab: four avatar parts (wallpaper, desk, small item, kabu), two
 * stamps, and the kabu's two animation frames. Each slot is a TextureEX that remembers the kind
 * and id of the image it holds, so loading the id a slot already holds is skipped. A load fetches
 * an ImageAsset through ModifyResource, disposes the slot's old texture, keeps a clone and hands
 * the asset back to Unload. Resume clears each loaded slot's id so the same kind and id are
 * fetched again. The animation slots are keyed by the kabu slot's id, so they depend on the kabu
 * being loaded first.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core.Graphics;

namespace Calterex
{
	public class LaboResource
	{
		/// <summary>
		/// Each slot starts with id 0 and no texture; id 0 means "nothing loaded" to resume and
		/// kabuanimresume.
		/// </summary>
		public LaboResource()
		{
			avtkabegami = new TextureEX(0);
			avttukue = new TextureEX(1);
			avtkomono = new TextureEX(2);
			avtkabu = new TextureEX(3);
			stphazimari = new TextureEX(4);
			stpowari = new TextureEX(5);
			kabuanim1 = new TextureEX(6);
			kabuanim2 = new TextureEX(7);
		}

		// 初期化
		public void Initialize(object g,GameBase game,ModifyResource modify,int texture_index)
		{
			textureindex = texture_index;
				// Kinds 2, 3 and 4 match Server.ITEMKIND_ICON, ITEMKIND_AVATAR and ITEMKIND_STAMP.
				// Ids 1, 301, 601 and 1, 401 equal Server.FromAvatar1/2/3(0) and FromStamp1/2(0),
				// which is the first entry of each series. The animation slots are not loaded
				// here.
				load(g,game,modify,avtkabegami,3,1);
				load(g,game,modify,avttukue,3,301);
				load(g,game,modify,avtkomono,3,601);
				load(g,game,modify,avtkabu,2,1);
				load(g,game,modify,stphazimari,4,1);
				load(g,game,modify,stpowari,4,401);
		}

		// レジューム
		public void Resume(object g,GameBase game,ModifyResource modify)
		{
			// Only slots with a non-zero id are reloaded.
			resume(g,game,modify,avtkabegami);
			resume(g,game,modify,avttukue);
			resume(g,game,modify,avtkomono);
			resume(g,game,modify,avtkabu);
			resume(g,game,modify,stphazimari);
			resume(g,game,modify,stpowari);

				// Runs after avtkabu has been resumed, because the animation is fetched for
				// avtkabu.id; if that id is 0, nothing is loaded.
				kabuanimresume(g,game,modify,kabuanim1,avtkabu.id,1);
				kabuanimresume(g,game,modify,kabuanim2,avtkabu.id,2);
		}

		// アバターをセット
		public void SetAvatar(object g,GameBase game,ModifyResource modify,int kabegami,int tukue,int komono,int kabu)
		{
			// Each part reloads only if its id differs from the one the slot holds, so passing the
			// current selection costs nothing.
			load(g,game,modify,avtkabegami,3,kabegami);
			load(g,game,modify,avttukue,3,tukue);
			load(g,game,modify,avtkomono,3,komono);
			load(g,game,modify,avtkabu,2,kabu);
		}

		// スタンプ「ハジマリ」をセット
		public void SetStampHazimari(object g,GameBase game,ModifyResource modify,int stamp)
		{
			load(g,game,modify,stphazimari,4,stamp);
		}

		// スタンプ「オワリ」をセット
		public void SetStampOwari(object g,GameBase game,ModifyResource modify,int stamp)
		{
			load(g,game,modify,stpowari,4,stamp);
		}

		// アバター用画像をセット
		public void SetAvatarAnime(object g,GameBase game,ModifyResource modify)
		{
				// Frame 1 is returned as the win pose and frame 2 as the lose pose. Call this
				// after SetAvatar changes the kabu, since each slot only refreshes when its stored
				// id differs from avtkabu.id.
				kabuanimload(g,game,modify,kabuanim1,avtkabu.id,1);
				kabuanimload(g,game,modify,kabuanim2,avtkabu.id,2);
		}

		// アバター：壁紙
		public Texture2D GetAvatarKabegami()
		{
			return avtkabegami.tex;
		}

		// アバター：机
		public Texture2D GetAvatarTukue()
		{
			return avttukue.tex;
		}

		// アバター：小物
		public Texture2D GetAvatarKomono()
		{
			return avtkomono.tex;
		}

		// アバター：カブ
		public Texture2D GetAvatarKabu()
		{
			return avtkabu.tex;
		}

		// スタンプ：ハジマリ
		public Texture2D GetStampHazimari()
		{
			return stphazimari.tex;
		}

		// スタンプ：オワリ
		public Texture2D GetStampOwari()
		{
			return stpowari.tex;
		}

		// アバターアニメ：勝ちポーズ
		public Texture2D GetAvatarAnimeWin()
		{
			return kabuanim1.tex;
		}

		// アバターアニメ：負けポーズ
		public Texture2D GetAvatarAnimeLose()
		{
			return kabuanim2.tex;
		}



		private void load(object g,GameBase game,ModifyResource modify,TextureEX texture,int kind,int id)
		{
			// Only the id is compared, not the kind. If LoadImage returns null, the slot keeps its
			// old texture and id, so a later call with the same id tries again.
			if (texture.id == id) return;
				ImageAsset		img = modify.LoadImage(game,kind,id);
				if (null == img)
				{
					return;
				}

				// リソースを解放
				if(texture.tex != null) {
					// The slot owns its cloned texture and must free the previous one before it is
					// replaced.
					texture.tex.Dispose();
				}
				texture.kind = kind;
				texture.id = id;
				texture.tex = img.CloneTexture();
				// The asset is released once its texture has been cloned; the slot keeps only the
				// clone.
				modify.Unload(game,img);
		}

		private void resume(object g,GameBase game,ModifyResource modify,TextureEX texture)
		{
			// Setting id to 0 defeats the same-id check in load, so it fetches again. For example,
			// a desk slot holding kind 3, id 301 is reset to 0 and then reloaded as load(…,3,301).
			if (texture.id == 0) return;
				int		kind = texture.kind;
				int		id = texture.id;
				texture.id = 0;
				load(g,game,modify,texture,kind,id);
		}


		private void kabuanimload(object g,GameBase game,ModifyResource modify,TextureEX texture,int avtkabuid,int anime)
		{
			// For animation slots, id records which kabu the frames were built for. The same kabu
			// skips the load, and a kabu id of 0 means no kabu is loaded, so nothing is fetched.
			if (texture.id == avtkabuid) return;
			if (avtkabuid == 0) return;
				ImageAsset		img = modify.LoadKabuAnim(game,avtkabuid,anime);
				if (null == img) return;

				// リソースを解放
				if (texture.tex != null) {
					texture.tex.Dispose();
				}
				texture.tex = img.CloneTexture();
				modify.Unload(game,img);
				// The id is written only after a successful load, so a failed fetch leaves the
				// slot free to retry.
				texture.id = avtkabu.id;
		}

		private	void	kabuanimresume(object g,GameBase game,ModifyResource modify,TextureEX texture,int avtkabuid,int anime)
		{
			// A slot that never loaded an animation stays empty on resume.
			if (texture.id == 0) return;
			if (avtkabuid == 0) return;
					texture.id = 0;
					kabuanimload(g,game,modify,texture,avtkabuid,anime);
		}








		/// <summary>
		/// Per-slot record; id 0 with a null tex means empty, and kind is the resource kind passed
		/// to ModifyResource.LoadImage.
		/// </summary>
		private class TextureEX
		{
			public TextureEX(int ofs)
			{
				id = 0;
				kind = 0;
				tex = null;
				this.ofs = ofs;
			}
			public int id;
			public int kind;
			public Texture2D tex;
			public int ofs;
		}

		private int textureindex;

		private TextureEX avtkabegami;			// 壁紙
		private TextureEX avttukue;				// 机
		private TextureEX avtkomono;			// 小物
		private TextureEX avtkabu;				// カブ
		private TextureEX stphazimari;			// スタンプ「ハジマリ」
		private TextureEX stpowari;				// スタンプ「オワリ」
		private TextureEX kabuanim1;			// カブ：勝ち
		private TextureEX kabuanim2;			// カブ：負け

	}
}
