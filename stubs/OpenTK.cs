// Stand-in for the plain (non-GL) types of Xamarin's OpenTK-1.0 for Android that the project names:
// OpenTK.ContextHandle, OpenTK.FrameEventArgs, OpenTK.Platform.IWindowInfo and, in OpenTK.Graphics,
// IGraphicsContext, IGraphicsContextInternal, GraphicsMode, ColorFormat, GraphicsContextFlags, GLVersion.
using System;

namespace OpenTK
{
    /// <summary>
    /// Native handle of a graphics context (here the EGLContext handle).
    /// </summary>
    public struct ContextHandle
    {
        /// <summary>
        /// Only the handle and ToString are kept. OpenTK's ContextHandle also has Zero, the == and
        /// != operators, and conversions to and from IntPtr, none of which exist here, so
        /// comparisons fall back to the struct's default Equals.
        /// </summary>
        private readonly IntPtr handle;

        public ContextHandle(IntPtr h)
        {
            handle = h;
        }

        public IntPtr Handle
        {
            get { return handle; }
        }

        public override string ToString()
        {
            return handle.ToString();
        }
    }

    /// <summary>
    /// Passed to update and render frame handlers: the seconds since the previous frame.
    /// </summary>
    public class FrameEventArgs : EventArgs
    {
        private double elapsed;

        public FrameEventArgs()
        {
        }

        public FrameEventArgs(double elapsed)
        {
            if (elapsed < 0)
            {
                throw new ArgumentOutOfRangeException("elapsed");
            }
            this.elapsed = elapsed;
        }

        public double Time
        {
            get { return elapsed; }
        }
    }
}

namespace OpenTK.Platform
{
    /// <summary>
    /// The window a graphics context draws into (no members of its own).
    /// </summary>
    public interface IWindowInfo : IDisposable
    {
    }
}

namespace OpenTK.Graphics
{
    using OpenTK.Platform;

    public enum GraphicsContextFlags
    {
        Default = 0,
        Debug = 1,
        ForwardCompatible = 2,
        Embedded = 4,
    }

    public enum GLVersion
    {
        ES1 = 1,
        ES2 = 2,
    }

    public interface IGraphicsContext : IDisposable
    {
        bool ErrorChecking { get; set; }
        bool IsCurrent { get; }
        bool IsDisposed { get; }
        bool VSync { get; set; }
        GraphicsMode GraphicsMode { get; }
        int SwapInterval { get; set; }
        void LoadAll();
        void MakeCurrent(IWindowInfo window);
        void SwapBuffers();
        void Update(IWindowInfo window);
    }

    public interface IGraphicsContextInternal
    {
        IGraphicsContext Implementation { get; }
        ContextHandle Context { get; }
        IntPtr GetAddress(string function);
        void LoadAll();
    }

    /// <summary>
    /// Bits per colour channel of a framebuffer (or accumulation buffer).
    /// </summary>
    public struct ColorFormat : IEquatable<ColorFormat>
    {
        /// <summary>
        /// No IsIndexed flag is kept, unlike OpenTK's ColorFormat, which marks the 8-bit and
        /// smaller formats made from a bit count as indexed.
        /// </summary>
        private byte red, green, blue, alpha;

        /// <summary>
        /// Splits a total bit count over the channels the way OpenTK does: 32 = 8888, 24 = 888,
        /// 16 = 565, 15 = 555, 8 = 332, others spread evenly with the rest on green.
        /// </summary>
        public ColorFormat(int bpp)
        {
            if (bpp < 0)
            {
                throw new ArgumentOutOfRangeException("bpp", "Must be greater or equal to zero.");
            }
            red = green = blue = alpha = 0;
            switch (bpp)
            {
            case 32:
                red = green = blue = alpha = 8;
                break;
            case 24:
                red = green = blue = 8;
                break;
            case 16:
                red = 5;
                green = 6;
                blue = 5;
                break;
            case 15:
                red = green = blue = 5;
                break;
            case 8:
                red = green = 3;
                blue = 2;
                break;
            // OpenTK's ColorFormat has its own cases for 4 bits (2, 2, 1) and 1 bit (no channels).
            // Here both fall to this branch, so 4 gives 1 bit on each of the four channels and 1
            // gives 0, 1, 0, 0.
            default:
                red = blue = alpha = (byte)(bpp / 4);
                green = (byte)(bpp / 4 + bpp % 4);
                break;
            }
        }

