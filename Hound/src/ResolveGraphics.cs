/*
 * Static helpers that turn encoded image bytes, text or the current framebuffer into an ImageAsset
 * or a Texture2D. Each path decodes or draws into a temporary Image and may scale it, crop it,
 * premultiply it or fill its background in RGBA bytes. The helpers then copy the result into the
 * returned object and dispose the Image. The Imaging variants wrap the Image in an ImageAsset. The
 * Rendering variants allocate an RGBA texture without mipmaps and upload the bytes with SetPixels
 * at level 0. The framebuffer helpers share FramebufferPicture and return null when the
 * framebuffer is not RGBA.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.UI;

namespace Hound
{
public static class ResolveGraphics
{
    #region Image_Region_File

    /// <summary>
    /// 指定の画像ファイルのデータからイメージデータを生成する。
    /// </summary>
    /// <param name="fileimage">画像ファイルから読み込んだバイナリデータ</param>
    /// <param name="scaleX">x軸倍率</param>
    /// <param name="scaleY">y軸倍率</param>
    /// <returns>画像イメージ</returns>
    public static ImageAsset ScaledImaging(byte[] fileimage, float scaleX, float scaleY)
    {
        Image image = new Image(fileimage);
        
        // The source size is read before decoding and multiplied by the factors; the cast
        // truncates, so a 200x100 file at 0.5 and 1.5 gives 100x150.
        int width  = (int)(image.Size.Width  * scaleX);
        int height = (int)(image.Size.Height * scaleY);
        
        // Setting DecodeSize before Decode makes the decoder produce pixels at the scaled size.
        image.DecodeSize = new ImageSize(width, height);
        image.Decode();
        
        ImageAsset asset = new ImageAsset(image);
        
        image.Dispose();
        
        return asset;
    }
    
    /// <summary>
    /// 指定の画像ファイルのデータからテクスチャデータを生成する。
    /// </summary>
    /// <param name="fileimage">画像ファイルから読み込んだバイナリデータ</param>
    /// <param name="scaleX">x軸倍率</param>
    /// <param name="scaleY">y軸倍率</param>
    /// <returns>画像テクスチャ</returns>
    public static Texture2D ScaledRendering(byte[] fileimage, float scaleX, float scaleY)
    {
        Image image = new Image(fileimage);
        
        int width  = (int)(image.Size.Width  * scaleX);
        int height = (int)(image.Size.Height * scaleY);
        
        image.DecodeSize = new ImageSize(width, height);
        image.Decode();
        
        // The texture uses the same scaled width and height, so the decoded buffer fills it
        // exactly.
        Texture2D rendering = new Texture2D(width, height, false, PixelFormat.Rgba);
        
        rendering.SetPixels(0, image.ToBuffer());
        
        image.Dispose();
        
        return rendering;
    }

    /// <summary>
    /// 指定の画像ファイルのデータからクリッピングしたイメージデータを生成する。
    /// </summary>
    /// <param name="fileimage">画像ファイルから読み込んだバイナリデータ</param>
    /// <param name="rect">クリッピング範囲</param>
    /// <returns>画像イメージ</returns>
    public static ImageAsset ClippedImaging(byte[] fileimage, Rectangle rect)
    {
        Image image = new Image(fileimage);
        image.Decode();
        
        // A transparent RGBA canvas of the clip size; fractional rect sizes are truncated, and any
        // part of rect outside the source stays transparent.
        Image crop = new Image(ImageMode.Rgba, new ImageSize((int)rect.Width, (int)rect.Height), new ImageColor(0, 0, 0, 0));
        
        // Drawing the whole source at minus the rect origin moves the wanted region to the canvas
        // origin; rect (32,16,64,64) draws at (-32,-16), so source pixel (32,16) lands at (0,0)
        // and the rest falls outside the 64x64 canvas.
        crop.DrawImage(image, new ImagePosition((int)(rect.X * -1), (int)(rect.Y * -1)));
        
        image.Dispose();
        
        ImageAsset asset = new ImageAsset(crop);
        
        crop.Dispose();
        
        return asset;
    }
    
    /// <summary>
    /// 指定の画像ファイルのデータからクリッピングしたテクスチャデータを生成する。
    /// </summary>
    /// <param name="fileimage">画像ファイルから読み込んだバイナリデータ</param>
    /// <param name="rect">クリッピング範囲</param>
    /// <returns>画像テクスチャ</returns>
    public static Texture2D ClippedRendering(byte[] fileimage, Rectangle rect)
    {
        Image image = new Image(fileimage);
        image.Decode();
        
        Image crop = new Image(ImageMode.Rgba, new ImageSize((int)rect.Width, (int)rect.Height), new ImageColor(0, 0, 0, 0));
        
        crop.DrawImage(image, new ImagePosition((int)(rect.X * -1), (int)(rect.Y * -1)));
        
        image.Dispose();
        
        // The texture size comes from crop, which already holds the truncated rect size.
        Texture2D rendering = new Texture2D(crop.Size.Width, crop.Size.Height, false, PixelFormat.Rgba);
        
        rendering.SetPixels(0, crop.ToBuffer());
        
        crop.Dispose();
        
        return rendering;
    }
    #endregion

    #region Texture_Region
    
    /// <summary>
    /// 指定の画像ファイルのデータから単一色のテクスチャのアルファ値の乗算を行ったテクスチャを生成する。
    /// </summary>
    /// <param name="fileimage">画像ファイルから読み込んだバイナリデータ</param>
    /// <returns>乗算済みテクスチャ</returns>
    public static Texture2D PremultipliedRendering(byte[] fileimage)
    {
        Image image = new Image(fileimage);
        image.Decode();
        
        byte[] buffer = image.ToBuffer();
        // The buffer is RGBA with four bytes per pixel and alpha at offset 3.
        for(int i=0; i<buffer.Length; i+=4) {
            // Each color channel is scaled by alpha/255 and truncated, so (200,100,50,128) becomes
            // (100,50,25,128); alpha itself is left unchanged.
            if(buffer[i+3]>0) {
                Color c = new Color(buffer[i], buffer[i+1], buffer[i+2], buffer[i+3]);
                buffer[i]   = (byte)(c.R*(c.A/255.0f));
                buffer[i+1] = (byte)(c.G*(c.A/255.0f));
                buffer[i+2] = (byte)(c.B*(c.A/255.0f));
            } else {
                buffer[i]   = 0;
                buffer[i+1] = 0;
                buffer[i+2] = 0;
            }
        }
        
        Texture2D rendering = new Texture2D(image.Size.Width, image.Size.Height, false, PixelFormat.Rgba);
        
        rendering.SetPixels(0, buffer);
        
        image.Dispose();
        
        return rendering;
    }
    
    /// <summary>
    /// 指定の文字列とフォント情報をもとに文字列テクスチャを生成する。
    /// </summary>
    /// <param name="font">フォント情報</param>
    /// <param name="text">文字列</param>
    /// <param name="fontcolor">文字色</param>
    /// <returns>文字列テクスチャ</returns>
    public static Texture2D FontRendering(Font font, string text, Color fontcolor)
    {
        return FontRendering(font, text, fontcolor, Color.Transparent, Anchor.LeftTop);
    }
    
    /// <summary>
    /// 指定の文字列とフォント情報をもとに文字列テクスチャを生成する。
    /// </summary>
    /// <param name="font">フォント情報</param>
    /// <param name="text">文字列</param>
    /// <param name="fontcolor">文字色</param>
    /// <param name="anchor">文字列の配置位置</param>
    /// <returns>文字列テクスチャ</returns>
    public static Texture2D FontRendering(Font font, string text, Color fontcolor, Anchor anchor)
    {
        return FontRendering(font, text, fontcolor, Color.Transparent, anchor);
    }
    
    /// <summary>
    /// 指定の文字列とフォント情報をもとに背景付の文字列テクスチャを生成する。
    /// </summary>
    /// <param name="font">フォント情報</param>
    /// <param name="text">文字列</param>
    /// <param name="fontcolor">文字色</param>
    /// <param name="backgroundcolor">背景色</param>
    /// <param name="anchor">文字列の配置位置</param>
    /// <returns>文字列テクスチャ</returns>
    public static Texture2D FontRendering(Font font, string text, Color fontcolor, Color backgroundcolor, Anchor anchor)
    {
        // Each '\n'-separated line is measured and drawn on its own; an empty text still yields
        // one empty line.
        string[] strings = text.Split('\n');
        
        int width  = 0;
        int height = 0;
        
        for(int i=0; i<strings.Length; i++) {
            width  = Math.Max(width, font.GetTextWidth(strings[i],0,strings[i].Length));
            // Width is the widest line, and height adds one Metrics.Height per line, so two lines
            // at a line height of 20 give 40.
            height = Math.Max(height, height+font.Metrics.Height);
        }
        
        Image image = new Image(ImageMode.Rgba, new ImageSize(width, height), new ImageColor(0, 0, 0, 0));
        
        for(int i=0; i<strings.Length; i++) {
            int x = 0;
            int y = 0 + (i*font.Metrics.Height);
            // Only the horizontal part of the anchor is used; the Top, Middle and Bottom variants
            // stack lines the same way, starting from y 0.
            switch(anchor) {
            case Anchor.LeftTop:
            case Anchor.LeftMiddle:
            case Anchor.LeftBottom:
                x = 0;
                break;
            case Anchor.CenterTop:
            case Anchor.CenterMiddle:
            case Anchor.CenterBottom:
                // Centering uses integer halves, so a canvas of 101 and a line of 50 give x = 50 -
                // 25 = 25.
                x = width/2 - font.GetTextWidth(strings[i],0,strings[i].Length)/2;
                break;
            case Anchor.RightTop:
            case Anchor.RightMiddle:
            case Anchor.RightBottom:
                // The line's end meets the right edge, and the widest line gets x 0.
                x = width - font.GetTextWidth(strings[i],0,strings[i].Length);
                break;
            }
            image.DrawText(strings[i], 
                           new ImageColor((int)fontcolor.R,(int)fontcolor.G,(int)fontcolor.B,(int)fontcolor.A),font, 
                           new ImagePosition(x, y));
        }
        
        byte[] buffer = image.ToBuffer();
        // The background pass runs only when the background alpha is above 0; otherwise the text
        // stays on a transparent canvas.
        if(backgroundcolor.A>0) {
            for(int i=0; i<buffer.Length; i+=4) {
                // Text pixels are blended over the background by their own alpha and keep the
                // larger alpha; text R 255 at A 128 over background R 0 gives (255*128+0*127)/255
                // = 128.
                if(buffer[i+3]>0) {
                    Color c = new Color(buffer[i], buffer[i+1], buffer[i+2], buffer[i+3]);
                    buffer[i]   = (byte)((c.R*c.A+backgroundcolor.R*(255-c.A))/255);
                    buffer[i+1] = (byte)((c.G*c.A+backgroundcolor.G*(255-c.A))/255);
                    buffer[i+2] = (byte)((c.B*c.A+backgroundcolor.B*(255-c.A))/255);
                    buffer[i+3] = Math.Max(c.A,backgroundcolor.A);
                } else {
                    // Empty pixels take the background color unchanged.
                    buffer[i]   = backgroundcolor.R;
                    buffer[i+1] = backgroundcolor.G;
                    buffer[i+2] = backgroundcolor.B;
                    buffer[i+3] = backgroundcolor.A;
                }
            }
        }
        
        Texture2D rendering = new Texture2D(width, height, false, PixelFormat.Rgba);
        
        rendering.SetPixels(0, buffer);
        
        image.Dispose();
        
        return rendering;
    }
    #endregion
    
    #region Frame_Buffer
    /// <summary>
    /// Returns an Image that the caller must dispose, which both wrappers below do, or null for a
    /// non-RGBA framebuffer.
    /// </summary>
    public static Image FramebufferPicture(GraphicsContext context, int x, int y, int width, int height)
    {
        PixelFormat pixel = context.GetFrameBuffer().ColorFormat;
        if(pixel==PixelFormat.Rgba) {
            // The caller picks the rectangle, and the buffer holds width*height RGBA pixels, so a
            // 64x32 read needs 8192 bytes.
            byte[] raw = new byte[width*height*4];
            context.ReadPixels(raw, PixelFormat.Rgba, x, y, width, height);
            return new Image(ImageMode.Rgba, new ImageSize(width, height), raw);
        }
        return null;
    }
    
    /// <summary>
    /// 現在のフレームバッファの読み込んだ内容からイメージデータを生成する。
    /// </summary>
    /// <param name="context">現在のフレームバッファ</param>
    /// <returns>画像イメージ</returns>
    /// <param name='x'>
    /// フレームバッファのx座標
    /// </param>
    /// <param name='y'>
    /// フレームバッファのy座標
    /// </param>
    /// <param name='width'>
    /// フレームバッファの幅
    /// </param>
    /// <param name='height'>
    /// フレームバッファの高さ
    /// </param>
    public static ImageAsset FramebufferImaging(GraphicsContext context, int x, int y, int width, int height)
    {
        Image image = FramebufferPicture(context, x, y, width, height);
        if(image!=null) {
            ImageAsset asset = new ImageAsset(image);
            image.Dispose();
            return asset;
        }
        return null;
    }
    
    /// <summary>
    /// 現在のフレームバッファの読み込んだ内容からテクスチャデータを生成する。
    /// </summary>
    /// <param name="context">現在のフレームバッファ</param>
    /// <returns>画像テクスチャ</returns>
    /// <param name='x'>
    /// フレームバッファのx座標
    /// </param>
    /// <param name='y'>
    /// フレームバッファのy座標
    /// </param>
    /// <param name='width'>
    /// フレームバッファの幅
    /// </param>
    /// <param name='height'>
    /// フレームバッファの高さ
    /// </param>
    public static Texture2D FramebufferRendering(GraphicsContext context, int x, int y, int width, int height)
    {
        Image image = FramebufferPicture(context, x, y, width, height);
        if(image!=null) {
            // The texture uses the requested size, so the width*height*4 buffer read back fills it
            // exactly.
            Texture2D rendering = new Texture2D(width, height, false, PixelFormat.Rgba);
            rendering.SetPixels(0, image.ToBuffer());
            image.Dispose();
            return rendering;
        }
        return null;
    }
    #endregion
}
}
