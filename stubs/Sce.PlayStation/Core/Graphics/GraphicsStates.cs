// Stand-in for the PlayStation Mobile SDK: render state values of Sce.PlayStation.Core.Graphics.
namespace Sce.PlayStation.Core.Graphics
{
	public struct BlendFunc
	{
		public BlendFuncMode ModeRgb;
		public BlendFuncFactor SrcRgb;
		public BlendFuncFactor DstRgb;

		public BlendFunc( BlendFuncMode mode, BlendFuncFactor src, BlendFuncFactor dst )
		{
			ModeRgb = mode;
			SrcRgb = src;
			DstRgb = dst;
		}
	}

	public struct DepthFunc
	{
		public DepthFuncMode Mode;
		public bool WriteMask;

		public DepthFunc( DepthFuncMode mode, bool writeMask )
		{
			Mode = mode;
			WriteMask = writeMask;
		}
	}

	public struct CullFace
	{
		public CullFaceMode Mode;
		public CullFaceDirection Direction;

		public CullFace( CullFaceMode mode, CullFaceDirection direction )
		{
			Mode = mode;
			Direction = direction;
		}
	}
}
