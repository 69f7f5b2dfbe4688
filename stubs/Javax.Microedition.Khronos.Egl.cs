// Stand-in for Android's javax.microedition.khronos.egl binding in Mono.Android
// (Javax.Microedition.Khronos.Egl: IEGL, IEGL10, EGL10, EGLContext, EGLDisplay, EGLSurface, EGLConfig),
// handed to Mesa's EGL (libEGL.so.1) on its surfaceless platform. A window surface is a pbuffer
// surface the size of the SurfaceHolder's surface frame (what SetFixedSize set), so what is drawn
// can be read back with glReadPixels.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using Android.Runtime;

namespace Javax.Microedition.Khronos.Egl
{
    public interface IEGL : IJavaObject, IDisposable
    {
    }

    public interface IEGL10 : IEGL
    {
        bool EglChooseConfig(EGLDisplay display, int[] attrib_list, EGLConfig[] configs, int config_size, int[] num_config);
        EGLContext EglCreateContext(EGLDisplay display, EGLConfig config, EGLContext share_context, int[] attrib_list);
        EGLSurface EglCreateWindowSurface(EGLDisplay display, EGLConfig config, Java.Lang.Object native_window, int[] attrib_list);
        bool EglDestroyContext(EGLDisplay display, EGLContext context);
        bool EglDestroySurface(EGLDisplay display, EGLSurface surface);
        bool EglGetConfigAttrib(EGLDisplay display, EGLConfig config, int attribute, int[] value);
        EGLDisplay EglGetDisplay(Java.Lang.Object native_display);
        bool EglInitialize(EGLDisplay display, int[] major_minor);
        bool EglMakeCurrent(EGLDisplay display, EGLSurface draw, EGLSurface read, EGLContext context);
        string EglQueryString(EGLDisplay display, int name);
        bool EglSwapBuffers(EGLDisplay display, EGLSurface surface);
        bool EglTerminate(EGLDisplay display);
    }

    /// <summary>
    /// The EGL 1.0 constants and the "no object" values.
    /// </summary>
    public class EGL10 : Java.Lang.Object
    {
        public const int EglAlphaSize = 12321;
        public const int EglBlueSize = 12322;
        public const int EglDepthSize = 12325;
        public const int EglExtensions = 12373;
        public const int EglGreenSize = 12323;
        public const int EglNone = 12344;
        public const int EglRedSize = 12324;
        public const int EglRenderableType = 12352;
        public const int EglSampleBuffers = 12338;
        public const int EglSamples = 12337;
        public const int EglStencilSize = 12326;

        private static readonly Java.Lang.Object defaultDisplay = new Java.Lang.Object();
        private static readonly EGLContext noContext = new EGLContext(IntPtr.Zero);
        private static readonly EGLSurface noSurface = new EGLSurface(IntPtr.Zero);

        /// <summary>
        /// The native display to pass to EglGetDisplay.
        /// </summary>
        public static Java.Lang.Object EglDefaultDisplay
        {
            get { return defaultDisplay; }
        }

        public static EGLContext EglNoContext
        {
            get { return noContext; }
        }

        public static EGLSurface EglNoSurface
        {
            get { return noSurface; }
        }
    }

    // Each EGL object keeps its native EGL handle, which is also its Java handle (the "no" objects
    // keep zero and get a fresh Java handle).

    public class EGLConfig : Java.Lang.Object
    {
        internal readonly IntPtr NativeHandle;

        internal EGLConfig(IntPtr nativeHandle) : base(nativeHandle, JniHandleOwnership.DoNotTransfer)
        {
            NativeHandle = nativeHandle;
        }
    }

    public class EGLDisplay : Java.Lang.Object
    {
        internal readonly IntPtr NativeHandle;

        internal EGLDisplay(IntPtr nativeHandle) : base(nativeHandle, JniHandleOwnership.DoNotTransfer)
        {
            NativeHandle = nativeHandle;
        }
    }

    public class EGLSurface : Java.Lang.Object
    {
        internal readonly IntPtr NativeHandle;

        /// <summary>
        /// The Android surface a window surface shows its frames on, null for other surfaces.
        /// </summary>
        internal readonly Android.Views.Surface Window;
        internal readonly int Width, Height;

