/*
 * Holds a glyph atlas texture, line metrics and a two-step glyph lookup: a UTF-16 code unit
 * indexes translatorTable, and the value found there indexes glyphs. MeasureString walks text the
 * same way SpriteBatch draws it, adding offset plus advance per glyph, keeping the widest line,
 * and adding one font height per newline.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using System;
using System.Globalization;

namespace Hound.Graphics
{
    public class SpriteFont
    {
        Texture2D texture;
        uint fileVersion;
        float fontHeight;
        float fontTopPadding;
        float fontBottomPadding;
        float fontYAdvance;
        UInt16 maxGlyph;
        UInt16[] translatorTable;
        UInt32 numGlyphs;
        GlyphAttribute[] glyphs;

        /// <summary>
        /// There is no fallback glyph: code must be a valid index into translatorTable, and the
        /// value stored there must be a valid index into glyphs, or the array access throws
        /// IndexOutOfRangeException.
        /// </summary>
        public GlyphAttribute GetGlyphAttribute(UInt16 code)
        {
            return glyphs[translatorTable[code]];
        }

        public UInt32 FileVersion
        {
            get { return fileVersion; }
            set { fileVersion = value; }
        }
        public float FontHeight
        {
            get { return fontHeight; }
            set { fontHeight = value; }
        }
        public float FontTopPadding
        {
            get { return fontTopPadding; }
            set { fontTopPadding = value; }
        }
        public float FontBottomPadding
        {
            get { return fontBottomPadding; }
            set { fontBottomPadding = value; }
        }
        public float FontYAdvance
        {
            get { return fontYAdvance; }
            set { fontYAdvance = value; }
        }
        public UInt16[] TranslatorTable
        {
            get { return translatorTable; }
            set { translatorTable = value; }
        }
        public GlyphAttribute[] Glyphs
        {
            get { return glyphs; }
            set { glyphs = value; }
        }

        public Texture2D Texture
        {
            get { return texture; }
            set { texture = value; }
        }

        /// <summary>
        /// Height counts only newlines, so single-line text returns Y = 0 and "a\nb" returns one
        /// fontHeight. Width is unscaled: "ab" with offset 1 and advance 8 per glyph gives X = 18.
        /// </summary>
        public Vector2 MeasureString(string text)
        {
            float x = 0;
            Vector2 ret = Vector2.Zero;
            TextElementEnumerator textEletor = StringInfo.GetTextElementEnumerator(text);
            while (textEletor.MoveNext()) 
            {
                if ((string)(textEletor.Current) == "\n")
                {
                    // Each finished line's width is compared here, so the widest line wins.
                    ret.X = FMath.Max(ret.X, x);
                    x = 0;
                    ret.Y += fontHeight;
                    continue;
                }

                byte[] c = System.Text.Encoding.Unicode.GetBytes((string)(textEletor.Current));
                // Reads the first UTF-16 code unit of the text element, matching the lookup used
                // when drawing.
                UInt16 character = BitConverter.ToUInt16(c,0);
                GlyphAttribute attr = GetGlyphAttribute(character);
              
                x += attr.Offset;
                x += attr.Advance;
            }
            // The last line has no trailing newline, so its width is compared after the loop.
            ret.X = FMath.Max(ret.X, x);
            return ret;
        }
    }
}
