/*
 * Holds a fixed-length index array that Lock creates and Indices returns. Only the 16-bit format
 * with ushort elements is accepted; anything else throws. Unlock does nothing.
 */
using System;

namespace Hound.Graphics
{
    public class IndexBuffer
    {
        private int length;
        private IndexBit format;
        private object indexBuffer;

        public int Length { get { return length; } }
        public Array Indices { get { return (Array)indexBuffer; } }

        public IndexBuffer(int length, IndexBit format)
        {
            this.length = length;
            this.format = format;
        }
        public T[] Lock<T>()
        {
            if (format != IndexBit.Bit16 || typeof(T).FullName != typeof(System.UInt16).FullName)
            {
                throw new Exception();
            }
            // Each Lock replaces any earlier array.
            indexBuffer = new T[length];
            return (T[])indexBuffer;
        }
        public void Unlock()
        {
        }
    }
}