        internal EGLSurface(IntPtr nativeHandle) : base(nativeHandle, JniHandleOwnership.DoNotTransfer)
        {
            NativeHandle = nativeHandle;
        }

        internal EGLSurface(IntPtr nativeHandle, Android.Views.Surface window, int width, int height) : this(nativeHandle)
        {
            Window = window;
            Width = width;
            Height = height;
        }
    }

    public class EGLContext : Java.Lang.Object
    {
        private static readonly IEGL egl = new MesaEgl();

        internal readonly IntPtr NativeHandle;

        internal EGLContext(IntPtr nativeHandle) : base(nativeHandle, JniHandleOwnership.DoNotTransfer)
        {
            NativeHandle = nativeHandle;
        }

        /// <summary>
        /// The EGL implementation (an IEGL10, reached with JavaCast).
        /// </summary>
        public static IEGL EGL
        {
            get { return egl; }
        }
    }

    /// <summary>
    /// IEGL10 on Mesa's libEGL. As Android's EGL does, it counts EglInitialize calls per display
    /// and terminates the display only at the matching last EglTerminate, so several contexts
    /// (and tests running side by side) can share the one surfaceless display.
    /// </summary>
    internal sealed class MesaEgl : Java.Lang.Object, IEGL10
    {
        private const string Library = "libEGL.so.1";

        private const int EGL_PLATFORM_SURFACELESS_MESA = 0x31DD;
        private const int EGL_OPENGL_ES_API = 0x30A0;
        private const int EGL_SURFACE_TYPE = 0x3033;
        private const int EGL_PBUFFER_BIT = 0x0001;
        private const int EGL_WIDTH = 0x3057;
        private const int EGL_HEIGHT = 0x3056;
        private const int EGL_RENDER_BUFFER = 0x3086;

        private static readonly Dictionary<IntPtr, int> initializeCounts = new Dictionary<IntPtr, int>();

        static MesaEgl()
        {
            // Android's loader finds "libEGL" and "libGLESv2" by their short names (the project's
            // own DllImport of eglGetProcAddress uses "libEGL"); Debian ships only the versioned
            // runtime names without the -dev packages.
            AssemblyLoadContext.Default.ResolvingUnmanagedDll += ResolveGLLibrary;
        }

