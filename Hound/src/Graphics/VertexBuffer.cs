/*
 * Wraps a platform vertex buffer. Hound element types are mapped to platform formats through a
 * static table. Lock hands out a CPU-side array of vertex structs, and Unlock uploads it with one
 * SetVertices call per declared element, passing that element's byte offset and the shared stride
 * so one interleaved array feeds every attribute. Callers fill vertices between Lock and Unlock.
 * The constructor that takes an IndexBuffer also copies its 16-bit indices into the platform
 * buffer.
 */
using System;
using System.Collections.Generic;
using PssGraphics = Sce.PlayStation.Core.Graphics;

namespace Hound.Graphics
{
    public class VertexBuffer: IDisposable
    {
        /// <summary>
        /// Only these four element types are mapped; any other type makes the constructor throw
        /// KeyNotFoundException.
        /// </summary>
        static Dictionary<VertexElementType, PssGraphics.VertexFormat> vertexFormatHash = new Dictionary<VertexElementType,PssGraphics.VertexFormat>(){
            { VertexElementType.Float2, PssGraphics.VertexFormat.Float2 },
            { VertexElementType.Float3, PssGraphics.VertexFormat.Float3 },
            { VertexElementType.Float4, PssGraphics.VertexFormat.Float4 },
            { VertexElementType.UByte4, PssGraphics.VertexFormat.UByte4N },
        };

        private VertexDeclaration vertexDeclaration;
        private int		    stride;
        private int 	    vertexCount;

	    private PssGraphics.VertexBuffer vertexBuffer;
	    /// <summary>
	    /// Created lazily by Lock; its element type is fixed by the first Lock after it was last
	    /// freed.
	    /// </summary>
	    private Object      vertices;

        public PssGraphics.VertexBuffer Buffer { get { return vertexBuffer; } }
        public VertexDeclaration Declaration { get { return vertexDeclaration; } }

        public VertexBuffer(VertexDeclaration vertexDeclaration, int vertexCount, int stride)
        {
            this.vertexDeclaration = vertexDeclaration;
            this.vertexCount = vertexCount;
		    this.stride = stride;
            
            PssGraphics.VertexFormat[] formats = new PssGraphics.VertexFormat[vertexDeclaration.Elements.Length];
            for (int i = 0; i < vertexDeclaration.Elements.Length; ++i)
            {
                formats[i] = vertexFormatHash[vertexDeclaration.Elements[i].Type];
            }

            vertexBuffer = new PssGraphics.VertexBuffer(vertexCount, formats);
        }
	    public VertexBuffer(VertexDeclaration vertexDeclaration, int vertexCount, IndexBuffer indexBuffer, int stride)
        {
            this.vertexDeclaration = vertexDeclaration;
            this.vertexCount = vertexCount;
		    this.stride = stride;
            
            PssGraphics.VertexFormat[] formats = new PssGraphics.VertexFormat[vertexDeclaration.Elements.Length];
            for (int i = 0; i < vertexDeclaration.Elements.Length; ++i)
            {
                formats[i] = vertexFormatHash[vertexDeclaration.Elements[i].Type];
            }

            // The index count is taken from indexBuffer.Length.
            vertexBuffer = new PssGraphics.VertexBuffer(vertexCount, indexBuffer.Length,  formats);
            // The cast needs an array created by Lock<ushort>, which is the only element type
            // IndexBuffer.Lock accepts.
            vertexBuffer.SetIndices((ushort[])indexBuffer.Indices);
        }

	    public virtual void Dispose()
	    {
		    vertexBuffer.Dispose();
	    }

        /// <summary>
        /// Returns the existing array if one is still held, for example after Unlock(false); asking
        /// for a different T then throws InvalidCastException.
        /// </summary>
        public T[] Lock<T>() where T : struct
        {
		    if (vertices == null)
		    {
			    vertices = new T[vertexCount];
		    }
		    return (T[])vertices;
	    }

        public void Unlock(bool free = true)
        {
		    int stream = 0;
            foreach (VertexElement ve in vertexDeclaration.Elements)
            {
			    // Streams are numbered by element order, not by VertexElement.Stream. For
			    // SpriteBatch, stream 0 reads position at byte 0 and stream 1 reads texcoord at
			    // byte 12, both with a 20-byte stride.
			    vertexBuffer.SetVertices(stream, (Array)vertices, ve.Offset, stride);
			    stream++;
            }

		    // Passing false keeps the array, so it can be edited and uploaded again without
		    // refilling.
		    if ( free )
		    {
			    vertices = null;
		    }
	    }
    }
}
