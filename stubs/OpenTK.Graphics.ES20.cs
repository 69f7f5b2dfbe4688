// Stand-in for OpenTK.Graphics.ES20 of Xamarin's OpenTK-1.0 for Android (GL, All, ClearBufferMask):
// the members the project calls, each handed to Mesa's OpenGL ES 2.0 library (libGLESv2.so.2).
// The ref forms of GetShader/GetProgram/GetProgramInfoLog and the string name forms of
// Get*Location are those the project's code is written against. ReadPixels (with the All values
// Rgba and UnsignedByte) is here for the host and tests, which read back what was drawn. The
// render state, clear, texture, framebuffer, buffer, vertex attribute, draw and error calls are
// those the graphics classes (Delta.Graphics.OpenGLES20) make.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace OpenTK.Graphics.ES20
{
    /// <summary>
    /// GL enumerants, with the real GL values.
    /// </summary>
    public enum All
    {
        /// <summary>
        /// Only the enumerants the project uses are defined here, while Xamarin's All carries the
        /// whole GL ES set. A GL value not listed can still be cast to All, and GetError or
        /// CheckFramebufferStatus then return it as an unnamed value.
        /// </summary>
        NoError = 0,
        Zero = 0,
        Lines = 0x0001,
        One = 0x0001,
        SrcAlpha = 0x0302,
        OneMinusSrcAlpha = 0x0303,
        DstColor = 0x0306,
        Triangles = 0x0004,
        InvalidEnum = 0x0500,
        InvalidValue = 0x0501,
        InvalidOperation = 0x0502,
        OutOfMemory = 0x0505,
        InvalidFramebufferOperation = 0x0506,
        DepthTest = 0x0B71,
        Blend = 0x0BE2,
        UnpackAlignment = 0x0CF5,
        Texture2D = 0x0DE1,
        Byte = 0x1400,
        UnsignedByte = 0x1401,
        Short = 0x1402,
        UnsignedShort = 0x1403,
        UnsignedInt = 0x1405,
        Float = 0x1406,
        DepthComponent = 0x1902,
        Rgb = 0x1907,
        Rgba = 0x1908,
        Renderer = 0x1F01,
        Extensions = 0x1F03,
        Nearest = 0x2600,
        Linear = 0x2601,
        LinearMipmapLinear = 0x2703,
        TextureMagFilter = 0x2800,
        TextureMinFilter = 0x2801,
        TextureWrapS = 0x2802,
        TextureWrapT = 0x2803,
        UnsignedShort4444 = 0x8033,
        ClampToEdge = 0x812F,
        CompressedRgbS3tcDxt1Ext = 0x83F0,
        CompressedRgbaS3tcDxt1Ext = 0x83F1,
        CompressedRgbaS3tcDxt3Angle = 0x83F2,
        CompressedRgbaS3tcDxt5Angle = 0x83F3,
        FuncAdd = 0x8006,
        MaxExt = 0x8008,
        FuncReverseSubtract = 0x800B,
        Texture0 = 0x84C0,
        AtcRgbaInterpolatedAlphaAmd = 0x87EE,
        ArrayBuffer = 0x8892,
        ElementArrayBuffer = 0x8893,
        StaticDraw = 0x88E4,
        DynamicDraw = 0x88E8,
        FragmentShader = 0x8B30,
        VertexShader = 0x8B31,
        CompileStatus = 0x8B81,
        LinkStatus = 0x8B82,
        InfoLogLength = 0x8B84,
        CompressedRgbPvrtc4Bppv1Img = 0x8C00,
        CompressedRgbPvrtc2Bppv1Img = 0x8C01,
        CompressedRgbaPvrtc4Bppv1Img = 0x8C02,
        CompressedRgbaPvrtc2Bppv1Img = 0x8C03,
        AtcRgbAmd = 0x8C92,
        AtcRgbaExplicitAlphaAmd = 0x8C93,
        FramebufferComplete = 0x8CD5,
        ColorAttachment0 = 0x8CE0,
        DepthAttachment = 0x8D00,
        Framebuffer = 0x8D40,
        Etc1Rgb8Oes = 0x8D64,
    }

    [Flags]
    public enum ClearBufferMask
    {
        DepthBufferBit = 0x0100,
        StencilBufferBit = 0x0400,
        ColorBufferBit = 0x4000,
    }

    /// <summary>
    /// OpenGL ES 2.0 calls on the context current on the calling thread.
    /// </summary>
    public static class GL
    {
        private const string Library = "libGLESv2.so.2";

        #region Shaders and programs

        public static int CreateShader(All type)
        {
            return (int)glCreateShader((int)type);
        }

        /// <summary>
        /// Hands count strings to the driver; length points to the length of the first one
        /// (so count is 1 in practice, as in the Xamarin binding).
        /// </summary>
        public static void ShaderSource(int shader, int count, string[] @string, ref int length)
        {
            glShaderSource((uint)shader, count, @string, ref length);
        }

        public static void CompileShader(int shader)
        {
            glCompileShader((uint)shader);
        }

        public static void GetShader(int shader, All pname, ref int @params)
        {
            glGetShaderiv((uint)shader, (int)pname, ref @params);
        }

        /// <summary>
        /// Like GetProgramInfoLog, for the compile log of a shader.
        /// </summary>
        public static void GetShaderInfoLog(int shader, int bufsize, ref int length, StringBuilder infolog)
        {
            byte[] buffer = new byte[Math.Max(bufsize, 1)];
            glGetShaderInfoLog((uint)shader, bufsize, ref length, buffer);
            int count = Math.Max(0, Math.Min(length, buffer.Length));
            infolog.Length = 0;
            infolog.Append(Encoding.UTF8.GetString(buffer, 0, count));
        }

        public static void DeleteShader(int shader)
        {
            glDeleteShader((uint)shader);
        }

        public static int CreateProgram()
        {
            return (int)glCreateProgram();
        }

        public static void AttachShader(int program, int shader)
        {
            glAttachShader((uint)program, (uint)shader);
        }

        public static void LinkProgram(int program)
        {
            glLinkProgram((uint)program);
        }

        public static void GetProgram(int program, All pname, ref int @params)
        {
            glGetProgramiv((uint)program, (int)pname, ref @params);
        }

        /// <summary>
        /// Writes at most bufsize bytes of the log (with its null) into infolog, replacing its
        /// content, and the length without the null into length.
        /// </summary>
        public static void GetProgramInfoLog(int program, int bufsize, ref int length, StringBuilder infolog)
        {
            byte[] buffer = new byte[Math.Max(bufsize, 1)];
            glGetProgramInfoLog((uint)program, bufsize, ref length, buffer);
            int count = Math.Max(0, Math.Min(length, buffer.Length));
            infolog.Length = 0;
            infolog.Append(Encoding.UTF8.GetString(buffer, 0, count));
        }

        public static void UseProgram(int program)
        {
            glUseProgram((uint)program);
        }

        public static void DeleteProgram(int program)
        {
            glDeleteProgram((uint)program);
        }

        public static int GetAttribLocation(int program, string name)
        {
            return glGetAttribLocation((uint)program, name);
        }

        public static int GetUniformLocation(int program, string name)
        {
            return glGetUniformLocation((uint)program, name);
        }

        #endregion

        #region Uniforms

        public static void Uniform1(int location, float x)
        {
            glUniform1f(location, x);
        }

        public static void Uniform1(int location, int x)
        {
            glUniform1i(location, x);
        }

        public static void Uniform2(int location, float x, float y)
        {
            glUniform2f(location, x, y);
        }

        public static void Uniform3(int location, float x, float y, float z)
        {
            glUniform3f(location, x, y, z);
        }

        public static void Uniform4(int location, float x, float y, float z, float w)
        {
            glUniform4f(location, x, y, z, w);
        }

        /// <summary>
        /// value is the first of count * 16 contiguous floats.
        /// </summary>
        public static void UniformMatrix4(int location, int count, bool transpose, ref float value)
        {
            glUniformMatrix4fv(location, count, (byte)(transpose ? 1 : 0), ref value);
        }

        #endregion

        #region Textures

        public static void ActiveTexture(All texture)
        {
            glActiveTexture((int)texture);
        }

        public static void BindTexture(All target, int texture)
        {
            glBindTexture((int)target, (uint)texture);
        }

        #endregion

        #region Render state

        public static void Enable(All cap)
        {
            glEnable((int)cap);
        }

        public static void Disable(All cap)
        {
            glDisable((int)cap);
        }

        public static void DepthMask(bool flag)
        {
            glDepthMask((byte)(flag ? 1 : 0));
        }

        public static void BlendFunc(All sfactor, All dfactor)
        {
            glBlendFunc((int)sfactor, (int)dfactor);
        }

        public static void BlendEquation(All mode)
        {
            glBlendEquation((int)mode);
        }

        /// <summary>
        /// The oldest error recorded since the last call (NoError when there is none).
        /// </summary>
        public static All GetError()
        {
            return (All)glGetError();
        }

        #endregion

        #region Texture data

        public static void GenTextures(int n, ref int textures)
        {
            glGenTextures(n, ref textures);
        }

        public static void DeleteTextures(int n, ref int textures)
        {
            glDeleteTextures(n, ref textures);
        }

        public static void TexParameter(All target, All pname, int param)
        {
            glTexParameteri((int)target, (int)pname, param);
        }

        public static void PixelStore(All pname, int param)
        {
            glPixelStorei((int)pname, param);
        }

        /// <summary>
        /// pixels may be IntPtr.Zero, which allocates the texture without filling it.
        /// </summary>
        public static void TexImage2D(All target, int level, int internalformat, int width, int height, int border,
            All format, All type, IntPtr pixels)
        {
            glTexImage2D((int)target, level, internalformat, width, height, border, (int)format, (int)type, pixels);
        }

        public static void TexImage2D<T>(All target, int level, int internalformat, int width, int height, int border,
            All format, All type, T[] pixels) where T : struct
        {
            GCHandle handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            try
            {
                TexImage2D(target, level, internalformat, width, height, border, format, type, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }

        public static void CompressedTexImage2D(All target, int level, All internalformat, int width, int height,
            int border, int imageSize, IntPtr data)
        {
            glCompressedTexImage2D((int)target, level, (int)internalformat, width, height, border, imageSize, data);
        }

        #endregion

        #region Framebuffer objects

        public static void GenFramebuffers(int n, ref int framebuffers)
        {
            glGenFramebuffers(n, ref framebuffers);
        }

        public static void DeleteFramebuffers(int n, ref int framebuffers)
        {
            glDeleteFramebuffers(n, ref framebuffers);
        }

        /// <summary>
        /// Framebuffer 0 is the surface's own.
        /// </summary>
        public static void BindFramebuffer(All target, int framebuffer)
        {
            glBindFramebuffer((int)target, (uint)framebuffer);
        }

        public static void FramebufferTexture2D(All target, All attachment, All textarget, int texture, int level)
        {
            glFramebufferTexture2D((int)target, (int)attachment, (int)textarget, (uint)texture, level);
        }

        public static All CheckFramebufferStatus(All target)
        {
            return (All)glCheckFramebufferStatus((int)target);
        }

        #endregion

        #region Vertex and index buffers

        public static void GenBuffers(int n, ref int buffers)
        {
            glGenBuffers(n, ref buffers);
        }

        public static void DeleteBuffers(int n, ref int buffers)
        {
            glDeleteBuffers(n, ref buffers);
        }

        public static void BindBuffer(All target, int buffer)
        {
            glBindBuffer((int)target, (uint)buffer);
        }

        /// <summary>
        /// Copies size bytes of data into the buffer bound to target.
        /// </summary>
        public static void BufferData<T>(All target, IntPtr size, T[] data, All usage) where T : struct
        {
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                glBufferData((int)target, size, handle.AddrOfPinnedObject(), (int)usage);
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// ptr is the byte offset into the bound array buffer.
        /// </summary>
        public static void VertexAttribPointer(int index, int size, All type, bool normalized, int stride, IntPtr ptr)
        {
            glVertexAttribPointer((uint)index, size, (int)type, (byte)(normalized ? 1 : 0), stride, ptr);
        }

        public static void EnableVertexAttribArray(int index)
        {
            glEnableVertexAttribArray((uint)index);
        }

        public static void DisableVertexAttribArray(int index)
        {
            glDisableVertexAttribArray((uint)index);
        }

        /// <summary>
        /// indices is the byte offset into the bound element array buffer.
        /// </summary>
        public static void DrawElements(All mode, int count, All type, IntPtr indices)
        {
            glDrawElements((int)mode, count, (int)type, indices);
        }

        #endregion

        #region Framebuffer state

        public static void Viewport(int x, int y, int width, int height)
        {
            glViewport(x, y, width, height);
        }

        public static void Scissor(int x, int y, int width, int height)
        {
            glScissor(x, y, width, height);
        }

        public static void ClearColor(float red, float green, float blue, float alpha)
        {
            glClearColor(red, green, blue, alpha);
        }

        public static void Clear(ClearBufferMask mask)
        {
            glClear((int)mask);
        }

        /// <summary>
        /// Reads a block of pixels of the current framebuffer (rows bottom-up) into pixels.
        /// </summary>
        public static void ReadPixels(int x, int y, int width, int height, All format, All type, IntPtr pixels)
        {
            glReadPixels(x, y, width, height, (int)format, (int)type, pixels);
        }

        public static void ReadPixels(int x, int y, int width, int height, All format, All type, byte[] pixels)
        {
            glReadPixels(x, y, width, height, (int)format, (int)type, pixels);
        }

        #endregion

        #region Queries

        /// <summary>
        /// The driver's string for name (Renderer, Extensions, ...), or null without a current
        /// context.
        /// </summary>
        public static string GetString(All name)
        {
            return Marshal.PtrToStringAnsi(glGetString((int)name));
        }

        #endregion

        #region Native entry points

        [DllImport(Library)]
        private static extern uint glCreateShader(int type);

        [DllImport(Library)]
        private static extern void glShaderSource(uint shader, int count,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr)] string[] strings, ref int length);

        [DllImport(Library)]
        private static extern void glCompileShader(uint shader);

        [DllImport(Library)]
        private static extern void glGetShaderiv(uint shader, int pname, ref int @params);

        [DllImport(Library)]
        private static extern void glDeleteShader(uint shader);

        [DllImport(Library)]
        private static extern void glGetShaderInfoLog(uint shader, int bufsize, ref int length, [Out] byte[] infolog);

        [DllImport(Library)]
        private static extern uint glCreateProgram();

        [DllImport(Library)]
        private static extern void glAttachShader(uint program, uint shader);

        [DllImport(Library)]
        private static extern void glLinkProgram(uint program);

        [DllImport(Library)]
        private static extern void glGetProgramiv(uint program, int pname, ref int @params);

        [DllImport(Library)]
        private static extern void glGetProgramInfoLog(uint program, int bufsize, ref int length, [Out] byte[] infolog);

        [DllImport(Library)]
        private static extern void glUseProgram(uint program);

        [DllImport(Library)]
        private static extern void glDeleteProgram(uint program);

        [DllImport(Library)]
        private static extern int glGetAttribLocation(uint program, [MarshalAs(UnmanagedType.LPUTF8Str)] string name);

        [DllImport(Library)]
        private static extern int glGetUniformLocation(uint program, [MarshalAs(UnmanagedType.LPUTF8Str)] string name);

        [DllImport(Library)]
        private static extern void glUniform1f(int location, float x);

        [DllImport(Library)]
        private static extern void glUniform1i(int location, int x);

        [DllImport(Library)]
        private static extern void glUniform2f(int location, float x, float y);

        [DllImport(Library)]
        private static extern void glUniform3f(int location, float x, float y, float z);

        [DllImport(Library)]
        private static extern void glUniform4f(int location, float x, float y, float z, float w);

        [DllImport(Library)]
        private static extern void glUniformMatrix4fv(int location, int count, byte transpose, ref float value);

        [DllImport(Library)]
        private static extern void glActiveTexture(int texture);

        [DllImport(Library)]
        private static extern void glBindTexture(int target, uint texture);

        [DllImport(Library)]
        private static extern void glViewport(int x, int y, int width, int height);

        [DllImport(Library)]
        private static extern void glScissor(int x, int y, int width, int height);

        [DllImport(Library)]
        private static extern void glClearColor(float red, float green, float blue, float alpha);

        [DllImport(Library)]
        private static extern void glClear(int mask);

        [DllImport(Library)]
        private static extern void glReadPixels(int x, int y, int width, int height, int format, int type, IntPtr pixels);

        [DllImport(Library)]
        private static extern void glReadPixels(int x, int y, int width, int height, int format, int type, [Out] byte[] pixels);

        [DllImport(Library)]
        private static extern IntPtr glGetString(int name);

        [DllImport(Library)]
        private static extern void glEnable(int cap);

        [DllImport(Library)]
        private static extern void glDisable(int cap);

        [DllImport(Library)]
        private static extern void glDepthMask(byte flag);

        [DllImport(Library)]
        private static extern void glBlendFunc(int sfactor, int dfactor);

        [DllImport(Library)]
        private static extern void glBlendEquation(int mode);

        [DllImport(Library)]
        private static extern int glGetError();

        [DllImport(Library)]
        private static extern void glGenTextures(int n, ref int textures);

        [DllImport(Library)]
        private static extern void glDeleteTextures(int n, ref int textures);

        [DllImport(Library)]
        private static extern void glTexParameteri(int target, int pname, int param);

        [DllImport(Library)]
        private static extern void glPixelStorei(int pname, int param);

        [DllImport(Library)]
        private static extern void glTexImage2D(int target, int level, int internalformat, int width, int height,
            int border, int format, int type, IntPtr pixels);

        [DllImport(Library)]
        private static extern void glCompressedTexImage2D(int target, int level, int internalformat, int width,
            int height, int border, int imageSize, IntPtr data);

        [DllImport(Library)]
        private static extern void glGenFramebuffers(int n, ref int framebuffers);

        [DllImport(Library)]
        private static extern void glDeleteFramebuffers(int n, ref int framebuffers);

        [DllImport(Library)]
        private static extern void glBindFramebuffer(int target, uint framebuffer);

        [DllImport(Library)]
        private static extern void glFramebufferTexture2D(int target, int attachment, int textarget, uint texture, int level);

        [DllImport(Library)]
        private static extern int glCheckFramebufferStatus(int target);

        [DllImport(Library)]
        private static extern void glGenBuffers(int n, ref int buffers);

        [DllImport(Library)]
        private static extern void glDeleteBuffers(int n, ref int buffers);

        [DllImport(Library)]
        private static extern void glBindBuffer(int target, uint buffer);

        [DllImport(Library)]
        private static extern void glBufferData(int target, IntPtr size, IntPtr data, int usage);

        [DllImport(Library)]
        private static extern void glVertexAttribPointer(uint index, int size, int type, byte normalized, int stride, IntPtr pointer);

        [DllImport(Library)]
        private static extern void glEnableVertexAttribArray(uint index);

        [DllImport(Library)]
        private static extern void glDisableVertexAttribArray(uint index);

        [DllImport(Library)]
        private static extern void glDrawElements(int mode, int count, int type, IntPtr indices);

        #endregion
    }
}
