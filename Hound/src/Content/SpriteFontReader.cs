/*
 * Builds a SpriteFont from a big-endian binary file, then loads its glyph texture through the same
 * ContentManager.
 */
using System;
using System.IO;

namespace Hound.Content
{
	public class SpriteFontReader : ContentReader
	{
		public override object Read(ContentManager content, File file) {

			byte[] data = new byte[file.Length];
			file.Read(data, (int)file.Length);
			MemoryStream stream = new MemoryStream(data);

			CompatibleEndianBinaryReader reader = new CompatibleEndianBinaryReader(stream);
			reader.LittleEndian = false;

			Graphics.SpriteFont font = new Graphics.SpriteFont();
			// The layout, in order, is a uint version, four floats for height, top padding, bottom
			// padding and line advance, a ushort count, count plus one ushort translator entries,
			// a uint glyph count, then 16 bytes per glyph.
			font.FileVersion = reader.ReadUInt32();
			font.FontHeight = reader.ReadSingle();
			font.FontTopPadding = reader.ReadSingle();
			font.FontBottomPadding = reader.ReadSingle();
			font.FontYAdvance = reader.ReadSingle();
			ushort tablesize = reader.ReadUInt16();
			// The table holds one more entry than the stored count, e.g. a stored 255 reads 256
			// values.
			font.TranslatorTable = new ushort[tablesize + 1];
			for (int i = 0; i < tablesize + 1; i++) {
				font.TranslatorTable[i] = reader.ReadUInt16();
			}
			uint glyphsize = reader.ReadUInt32();
			font.Glyphs = new Graphics.GlyphAttribute[glyphsize];
			for (uint i = 0; i < glyphsize; i++) {
				font.Glyphs[i].U1 = reader.ReadUInt16();
				font.Glyphs[i].V1 = reader.ReadUInt16();
				font.Glyphs[i].U2 = reader.ReadUInt16();
				font.Glyphs[i].V2 = reader.ReadUInt16();
				font.Glyphs[i].Offset = reader.ReadInt16();
				font.Glyphs[i].Width = reader.ReadInt16();
				font.Glyphs[i].Advance = reader.ReadInt16();
				font.Glyphs[i].Mask = reader.ReadUInt16();
			}


			String texfile = file.Filename;
			// The texture path is the font path made relative to content.Root when it starts with
			// it, with the extension swapped to .bmp. For example, root "Content/" and
			// "Content/font/a.fnt" give "font/a.bmp".
			if (texfile.IndexOf(content.Root) == 0) {
				texfile = texfile.Remove(0, content.Root.Length);
			}
			texfile = Path.ChangeExtension(texfile, ".bmp");

			font.Texture = content.Load<Sce.PlayStation.Core.Graphics.Texture2D>(texfile);
			return font;
		}

		public override string GetName() {
			return typeof(Graphics.SpriteFont).FullName;
		}
	}
}
