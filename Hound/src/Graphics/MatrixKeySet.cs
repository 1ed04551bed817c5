/*
 * Pairs a uint time with a Matrix4 transform, one keyed transform sample.
 */
using Sce.PlayStation.Core;

namespace Hound.Graphics
{
	public class MatrixKeySet
	{
		private uint time;
		public uint Time {
			get { return this.time; }
			set { time = value; }
		}

		private Matrix4 transform;
		public Matrix4 Transform {
			get { return this.transform; }
			set { transform = value; }
		}
	}
}
