using System.Runtime.InteropServices;
using Sce.PlayStation.Core;

namespace Hound
{
	/// <summary>
	/// RGBA8 colour. It is uploaded as a UByte4N vertex attribute, so it stays 4 bytes laid out R, G, B, A.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct Color
	{
		public byte R;
		public byte G;
		public byte B;
		public byte A;

		public static readonly Color White = new Color(255, 255, 255, 255);
		public static readonly Color Transparent = new Color(0, 0, 0, 0);

		public Color(byte r, byte g, byte b, byte a)
		{
			R = r; G = g; B = b; A = a;
		}

		public Color(int r, int g, int b, int a)
			: this((byte)r, (byte)g, (byte)b, (byte)a)
		{
		}

		/// <summary>Channels from 0.0 to 1.0.</summary>
		public Color(float r, float g, float b, float a)
			: this((byte)(MathHelper.Clamp(r, 0.0f, 1.0f) * 255.0f + 0.5f), (byte)(MathHelper.Clamp(g, 0.0f, 1.0f) * 255.0f + 0.5f),
				(byte)(MathHelper.Clamp(b, 0.0f, 1.0f) * 255.0f + 0.5f), (byte)(MathHelper.Clamp(a, 0.0f, 1.0f) * 255.0f + 0.5f))
		{
		}

		/// <summary>Packed as the bytes lie in memory: R in the lowest byte, A in the highest.</summary>
		public Color(uint packed)
			: this((byte)packed, (byte)(packed >> 8), (byte)(packed >> 16), (byte)(packed >> 24))
		{
		}

		public Vector4 ToVector4()
		{
			return new Vector4(R / 255.0f, G / 255.0f, B / 255.0f, A / 255.0f);
		}
	}
}
