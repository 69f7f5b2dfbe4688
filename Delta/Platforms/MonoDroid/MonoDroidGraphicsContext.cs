/*
 * Sets up an OpenGL ES rendering context through EGL for an Android surface and serves it to
 * OpenTK through the graphics context interfaces. The constructor gets the default display and
 * asks EGL for framebuffer configs that meet the requested mode. It then keeps the first config
 * whose color format matches exactly and creates a context and a window surface from that config.
 * The constructor binds them before it returns. MakeCurrent and SwapBuffers then work on that
 * single display, surface and context. Dispose releases them in reverse order, and GL function
 * pointers are resolved through the native eglGetProcAddress.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Runtime;

using Javax.Microedition.Khronos.Egl;

using OpenTK;
using OpenTK.Graphics;
using OpenTK.Platform;

using BralaVan;
using BralaVan.Dynamic;
using Delta.Utilities.Helpers;

namespace Delta.Platforms.MonoDroid
{
    [Preserve( AllMembers = true )]
    internal class MonoDroidGraphicsContext : IDisposable, IGraphicsContext, IGraphicsContextInternal
    {
        #region Fields

        public int SwapInterval { get; set; } = 1;

        public EGLContext EGLContext;

        private EGLDisplay display;
        private IEGL10 egl;
        private EGLSurface eglSurface;

        /// <summary>
        /// Wraps the native handle of the created context and is returned through
        /// IGraphicsContextInternal.Context.
        /// </summary>
        private ContextHandle contextHandle;

        #endregion

        #region Constructors & Destructor

        public MonoDroidGraphicsContext( EnhancedGraphicsMode wantedMode, IWindowInfo window, IGraphicsContext sharedContext )
        {
            if ( wantedMode == null )
            {
                Android.Util.Log.Info( "MonoDroidGraphicsContext", "mode is null" );
            }

            if ( window == null )
            {
                Android.Util.Log.Info( "MonoDroidGraphicsContext", "window is null" );
            }

            // Setup up the flags to request the user's desired 
            // features from the OpenGL ES implementation

            GLVersion clientVersion =
                ( wantedMode.ContextVersion == 1 ? GLVersion.ES1 : GLVersion.ES2 );

            // EGL reads this as key/value pairs ended by EglNone. Each size is a lower bound for
            // EglChooseConfig, so the exact color check is done afterwards in the loop.
            List<int> attribList = new List<int>();
            attribList.Add( EGL10.EglRenderableType );
            // Only ContextVersion 1 asks for the ES1 bit, and any other value asks for ES2. A
            // requested version 3 therefore gets an ES2 config and an ES2 context here.
            attribList.Add( ( clientVersion == GLVersion.ES1 ? OpenGLESBit : OpenGLES2Bit ) );
            attribList.Add( EGL10.EglRedSize );
            attribList.Add( wantedMode.ColorFormat.Red );
            attribList.Add( EGL10.EglGreenSize );
            attribList.Add( wantedMode.ColorFormat.Green );
            attribList.Add( EGL10.EglBlueSize );
            attribList.Add( wantedMode.ColorFormat.Blue );
            attribList.Add( EGL10.EglAlphaSize );
            attribList.Add( wantedMode.ColorFormat.Alpha );
            attribList.Add( EGL10.EglDepthSize );
            attribList.Add( wantedMode.Depth );
            attribList.Add( EGL10.EglStencilSize );
            attribList.Add( wantedMode.Stencil );

            attribList.Add( EGL10.EglSampleBuffers );
            attribList.Add( wantedMode.Buffers );
            attribList.Add( EGL10.EglSamples );
            attribList.Add( wantedMode.Samples );

            // The NV coverage and nonlinear depth attributes are requested only when the
            // NVidiaCSAA flag is set in the anti-aliasing settings. Without the flag, those keys
            // are left out of the query entirely.
            if ( Settings.AntiAliasing.IsFlagSet( PlatformAntiAliasing.NVidiaCSAA ) )
            {
                attribList.Add( CoverageBuffersNv );
                attribList.Add( wantedMode.CoverageBuffers );

                attribList.Add( CoverageSamplesNv );
                attribList.Add( wantedMode.CoverageSamples );

                attribList.Add( DepthEncodingNv );
                attribList.Add( DepthEncodingNonlinearNv );
            }

            attribList.Add( EGL10.EglNone );

            egl = EGLContext.EGL.JavaCast<IEGL10>();
            display = egl.EglGetDisplay( EGL10.EglDefaultDisplay );
            // At most MaxConfigsChecked (200) configs are returned, and num_config[0] receives how
            // many were written.
            EGLConfig[] configs = new EGLConfig[MaxConfigsChecked];
            int[] num_config = new int[1];
            // The two-element array receives the EGL major and minor version, which are not used
            // afterwards.
            egl.EglInitialize( display, new int[2] );

            //check if a frame buffer can be found with the wished modes:
            if ( !egl.EglChooseConfig( display, attribList.ToArray(), configs, MaxConfigsChecked, num_config ) || num_config[0] <= 0 )
            {
                throw new InvalidOperationException( "Unable to find a framebuffer for OpenGL ES with wished mode, cannot continue: " + wantedMode );
            }

            EGLConfig wantedConfig = null;
            EnhancedGraphicsMode foundMode = null;

            // Takes the first config whose RGBA sizes equal the wanted ones. For example, a wanted
            // 8/8/8/8 skips an 8/8/8/0 config even though EGL returned it. Depth, stencil and
            // samples are not compared, so the chosen config may exceed them.
            for ( int i = 0; i < num_config[0]; i++ )
            {
                EnhancedGraphicsMode currentMode = GetGraphicsModeFromConfig( configs[i] );

                if ( currentMode.ColorFormat.Equals( wantedMode.ColorFormat ) )
                {
                    wantedConfig = configs[i];
                    foundMode = GetGraphicsModeFromConfig( wantedConfig );
                    break;
                }
            }

            if ( wantedConfig == null )
            {
                throw new InvalidOperationException( String.Format( "Unable to find a framebuffer for OpenGL ES with wished mode: {0}", wantedMode ) );
            }

            // GraphicsMode holds the mode read back from the chosen config, not the requested one.
            GraphicsMode = foundMode;

            // Asks for client version 1 or 2 to match the renderable bit chosen above, so context
            // and config agree.
            int[] attribList_ = {
                ContextClientVersion ,( clientVersion == GLVersion.ES1 ? 1 : 2), EGL10.EglNone };

            // EglNoContext means the new context shares no objects with another context.
            EGLContext = egl.EglCreateContext( display, wantedConfig, EGL10.EglNoContext, attribList_ );
            contextHandle = new ContextHandle( EGLContext.Handle );

            eglSurface = egl.EglCreateWindowSurface( display, wantedConfig, (Java.Lang.Object)( (SurfaceWindow)window ).Holder, null );
            // Binds context and surface to the calling thread. GL calls made before this would
            // have no current context.
            egl.EglMakeCurrent( display, eglSurface, eglSurface, EGLContext );
        }

        public void Dispose()
        {
            Dispose( true );
            System.GC.SuppressFinalize( this );
        }

        private bool hasBeenDisposed;

        /// <summary>
        /// The hasBeenDisposed flag makes repeated calls do nothing. The context is unbound first
        /// so the surface and context are no longer current when they are destroyed. Then the
        /// context is destroyed and the display terminated. A failed terminate only logs a warning.
        /// </summary>
        protected virtual void Dispose( bool disposing )
        {
            if ( !hasBeenDisposed )
            {
                hasBeenDisposed = true;

                if ( eglSurface != null )
                {
                    egl.EglMakeCurrent( display, EGL10.EglNoSurface, EGL10.EglNoSurface, EGL10.EglNoContext );
                    egl.EglDestroySurface( display, eglSurface );
                    eglSurface = null;
                }

                if ( EGLContext != null )
                {
                    egl.EglDestroyContext( display, EGLContext );
                    EGLContext = null;
                }

                if ( display != null )
                {
                    // terminate the display
                    if ( !egl.EglTerminate( display ) )
                    {
                        Log.Warning( "Failed to terminate the egl display!", false );
                    }
                    display = null;
                }
            }
        }

        /// <summary>
        /// Runs the same EGL teardown as Dispose when Dispose was never called.
        /// </summary>
        ~MonoDroidGraphicsContext()
        {
            Dispose( false );
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// A null window unbinds everything from the calling thread. Any non-null window rebinds
        /// the surface created in the constructor, whichever window is passed.
        /// </summary>
        public void MakeCurrent( IWindowInfo window )
        {
            if ( window == null )
            {
                egl.EglMakeCurrent( display, EGL10.EglNoSurface, EGL10.EglNoSurface, EGL10.EglNoContext );
            }
            else
            {
                egl.EglMakeCurrent( display, eglSurface, eglSurface, EGLContext );
            }
        }

        #region IGraphicsContextInternal

        /// <summary>
        /// Function from interface: Looks up the address of a GL function through EGL.
        /// </summary>
        /// <param name="function"></param>
        /// <returns></returns>
        IntPtr IGraphicsContextInternal.GetAddress( string function )
        {
            // Resolves the name through the native eglGetProcAddress declared below.
            return GetProcAddress( function );
        }

        #endregion

        #region LoadAll

        public void LoadAll()
        {
        }

        #endregion

        /// <summary>
        /// Presents the back buffer of the constructor's surface on the display.
        /// </summary>
        public void SwapBuffers()
        {
            egl.EglSwapBuffers( display, eglSurface );
        }

        /// <summary>
        /// Not supported on monoDroid
        /// </summary>
        /// <param name="window"></param>
        public void Update( IWindowInfo window )
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns true when EGL reports at least one config meeting the minimums. Unlike the
        /// constructor, it does not check for an exact color match. Case 1 adds the literal 1,
        /// which equals OpenGLESBit, and version 3 asks for the ES3 bit. Any other version throws
        /// ArgumentException, while a null mode or window only returns false.
        /// </summary>
        public bool SupportsGraphicsMode( EnhancedGraphicsMode wantedMode, IWindowInfo window )
        {
            if ( wantedMode == null )
            {
                Android.Util.Log.Info( "MonoDroidGraphicsContext", "mode is null" );
                return false;
            }

            if ( window == null )
            {
                Android.Util.Log.Info( "MonoDroidGraphicsContext", "window is null" );
                return false;
            }

            List<int> attribList = new List<int>();
            attribList.Add( EGL10.EglRenderableType );

            switch ( wantedMode.ContextVersion )
            {
            case 1:
                attribList.Add( 1 );
                break;
            case 2:
                attribList.Add( OpenGLES2Bit );
                break;
            case 3:
                attribList.Add( OpenGLES3Bit );
                break;
            default:
                throw new ArgumentException( String.Format( "Unsupported GLES version {0}.", wantedMode.ContextVersion ) );
            }

            attribList.Add( EGL10.EglRedSize );
            attribList.Add( wantedMode.ColorFormat.Red );
            attribList.Add( EGL10.EglGreenSize );
            attribList.Add( wantedMode.ColorFormat.Green );
            attribList.Add( EGL10.EglBlueSize );
            attribList.Add( wantedMode.ColorFormat.Blue );
            attribList.Add( EGL10.EglAlphaSize );
            attribList.Add( wantedMode.ColorFormat.Alpha );
            attribList.Add( EGL10.EglDepthSize );
            attribList.Add( wantedMode.Depth );
            attribList.Add( EGL10.EglStencilSize );
            attribList.Add( wantedMode.Stencil );

            attribList.Add( EGL10.EglSampleBuffers );
            attribList.Add( wantedMode.Buffers );
            attribList.Add( EGL10.EglSamples );
            attribList.Add( wantedMode.Samples );

            if ( Settings.AntiAliasing.IsFlagSet( PlatformAntiAliasing.NVidiaCSAA ) )
            {
                attribList.Add( CoverageBuffersNv );
                attribList.Add( wantedMode.CoverageBuffers );

                attribList.Add( CoverageSamplesNv );
                attribList.Add( wantedMode.CoverageSamples );

                attribList.Add( DepthEncodingNv );
                attribList.Add( DepthEncodingNonlinearNv );
            }

            attribList.Add( EGL10.EglNone );

            // Overwrites the egl and display fields that MakeCurrent, SwapBuffers and Dispose use
            // afterwards.
            egl = EGLContext.EGL.JavaCast<IEGL10>();
            display = egl.EglGetDisplay( EGL10.EglDefaultDisplay );
            EGLConfig[] configs = new EGLConfig[MaxConfigsChecked];
            int[] num_config = new int[1];
            egl.EglInitialize( display, new int[2] );

            //check if a frame buffer can be found with the wished modes:
            if ( !egl.EglChooseConfig( display, attribList.ToArray(), configs, MaxConfigsChecked, num_config ) || num_config[0] <= 0 )
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Returns EGL's space-separated extension string for the display, not a description of the
        /// mode.
        /// </summary>
        public override string ToString()
        {
            return egl.EglQueryString( display, EGL10.EglExtensions );
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Reads each attribute through the one shared one-element array, copying the value out
        /// before the next query. The depth encoding becomes true only when it equals
        /// DepthEncodingNonlinearNv. The mode is built with flags Default, version 0 and a zero
        /// accumulation format.
        /// </summary>
        private EnhancedGraphicsMode GetGraphicsModeFromConfig( EGLConfig config )
        {
            // Extract the attributes from a generic EGLConfig
            int[] intValue = new int[1];
            egl.EglGetConfigAttrib( display, config, EGL10.EglRedSize, intValue );
            int redSize = intValue[0];
            egl.EglGetConfigAttrib( display, config, EGL10.EglGreenSize, intValue );
            int greenSize = intValue[0];
            egl.EglGetConfigAttrib( display, config, EGL10.EglBlueSize, intValue );
            int blueSize = intValue[0];
            egl.EglGetConfigAttrib( display, config, EGL10.EglAlphaSize, intValue );
            int alphaSize = intValue[0];
            egl.EglGetConfigAttrib( display, config, EGL10.EglDepthSize, intValue );
            int depthSize = intValue[0];
            egl.EglGetConfigAttrib( display, config, EGL10.EglStencilSize, intValue );
            int stencilSize = intValue[0];
            egl.EglGetConfigAttrib( display, config, EGL10.EglSampleBuffers, intValue );
            int sampleBuffers = intValue[0];
            egl.EglGetConfigAttrib( display, config, EGL10.EglSamples, intValue );
            int samples = intValue[0];

            egl.EglGetConfigAttrib( display, config, CoverageBuffersNv, intValue );
            int coverageBuffersNv = intValue[0];
            egl.EglGetConfigAttrib( display, config, CoverageSamplesNv, intValue );
            int coverageSamplesNv = intValue[0];
            egl.EglGetConfigAttrib( display, config, DepthEncodingNv, intValue );
            bool depthEncodingNonlinearNv = ( intValue[0] == DepthEncodingNonlinearNv );
            egl.EglGetConfigAttrib( display, config, EGL10.EglRenderableType, intValue );

            return new EnhancedGraphicsMode( GraphicsContextFlags.Default, 0, new ColorFormat( redSize, greenSize, blueSize, alphaSize ),
                depthSize, stencilSize, samples, sampleBuffers, coverageSamplesNv, coverageBuffersNv, new ColorFormat( 0 ),
                depthEncodingNonlinearNv, false );
        }

        /// <summary>
        /// P/Invoke into the native libEGL eglGetProcAddress, returning the function's address for
        /// the given name.
        /// </summary>
        [System.Runtime.InteropServices.DllImport( "libEGL", EntryPoint = "eglGetProcAddress", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall )]
        [System.Security.SuppressUnmanagedCodeSecurity]
        public static extern IntPtr GetProcAddress( string funcname );

        #endregion

        #region EGL constants

        /// <summary>
        /// Bit masks for the renderable type attribute, which EGL combines with OR.
        /// </summary>
        public const int OpenGLESBit = 0x0001;
        public const int OpenVGBit = 0x0002;
        public const int OpenGLES2Bit = 0x0004;
        public const int OpenGLBit = 0x0008;
        public const int OpenGLES3Bit = 0x0040;

        public const int ContextClientVersion = 0x3098;

        /// <summary>
        /// Keys for the NVIDIA coverage anti-aliasing and nonlinear depth attributes, used in both
        /// the query lists and the read-back.
        /// </summary>
        public const int CoverageBuffersNv = 0x30E0;
        public const int CoverageSamplesNv = 0x30E1;
        public const int DepthEncodingNonlinearNv = 0x30E3;
        public const int DepthEncodingNv = 0x30E2;

        private const int MaxConfigsChecked = 200;

        /// <summary>
        /// Always reports false, and assignments are ignored.
        /// </summary>
        public bool ErrorChecking { get { return false; } set { } }

        public GraphicsMode GraphicsMode { get; set; }
        /// <summary>
        /// Always true, regardless of which context is bound on the calling thread.
        /// </summary>
        public bool IsCurrent { get { return true; } }
        public bool IsDisposed { get { return EGLContext == null; } }

        /// <summary>
        /// Both the getter and the setter throw NotSupportedException.
        /// </summary>
        public bool VSync { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

        IGraphicsContext IGraphicsContextInternal.Implementation { get { return this; } }
        ContextHandle IGraphicsContextInternal.Context { get { return contextHandle; } }

        #endregion
    }
}
