using Sce.PlayStation.Core.Graphics;

namespace Hound.Graphics
{
	public partial class GraphicsDevice
	{
		/// <summary>
		/// Maps Hound's primitive type to the SDK's draw mode, and a primitive count to the number of
		/// vertices (or indices) that draws them.
		/// </summary>
		private void CalculatePrimitiveParameter(PrimitiveType primitiveType, int primitiveCount, out DrawMode mode, out int count)
		{
			switch (primitiveType)
			{
			case PrimitiveType.PointList: mode = DrawMode.Points; count = primitiveCount; break;
			case PrimitiveType.LineList: mode = DrawMode.Lines; count = primitiveCount * 2; break;
			case PrimitiveType.LineStrip: mode = DrawMode.LineStrip; count = primitiveCount + 1; break;
			case PrimitiveType.TriangleList: mode = DrawMode.Triangles; count = primitiveCount * 3; break;
			case PrimitiveType.TriangleStrip: mode = DrawMode.TriangleStrip; count = primitiveCount + 2; break;
			default: mode = DrawMode.TriangleFan; count = primitiveCount + 2; break;
			}
		}
	}
}
