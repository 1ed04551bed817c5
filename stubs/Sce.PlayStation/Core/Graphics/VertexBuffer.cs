// Stand-in for the PlayStation Mobile SDK: vertex buffer (Sce.PlayStation.Core.Graphics.VertexBuffer).
// It keeps copies of the vertices and indices set on it.
using System;

namespace Sce.PlayStation.Core.Graphics
{
	public class VertexBuffer : IDisposable
	{
		private readonly VertexFormat[] formats;
		private readonly Array[] streamData;
		private readonly int[] streamOffsets;
		private readonly int[] streamStrides;
		private readonly ushort[] indices;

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
			VertexCount = vertexCount;
			IndexCount = indexCount;
			this.formats = (VertexFormat[])formats.Clone();
			streamData = new Array[formats.Length];
			streamOffsets = new int[formats.Length];
			streamStrides = new int[formats.Length];
			indices = new ushort[indexCount];
		}

		public int VertexCount { get; private set; }
		public int IndexCount { get; private set; }

		public int StreamCount
		{
			get { return formats.Length; }
		}

		public VertexFormat GetFormat( int stream )
		{
			return formats[stream];
		}

		/// <summary>
		/// Sets one stream's data: the array is copied, with the byte offset of the stream's element
		/// inside each array entry and the byte stride between entries (0 for tightly packed).
		/// </summary>
		public void SetVertices( int stream, Array vertices, int offset, int stride )
		{
			if ( vertices == null )
			{
				throw new ArgumentNullException( nameof( vertices ) );
			}
			if ( stream < 0 || stream >= formats.Length )
			{
				throw new ArgumentOutOfRangeException( nameof( stream ) );
			}
			streamData[stream] = (Array)vertices.Clone();
			streamOffsets[stream] = offset;
			streamStrides[stream] = stride;
		}

		/// <summary>
		/// Copies the indices (at most IndexCount of them).
		/// </summary>
		public void SetIndices( ushort[] indices )
		{
			if ( indices == null )
			{
				throw new ArgumentNullException( nameof( indices ) );
			}
			if ( indices.Length > this.indices.Length )
			{
				throw new ArgumentOutOfRangeException( nameof( indices ), "More indices than the buffer holds" );
			}
			Array.Copy( indices, this.indices, indices.Length );
		}

		/// <summary>
		/// Stand-in only (not in the SDK): the copy of the data last set on a stream (null when
		/// never set), with its offset and stride.
		/// </summary>
		public Array GetVertices( int stream, out int offset, out int stride )
		{
			offset = streamOffsets[stream];
			stride = streamStrides[stream];
			return streamData[stream];
		}

		/// <summary>
		/// Stand-in only (not in the SDK): a copy of the indices kept.
		/// </summary>
		public ushort[] GetIndices()
		{
			return (ushort[])indices.Clone();
		}

		public void Dispose()
		{
		}
	}
}