        public ColorFormat(int red, int green, int blue, int alpha)
        {
            if (red < 0 || green < 0 || blue < 0 || alpha < 0)
            {
                throw new ArgumentOutOfRangeException("Arguments must be greater or equal to zero.");
            }
            this.red = (byte)red;
            this.green = (byte)green;
            this.blue = (byte)blue;
            this.alpha = (byte)alpha;
        }

        public int Red
        {
            get { return red; }
        }

        public int Green
        {
            get { return green; }
        }

        public int Blue
        {
            get { return blue; }
        }

        public int Alpha
        {
            get { return alpha; }
        }

        public int BitsPerPixel
        {
            get { return red + green + blue + alpha; }
        }

        public bool Equals(ColorFormat other)
        {
            return Red == other.Red && Green == other.Green && Blue == other.Blue && Alpha == other.Alpha;
        }

        public override bool Equals(object obj)
        {
            return obj is ColorFormat && Equals((ColorFormat)obj);
        }

        public override int GetHashCode()
        {
            return (red << 24) | (green << 16) | (blue << 8) | alpha;
        }

        public static bool operator ==(ColorFormat left, ColorFormat right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ColorFormat left, ColorFormat right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            return string.Format("{0} ({1}, {2}, {3}, {4})", BitsPerPixel, Red, Green, Blue, Alpha);
        }
    }

    /// <summary>
    /// The format of a framebuffer: colour, depth, stencil, multisampling, accumulation, buffer
    /// count and stereo.
    /// </summary>
    public class GraphicsMode
    {
        private readonly ColorFormat colorFormat;
        private readonly ColorFormat accumulatorFormat;
        private readonly int depth;
        private readonly int stencil;
        private readonly int samples;
        private readonly int buffers;
        private readonly bool stereo;

        public GraphicsMode(ColorFormat color, int depth, int stencil, int samples, ColorFormat accum,
            int buffers, bool stereo)
        {
            if (depth < 0)
            {
                throw new ArgumentOutOfRangeException("depth", "Must be greater than, or equal to zero.");
            }
            if (stencil < 0)
            {
                throw new ArgumentOutOfRangeException("stencil", "Must be greater than, or equal to zero.");
            }
            if (samples < 0)
            {
                throw new ArgumentOutOfRangeException("samples", "Must be greater than, or equal to zero.");
            }
            if (buffers < 0)
            {
                throw new ArgumentOutOfRangeException("buffers", "Must be greater than, or equal to zero.");
            }
            colorFormat = color;
            this.depth = depth;
            this.stencil = stencil;
            this.samples = samples;
            accumulatorFormat = accum;
            this.buffers = buffers;
            this.stereo = stereo;
        }

        public ColorFormat ColorFormat
        {
            get { return colorFormat; }
        }

        public ColorFormat AccumulatorFormat
        {
            get { return accumulatorFormat; }
        }

        public int Depth
        {
            get { return depth; }
        }

        public int Stencil
        {
            get { return stencil; }
        }

        public int Samples
        {
            get { return samples; }
        }

        public int Buffers
        {
            get { return buffers; }
        }

        public bool Stereo
        {
            get { return stereo; }
        }

        public override string ToString()
        {
            return string.Format("Color: {0}, Depth: {1}, Stencil: {2}, Samples: {3}, Accum: {4}, Buffers: {5}, Stereo: {6}",
                ColorFormat, Depth, Stencil, Samples, AccumulatorFormat, Buffers, Stereo);
        }
    }
}
