/*
 * Holds the vertex buffer for one piece of geometry and draws it through the graphics device. A
 * SetVertices method fills the buffer by copying the caller's array into the locked buffer; Apply
 * then binds it on the device, and the Draw calls render from whatever buffer is bound.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Hound.Graphics
{


	public class Mesh : IDisposable
	{
		private GraphicsDevice graphicsDevice;
		private VertexBuffer vertexBuffer;
		
		public Mesh( GraphicsDevice graphicsDevice )
		{
			this.graphicsDevice = graphicsDevice;
		}

		public virtual void Dispose()
		{
			vertexBuffer.Dispose();
		}
		public void SetVertices< VERTEX >( VertexDeclaration vertexDeclaration, VERTEX[] vertices, int stride ) where VERTEX : struct
		{
			// The buffer is sized to exactly vertices.Length, so each call builds a new buffer for
			// the array it is given.
			vertexBuffer = new VertexBuffer(
				vertexDeclaration,
				vertices.Length,
				stride
			);
			VERTEX[] dstVertex = vertexBuffer.Lock< VERTEX >();
			for ( int i = 0; i < vertices.Length; ++i )
			{
				dstVertex[ i ] = vertices[ i ];
			}
			vertexBuffer.Unlock( true );
		}
		public void SetVerticesAndIndices< VERTEX, INDEX >( VertexDeclaration vertexDeclaration, VERTEX[] vertices, int stride, INDEX[] indices, IndexBit indexBit ) where VERTEX : struct where INDEX : struct
		{
			// The index buffer is built and filled first because the vertex buffer is constructed
			// around it; afterward the Mesh keeps no separate reference to it.
			IndexBuffer indexBuffer = new IndexBuffer( indices.Length, indexBit );
			INDEX[] dstIndices = indexBuffer.Lock<INDEX>();
			for ( int i = 0; i < indices.Length; ++i )
			{
				dstIndices[ i ] = indices[ i ];
			}
			indexBuffer.Unlock();

			vertexBuffer = new VertexBuffer(
				vertexDeclaration,
				vertices.Length,
				indexBuffer,
				stride
			);
			VERTEX[] dstVertex = vertexBuffer.Lock< VERTEX >();
			for ( int i = 0; i < vertices.Length; ++i )
			{
				dstVertex[ i ] = vertices[ i ];
			}
			vertexBuffer.Unlock( true );
		}
		public void ResetVertices<VERTEX>( VERTEX[] vertices )
		{
		}
		public void Apply()
		{
			graphicsDevice.SetVertexBuffer( vertexBuffer );
		}
		public void DrawPrimitive( PrimitiveType primitiveType, int primitiveCount )
		{
			graphicsDevice.DrawPrimitive( primitiveType, primitiveCount );
		}
		public void DrawIndexedPrimitive( PrimitiveType primitiveType, int first, int primitiveCount )
		{
			graphicsDevice.DrawIndexedPrimitive( primitiveType, first, primitiveCount );
		}
	}
}
