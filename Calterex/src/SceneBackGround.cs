/*
 * Draws the game's backdrop: a full-screen wallpaper fill plus one effect sprite that now and then
 * pops up at a random place, grows and fades out. Initialize loads the wallpaper texture, builds
 * both sprites and puts them in one SpriteBatch attached to the scene. Update counts m_Timer down
 * by the elapsed time and, when it runs out, restarts the effect and sets a new random delay.
 * Destroy detaches and clears the batch before unloading the texture.
 */
using System;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core.Environment;

namespace Calterex
{
    public class SceneBackGround : SceneBase
    {
        private SpriteBatch m_SprBatch;
        private SpriteFill m_SprBack;
        private SpriteObj m_SprEffect;
        private float m_ScaleSpd;
        private int m_Timer;

        public SceneBackGround(GameBase game) : base(game, -2)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            // Must run before the Reset calls below, because it fills Data().TexWallpaper.
            dataload();

            // スプライトバッチ
            m_SprBatch = new SpriteBatch();
            // 背景スプライト
            m_SprBack = new SpriteFill();
            m_SprEffect = new SpriteObj();

            m_SprBack.Reset(Data().TexWallpaper);
            m_SprBack.Dest = new Rectangle(0, 0, 640, 960);

            m_SprEffect.Reset(Data().TexWalleffect);
            m_SprEffect.Visible = false;
            m_SprEffect.Blend = 1;
            m_ScaleSpd = 1.0f;
            // The first effect waits a random 0 to 1000 timer units rather than a fixed delay.
            m_Timer = (int)(FRandom()*1000.0f);

            // 登録
            AddChild(m_SprBatch);
            m_SprBatch.Add(m_SprBack);
            m_SprBatch.Add(m_SprEffect);
        }

        /// <summary>
        /// 後始末
        /// </summary>
        public override void Destroy()
        {
            // 削除
            RemoveChild(m_SprBatch, true);
            m_SprBatch.Clear();
            m_SprBatch = null;
            m_SprBack = null;
            m_SprEffect = null;

            datarelease();
        }

        // 更新
        public override void Update(int elapsedtime)
        {
            m_Timer -= elapsedtime;
            if(m_Timer < 0) {
                // Each later delay is 1000 plus up to 2000 more, so from 1000 to 3000.
                m_Timer = 1000 + (int)(FRandom() * 2000.0f);
                m_SprEffect.Visible = true;
                // Starting alpha is 128 plus up to 127, so the effect begins at least half opaque.
                m_SprEffect.Color.A(128 + (int)(FRandom() * 127.0f));
                // Scale starts at zero, so the effect grows out from a point.
                m_SprEffect.Scale = new Vector2(0,0);
                m_SprEffect.Position = new Vector2(FRandom() * 640.0f, FRandom() * 960.0f);
                m_ScaleSpd = (0.01f + FRandom() * 0.19f);
            }
            if(m_SprEffect.Visible) {
                // Growth per update is the m_ScaleSpd picked at restart, from 0.01 up to 0.2.
                m_SprEffect.Scale += new Vector2(m_ScaleSpd, m_ScaleSpd);
                // Alpha falls 8 per update and is held at 0 or above; starting from 255 the effect
                // hides after 32 updates.
                int A = Math.Max(0, m_SprEffect.Color.A() - 8);
                m_SprEffect.Color.A(A);
                if(A <= 0) {
                    m_SprEffect.Visible = false;
                }
            }
        }

        //データ読み込み
        void dataload()
        {
            Data().TexWallpaper = TextureLoader.Load((object)null, Game(), "wallpaper.png");
        }

        //データ破棄
        void datarelease()
        {
            TextureLoader.Unload(null, Data().TexWallpaper);
            Data().TexWallpaper = null;
        }

    }

}
