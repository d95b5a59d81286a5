// Stand-in for Android (Mono.Android/AndroidX/Firebase/Xamarin.Forms.Platform.Android): colours, a recording canvas, paints, gradients and bitmaps.
using System;
using System.Collections.Generic;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public static Color Transparent => new Color(0, 0, 0, 0);
        public static Color Gray => new Color(0x80, 0x80, 0x80, 0xFF);
    }

    public class Canvas
    {
        readonly List<LinearGradient> drawnGradients = new List<LinearGradient>();

        public IReadOnlyList<LinearGradient> DrawnGradients => drawnGradients;

        public void DrawPaint(Paint paint)
        {
            // Nothing is drawn here: only paints whose shader is a LinearGradient are recorded,
            // for DrawnGradients.
            if (paint.Shader is LinearGradient gradient)
            {
                drawnGradients.Add(gradient);
            }
        }
    }

    public class Paint
    {
        public bool Dither { get; set; }

        public Shader Shader { get; private set; }

        public Shader SetShader(Shader shader)
        {
            Shader = shader;
            return shader;
        }
    }

    public class Shader
    {
        public enum TileMode
        {
            Clamp,
            Repeat,
            Mirror,
        }
    }

    public class LinearGradient : Shader
    {
        public LinearGradient(float x0, float y0, float x1, float y1, Color color0, Color color1, TileMode tile)
        {
            X0 = x0;
            Y0 = y0;
            X1 = x1;
            Y1 = y1;
            StartColor = color0;
            EndColor = color1;
            Tile = tile;
        }

        public float X0 { get; }
        public float Y0 { get; }
        public float X1 { get; }
        public float Y1 { get; }
        public Color StartColor { get; }
        public Color EndColor { get; }
        public TileMode Tile { get; }
    }

    public class Bitmap
    {
        internal Bitmap(byte[] bytes)
        {
            Bytes = bytes;
        }

        public byte[] Bytes { get; }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            // Nothing is decoded: the bitmap keeps a copy of the raw bytes and is never null,
            // whereas Android returns null for data it cannot decode.
            byte[] bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);
            return new Bitmap(bytes);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable
    {
    }

    public class GradientDrawable : Drawable
    {
        public Color Color { get; private set; }

        public void SetColor(Color color)
        {
            Color = color;
        }
    }
}
