/*
 * Displays a connecting panel whose busy icon Update spins every frame; it produces no result and
 * stays until its owner destroys it.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace Calterex
{
	//--------------------------------
    // DialogConnecting
    //--------------------------------
	public class DialogConnecting : SceneBase {
		private Panel m_pnlDialog;
		private ImageBox m_bsyIcon;		

		private Vector2 m_bsyPos;
		private Vector2 m_bsySize;

		private int m_time;

		public DialogConnecting(GameBase game) : base(game) {}

		public override void Initialize() {
			base.Initialize();

			m_pnlDialog = PSMUIView(Game().GetLayout(), LocalScreen.Rect(this, 218.0f, 380.0f, 204.0f, 192.0f));

			ImageBox bg = PSMUIImageView(m_pnlDialog, LocalScreen.Rect(this, 0.0f, 0.0f, 204.0f, 192.0f));
			bg.Image = Data().BmpConnect1;
			bg.ImageScaleType = ImageScaleType.Stretch;

			// Stored as an offset from the screen origin so Update can rebuild the icon's
			// transform each frame.
			m_bsyPos = LocalScreen.Point(this, 102.0f, 120.0f) - LocalScreen.Zero(this);
			m_bsySize = LocalScreen.Size(this, 68.0f, 68.0f);
			m_bsyIcon = PSMUIImageView(m_pnlDialog, LocalScreen.Rect(this, 102.0f, 120.0f, 68.0f, 68.0f));
			m_bsyIcon.Image = Data().BmpConnect2;
			m_bsyIcon.ImageScaleType = ImageScaleType.Stretch;
		}
		
		public override void Destroy() {
			Main().GetLayout().RemoveChild(m_pnlDialog);
			m_pnlDialog.Dispose();
			m_pnlDialog = null;
			m_bsyIcon = null;
		}

		public override void Update(int elapsedtime) {
			// Wraps the elapsed time into a 0 to 1000 ms cycle. The angle then runs from 0 to -360
			// degrees over that cycle; for example, 250 ms gives -90 degrees.
			m_time = (int)FMath.Repeat(m_time + elapsedtime, 0, 1000);
			float rad = Lerp(Amount01(m_time, 0, 1000), 0.0f, -360.0f);
			// Read right to left: the icon is shifted by half its size so it turns about its
			// centre, then rotated, then placed. The Y position is measured from the parent's
			// height.
			m_bsyIcon.Transform3D = Matrix4.Translation(m_bsyPos.X, m_bsyIcon.Parent.Height + m_bsyPos.Y, 0) * Matrix4.RotationZ(FMath.Radians(rad - 90)) * Matrix4.Translation(-(m_bsySize.X/2.0f), m_bsySize.Y/2.0f, 0);
		}
	}
}