        private static IntPtr ResolveGLLibrary(System.Reflection.Assembly assembly, string name)
        {
            if (name == "libEGL" || name == "EGL" || name == "libEGL.so")
            {
                return NativeLibrary.Load("libEGL.so.1");
            }
            if (name == "libGLESv2" || name == "GLESv2" || name == "libGLESv2.so")
            {
                return NativeLibrary.Load("libGLESv2.so.2");
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Mesa's surfaceless display, whatever native display is given.
        /// </summary>
        public EGLDisplay EglGetDisplay(Java.Lang.Object native_display)
        {
            IntPtr display = eglGetPlatformDisplay(EGL_PLATFORM_SURFACELESS_MESA, IntPtr.Zero, IntPtr.Zero);
            return new EGLDisplay(display);
        }

        public bool EglInitialize(EGLDisplay display, int[] major_minor)
        {
            if (major_minor != null && major_minor.Length < 2)
            {
                throw new ArgumentException("major_minor.length < 2");
            }
            int major, minor;
            if (!eglInitialize(display.NativeHandle, out major, out minor))
            {
                return false;
            }
            lock (initializeCounts)
            {
                int count;
                initializeCounts.TryGetValue(display.NativeHandle, out count);
                initializeCounts[display.NativeHandle] = count + 1;
            }
            if (major_minor != null)
            {
                major_minor[0] = major;
                major_minor[1] = minor;
            }
            return true;
        }

        public bool EglTerminate(EGLDisplay display)
        {
            lock (initializeCounts)
            {
                int count;
                if (initializeCounts.TryGetValue(display.NativeHandle, out count) && count > 1)
                {
                    initializeCounts[display.NativeHandle] = count - 1;
                    return true;
                }
                initializeCounts.Remove(display.NativeHandle);
                return eglTerminate(display.NativeHandle);
            }
        }

        /// <summary>
        /// Chooses among the configs that can back a pbuffer (the surfaceless platform has no
        /// other kind): EGL_SURFACE_TYPE EGL_PBUFFER_BIT is added unless the list names a
        /// surface type itself.
        /// </summary>
        public bool EglChooseConfig(EGLDisplay display, int[] attrib_list, EGLConfig[] configs, int config_size, int[] num_config)
        {
            if (configs != null && configs.Length < config_size)
            {
                throw new ArgumentException("configs.length < config_size");
            }
            if (num_config != null && num_config.Length < 1)
            {
                throw new ArgumentException("num_config.length < 1");
            }

            List<int> attributes = new List<int>();
            bool hasSurfaceType = false;
            if (attrib_list != null)
            {
                for (int i = 0; i + 1 < attrib_list.Length && attrib_list[i] != EGL10.EglNone; i += 2)
                {
                    attributes.Add(attrib_list[i]);
                    attributes.Add(attrib_list[i + 1]);
                    if (attrib_list[i] == EGL_SURFACE_TYPE)
                    {
                        hasSurfaceType = true;
                    }
                }
            }
            // EGL's own default for EGL_SURFACE_TYPE is EGL_WINDOW_BIT, which Android's EGL uses
            // to choose window-capable configs. Here pbuffer-capable configs are chosen instead.
            if (!hasSurfaceType)
            {
                attributes.Add(EGL_SURFACE_TYPE);
                attributes.Add(EGL_PBUFFER_BIT);
            }
            attributes.Add(EGL10.EglNone);

            IntPtr[] nativeConfigs = configs != null ? new IntPtr[config_size] : null;
            int found;
            if (!eglChooseConfig(display.NativeHandle, attributes.ToArray(), nativeConfigs,
                configs != null ? config_size : 0, out found))
            {
                return false;
            }
            if (configs != null)
            {
                for (int i = 0; i < found && i < config_size; i++)
                {
                    configs[i] = new EGLConfig(nativeConfigs[i]);
                }
            }
            if (num_config != null)
            {
                num_config[0] = found;
            }
            return true;
        }

        /// <summary>
        /// value[0] is written only when the query succeeds.
        /// </summary>
        public bool EglGetConfigAttrib(EGLDisplay display, EGLConfig config, int attribute, int[] value)
        {
            if (value == null || value.Length < 1)
            {
                throw new ArgumentException("value.length < 1");
            }
            int result;
            if (!eglGetConfigAttrib(display.NativeHandle, config.NativeHandle, attribute, out result))
            {
                return false;
            }
            value[0] = result;
            return true;
        }

        /// <summary>
        /// An OpenGL ES context; EglNoContext when EGL refuses.
        /// </summary>
        public EGLContext EglCreateContext(EGLDisplay display, EGLConfig config, EGLContext share_context, int[] attrib_list)
        {
            eglBindAPI(EGL_OPENGL_ES_API);
            IntPtr share = share_context != null ? share_context.NativeHandle : IntPtr.Zero;
            IntPtr context = eglCreateContext(display.NativeHandle, config.NativeHandle, share, attrib_list);
            return context == IntPtr.Zero ? EGL10.EglNoContext : new EGLContext(context);
        }

        /// <summary>
        /// A pbuffer surface as large as the holder's surface frame; EglNoSurface when EGL
        /// refuses. The caller's attributes are kept except EGL_RENDER_BUFFER, which pbuffers
        /// do not take.
        /// </summary>
        public EGLSurface EglCreateWindowSurface(EGLDisplay display, EGLConfig config, Java.Lang.Object native_window, int[] attrib_list)
        {
            Android.Views.ISurfaceHolder holder = native_window as Android.Views.ISurfaceHolder;
            if (holder == null)
            {
                // Only a SurfaceHolder is accepted here. Android's EGL also takes a Surface,
                // SurfaceView or SurfaceTexture as the native window.
                throw new NotSupportedException("eglCreateWindowSurface() can only be called with an instance of SurfaceHolder");
            }
            Android.Graphics.Rect frame = holder.SurfaceFrame;

            List<int> attributes = new List<int>();
            attributes.Add(EGL_WIDTH);
            attributes.Add(frame.Width());
            attributes.Add(EGL_HEIGHT);
            attributes.Add(frame.Height());
            if (attrib_list != null)
            {
                for (int i = 0; i + 1 < attrib_list.Length && attrib_list[i] != EGL10.EglNone; i += 2)
                {
                    if (attrib_list[i] != EGL_RENDER_BUFFER)
                    {
                        attributes.Add(attrib_list[i]);
                        attributes.Add(attrib_list[i + 1]);
                    }
                }
            }
            attributes.Add(EGL10.EglNone);

            // The pbuffer keeps the frame size it had when it was created. Android's window
            // surface instead follows later changes in the native window's size.
            IntPtr surface = eglCreatePbufferSurface(display.NativeHandle, config.NativeHandle, attributes.ToArray());
            return surface == IntPtr.Zero ? EGL10.EglNoSurface :
                new EGLSurface(surface, holder.Surface, frame.Width(), frame.Height());
        }

        public bool EglMakeCurrent(EGLDisplay display, EGLSurface draw, EGLSurface read, EGLContext context)
        {
            eglBindAPI(EGL_OPENGL_ES_API);
            return eglMakeCurrent(display.NativeHandle, draw.NativeHandle, read.NativeHandle, context.NativeHandle);
        }

        /// <summary>
        /// A pbuffer is single-buffered, so the swap itself has no effect. A window surface's frame is copied to its Android surface (top row first), which is
        /// what the screen shows.
        /// </summary>
        public bool EglSwapBuffers(EGLDisplay display, EGLSurface surface)
        {
            if (surface.Window != null)
            {
                int rowBytes = surface.Width * 4;
                byte[] pixels = new byte[rowBytes * surface.Height];
                OpenTK.Graphics.ES20.GL.ReadPixels(0, 0, surface.Width, surface.Height,
                    OpenTK.Graphics.ES20.All.Rgba, OpenTK.Graphics.ES20.All.UnsignedByte, pixels);
                byte[] frame = new byte[pixels.Length];
                for (int row = 0; row < surface.Height; row++)
                {
                    Array.Copy(pixels, row * rowBytes, frame, (surface.Height - 1 - row) * rowBytes, rowBytes);
                }
                surface.Window.ShownFrame = frame;
            }
            return eglSwapBuffers(display.NativeHandle, surface.NativeHandle);
        }

        public bool EglDestroySurface(EGLDisplay display, EGLSurface surface)
        {
            return eglDestroySurface(display.NativeHandle, surface.NativeHandle);
        }

        public bool EglDestroyContext(EGLDisplay display, EGLContext context)
        {
            return eglDestroyContext(display.NativeHandle, context.NativeHandle);
        }

        public string EglQueryString(EGLDisplay display, int name)
        {
            return Marshal.PtrToStringAnsi(eglQueryString(display.NativeHandle, name));
        }

        #region Native entry points

        [DllImport(Library)]
        private static extern IntPtr eglGetPlatformDisplay(int platform, IntPtr native_display, IntPtr attrib_list);

        [DllImport(Library)]
        private static extern bool eglInitialize(IntPtr display, out int major, out int minor);

        [DllImport(Library)]
        private static extern bool eglTerminate(IntPtr display);

        [DllImport(Library)]
        private static extern bool eglChooseConfig(IntPtr display, int[] attrib_list, [Out] IntPtr[] configs, int config_size, out int num_config);

        [DllImport(Library)]
        private static extern bool eglGetConfigAttrib(IntPtr display, IntPtr config, int attribute, out int value);

        [DllImport(Library)]
        private static extern bool eglBindAPI(int api);

        [DllImport(Library)]
        private static extern IntPtr eglCreateContext(IntPtr display, IntPtr config, IntPtr share_context, int[] attrib_list);

        [DllImport(Library)]
        private static extern IntPtr eglCreatePbufferSurface(IntPtr display, IntPtr config, int[] attrib_list);

        [DllImport(Library)]
        private static extern bool eglMakeCurrent(IntPtr display, IntPtr draw, IntPtr read, IntPtr context);

        [DllImport(Library)]
        private static extern bool eglSwapBuffers(IntPtr display, IntPtr surface);

        [DllImport(Library)]
        private static extern bool eglDestroySurface(IntPtr display, IntPtr surface);

        [DllImport(Library)]
        private static extern bool eglDestroyContext(IntPtr display, IntPtr context);

        [DllImport(Library)]
        private static extern IntPtr eglQueryString(IntPtr display, int name);

        #endregion
    }
}
