/*
 * Describes a vertex layout as an array of elements, each giving a stream, a byte offset within
 * one vertex, a data type, a usage and a usage index. VertexBuffer reads Type to choose formats
 * and Offset to upload each attribute.
 */
using System;

namespace Hound.Graphics
{
    public class VertexDeclaration
    {
        VertexElement[] elements;

        public VertexElement[] Elements { get { return elements; } }

        public VertexDeclaration(params VertexElement[] elements)
        {
            this.elements = elements;
        }
    }

    public struct VertexElement
    {
	    public short		Stream;
	    /// <summary>
	    /// Offset is measured in bytes from the start of each vertex; for example, 12 places a
	    /// field after three floats.
	    /// </summary>
	    public short		Offset;
        public VertexElementType Type;
        public VertexElementUsage Usage;
	    public byte			UsageIndex;

        public VertexElement(short stream, short offset, VertexElementType type, VertexElementUsage usage, byte usageIndex)
        {
            this.Stream = stream;
            this.Offset = offset;
		    this.Type = type;
		    this.Usage = usage;
		    this.UsageIndex = usageIndex;
        }
    }
}
