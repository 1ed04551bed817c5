/*
 * Draws a full-screen black fill over the scene and changes its alpha according to a mode.
 * FadeOut, FadeIn, Filter, Black and Clear only set the mode. Update applies it and returns to
 * MODE_NONE once the target alpha is reached, so IsActive is true only while an effect is still
 * pending.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

using DaldaDor.Plugins;

namespace Calterex
{
	public class SceneFade : SceneBase
	{
		SpriteBatch		m_SprBatch;
		SpriteFill		m_SprBlack;
		int				m_Mode;

		public SceneFade( GameBase game ) : base( game )
		{
		}

		public override void Initialize()
		{
			m_SprBatch = new SpriteBatch();

			m_SprBlack = new SpriteFill();
			m_SprBlack.Reset(Data().TexBlack);
			m_SprBlack.Dest = new Rectangle( 0, 0, 640, 960 );
			// Starts fully transparent, so the scene underneath stays visible until a mode is set.
			m_SprBlack.Color.ARGB( 0, 0, 0, 0 );

			m_Mode = MODE_NONE;

			AddChild( m_SprBatch ); 
			m_SprBatch.Add( m_SprBlack );
		}

		public override void Destroy()
		{
			RemoveChild( m_SprBatch, true );

			m_SprBatch.Clear();
			m_SprBatch = null;

			m_SprBlack = null;
		}


		/// <summary>
		/// Fades change alpha by 32 per Update call. Fading out from 0 takes 8 calls: 32 × 8 = 256,
		/// clamped to 255. Fading in from 255 also takes 8 calls, since 255 − 256 is clamped to 0.
		/// Filter, Black and Clear set a fixed alpha in a single call.
		/// </summary>
		public override void Update( int elapsedtime )
		{
			if( m_Mode == MODE_NONE ){
				return;
			}

			int	alpha;

			if( m_Mode == MODE_FADEOUT ){
				alpha = Clamp( m_SprBlack.Color.A() + 32, 0, 255 );
				m_SprBlack.Color.A( alpha );
				if( alpha >= 255 ){
					m_Mode = MODE_NONE;
				}

			}else if( m_Mode == MODE_FADEIN ){
				alpha = Clamp( m_SprBlack.Color.A() - 32, 0, 255 );
				m_SprBlack.Color.A( alpha );
				if( alpha <= 0 ){
					m_Mode = MODE_NONE;
				}

			}else if( m_Mode == MODE_FILTER ){
				// 168 is a partial dim, so the scene still shows through.
				m_SprBlack.Color.A(168);
				m_Mode = MODE_NONE;

			}else if( m_Mode == MODE_BLACK ){
				m_SprBlack.Color.A(255);
				m_Mode = MODE_NONE;

			}else if( m_Mode == MODE_CLEAR ){
				m_SprBlack.Color.A(0);
				m_Mode = MODE_NONE;
			}
		}



		///////////////////////////////////////////////////////////////////////////
		public bool IsActive()
		{
			if( m_Mode == MODE_NONE ) return false;

			return true;
		}

		/// <summary>
		/// The fade starts from the current alpha. After Black, for example, the next Update clamps
		/// at 255 at once and finishes.
		/// </summary>
		public void FadeOut()
		{
			m_Mode = MODE_FADEOUT;
		}

		public void FadeIn()
		{
			m_Mode = MODE_FADEIN;
		}

		public void Filter()
		{
			m_Mode = MODE_FILTER;
		}

		public void Black()
		{
			m_Mode = MODE_BLACK;
		}

		public void Clear()
		{
			m_Mode = MODE_CLEAR;
		}



		///////////////////////////////////////////////////////////////////////////
		const int	MODE_NONE       = 0;
		const int	MODE_FADEOUT    = 1;
		const int	MODE_FADEIN     = 2;
		const int	MODE_FILTER     = 3;
		const int	MODE_BLACK      = 4;
		const int	MODE_CLEAR      = 5;
	}
}
