// Stand-in for OpenTK.Graphics.ES20 of Xamarin's OpenTK-1.0 for Android (GL, All, ClearBufferMask):
// the members the project calls, each handed to Mesa's OpenGL ES 2.0 library (libGLESv2.so.2).
// The ref forms of GetShader/GetProgram/GetProgramInfoLog and the string name forms of
// Get*Location are those the project's code is written against. ClearColor, Clear and ReadPixels
// (with the All values Rgba and UnsignedByte) are here for tests, which draw and read back.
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
        Texture2D = 0x0DE1,
        UnsignedByte = 0x1401,
        Rgba = 0x1908,
        Renderer = 0x1F01,
        Extensions = 0x1F03,
        Texture0 = 0x84C0,
        FragmentShader = 0x8B30,
        VertexShader = 0x8B31,
        CompileStatus = 0x8B81,
        LinkStatus = 0x8B82,
        InfoLogLength = 0x8B84,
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

        #endregion
    }
}
