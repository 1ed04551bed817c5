// Stand-in for the PlayStation Mobile SDK: vertex buffer (Sce.PlayStation.Core.Graphics.VertexBuffer).
// Nothing draws: the vertices and indices set on it are checked and not kept.
using System;

namespace Sce.PlayStation.Core.Graphics
{
	public class VertexBuffer : IDisposable
	{
		private readonly int streamCount;
		private readonly int indexCount;

		public VertexBuffer( int vertexCount, params VertexFormat[] formats )
			: this( vertexCount, 0, formats )
		{
		}

		public VertexBuffer( int vertexCount, int indexCount, params VertexFormat[] formats )
		{
			if ( vertexCount < 0 )
			{
				throw new ArgumentOutOfRangeException( nameof( vertexCount ) );
			}
			if ( indexCount < 0 )
			{
				throw new ArgumentOutOfRangeException( nameof( indexCount ) );
			}
			if ( formats == null )
			{
				throw new ArgumentNullException( nameof( formats ) );
			}
			streamCount = formats.Length;
			this.indexCount = indexCount;
		}

		/// <summary>
		/// Sets one stream's data: the array, with the byte offset of the stream's element inside
		/// each array entry and the byte stride between entries (0 for tightly packed).
		/// </summary>
		public void SetVertices( int stream, Array vertices, int offset, int stride )
		{
			if ( vertices == null )
			{
				throw new ArgumentNullException( nameof( vertices ) );
			}
			if ( stream < 0 || stream >= streamCount )
			{
				throw new ArgumentOutOfRangeException( nameof( stream ) );
			}
		}

		/// <summary>
		/// Sets the indices (at most the index count given to the constructor).
		/// </summary>
		public void SetIndices( ushort[] indices )
		{
			if ( indices == null )
			{
				throw new ArgumentNullException( nameof( indices ) );
			}
			if ( indices.Length > indexCount )
			{
				throw new ArgumentOutOfRangeException( nameof( indices ), "More indices than the buffer holds" );
			}
		}

		public void Dispose()
		{
		}
	}
}
