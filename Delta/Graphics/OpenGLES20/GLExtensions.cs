/*
 * Declares delegate types that fix the native signature of each optional OpenGL ES extension entry
 * point, one public static field of each type grouped by extension, and an enum of draw-buffer
 * values used by one of those signatures. The UnmanagedFunctionPointer attribute on every type
 * tells the runtime how to marshal arguments when a native address is wrapped, for example by
 * Marshal.GetDelegateForFunctionPointer. Callers reach the driver by invoking a field directly, so
 * all argument checking, buffer sizing and pinning rests with the caller. The fields share no
 * state with each other, and any pairing between them, such as map before unmap, is a rule the
 * caller keeps.
 */
#region Using Directives

using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

#endregion

namespace Delta.Graphics.OpenGLES20
{
    /// <summary>
    /// Holds one static delegate field per optional driver entry point. No member of this class
    /// assigns any field, so each stays null until it is set elsewhere. Invoking a null delegate
    /// throws NullReferenceException, so check a field before calling it and treat null as the
    /// feature being absent.
    /// </summary>
    internal class GLExtensions
    {
        #region Fields

        /// <summary>
        /// Every delegate below shares this convention. It must match the convention the native
        /// library uses for its exported functions, and changing it changes how every function
        /// pointer wrapped here is called.
        /// </summary>
        const CallingConvention CallConv = CallingConvention.StdCall;

        #region Delegates

        /// <summary>
        /// SuppressUnmanagedCodeSecurity removes the per-call security demand on the
        /// managed-to-native transition. This keeps overhead down for entry points that may run
        /// many times per frame.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlAlphaFuncAMD(AmdAlphaTest func, float reference);
        /// <summary>
        /// monitor takes a name written by GenPerfMonitorsAMD. Nothing is returned, so a bad name
        /// surfaces only through the driver's error state on a later query.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlBeginPerfMonitorAMD(uint monitor);
        /// <summary>
        /// This type and GlBindVertexArrayOES have identical parameters but are distinct delegate
        /// types, so an instance of one cannot be stored in the other's field without wrapping it
        /// in a new delegate.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlBindVertexArray(uint array);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlBindVertexArrayOES(uint array);
        /// <summary>
        /// Source and destination are each given as two corner points, so src (0,0)-(640,480) to
        /// dst (0,0)-(320,240) halves each dimension. mask is a plain uint bit set, while filter is
        /// typed.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlBlitFramebufferANGLE(int srcX0, int srcY0, int srcX1, int srcY1, int dstX0, int dstY0, int dstX1, int dstY1, uint mask, AngleFramebufferBlit filter);
        /// <summary>
        /// data is an untyped pointer, so any blittable buffer can be passed, and it must hold
        /// imageSize bytes. target and internalformat share the OesTexture3d type, so the compiler
        /// cannot catch the two being swapped.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlCompressedTexImage3DOES(OesTexture3d target, int level, OesTexture3d internalformat, int width, int height, int depth, int border, int imageSize, void* data);
        /// <summary>
        /// The updated region spans xoffset to xoffset + width - 1 on each axis. xoffset = 4 with
        /// width = 8 covers texels 4 through 11, and the same rule holds for y and z.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlCompressedTexSubImage3DOES(OesTexture3d target, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, OesTexture3d format, int imageSize, void* data);
        /// <summary>
        /// No pointer is passed. The pixels come from a width by height rectangle at x, y of the
        /// current read framebuffer and land in the single slice at zoffset.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlCopyTexSubImage3DOES(OesTexture3d target, int level, int xoffset, int yoffset, int zoffset, int x, int y, int width, int height);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlCoverageMaskNV(bool mask);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlCoverageOperationNV(NvCoverageSample operation);
        /// <summary>
        /// The returned uint is the new path name. commands is read as numCommands entries of the
        /// type selected by datatype, so the memory behind the IntPtr must stay valid and hold that
        /// many entries for the call.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate uint GlCreatePathNV(NvDrawPath datatype, int numCommands, IntPtr commands);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate uint GlCreatePathProgramNV();
        /// <summary>
        /// Returns the name of a new path buffer sized by capacity. That name is what
        /// DrawPathbufferNV, PathbufferPathNV and PathbufferPositionNV take as buffer.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate uint GlCreatePathbufferNV(int capacity);
        /// <summary>
        /// Raw pointer parameters pass the address itself, and the driver reads or writes through
        /// it directly. The memory must stay fixed for the whole call, through stackalloc, a fixed
        /// block or a pinned handle, and must hold at least n elements.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlDeleteFencesNV(int n, [Out] uint* fences);
        /// <summary>
        /// Path and path buffer deletes take one name each, unlike the fence, monitor and vertex
        /// array deletes, which take a count and an array.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlDeletePathNV(uint path);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlDeletePathbufferNV(uint buffer);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlDeletePerfMonitorsAMD(int n, [Out] uint* monitors);
        /// <summary>
        /// n is how many names arrays points to. Deleting 3 names needs 3 consecutive uints, the
        /// same 12 bytes that generating them used.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlDeleteVertexArrays(int n, [Out] uint* arrays);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlDeleteVertexArraysOES(int n, [Out] uint* arrays);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlDisableDriverControlQCOM(uint driverControl);
        /// <summary>
        /// attachments points to numAttachments enum values, so discarding two attachments means
        /// numAttachments = 2 and a pointer to two values in a row.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlDiscardFramebufferEXT(ExtDiscardFramebuffer target, int numAttachments, [Out] ExtDiscardFramebuffer* attachments);
        /// <summary>
        /// bufs holds n values of the uint-based ArbDrawBuffers enum, 4 bytes each, so n = 2 needs
        /// 8 bytes. Entry i names where fragment output i is written.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlDrawBuffersARB(int n, [Out] ArbDrawBuffers* bufs);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlDrawPathNV(uint path, NvDrawPath mode);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlDrawPathbufferNV(uint buffer, NvDrawPath mode);
        /// <summary>
        /// image is passed as an opaque address and never read on the managed side. target uses the
        /// broad All enum, so any member of that enum compiles here.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlEGLImageTargetRenderbufferStorageOES(OpenTK.Graphics.ES20.All target, void* image);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlEGLImageTargetTexture2DOES(OpenTK.Graphics.ES20.All target, void* image);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlEnableDriverControlQCOM(uint driverControl);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlEndPerfMonitorAMD(uint monitor);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlEndTilingQCOM(uint preserveMask);
        /// <summary>
        /// parameters is where the driver writes a pointer, so pass the address of a pinned IntPtr
        /// variable, not the IntPtr value itself.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlExtGetBufferPointervQCOM(QcomExtendedGet target, IntPtr parameters);
        /// <summary>
        /// buffers must have room for maxBuffers uints, so maxBuffers = 8 needs 32 bytes, and
        /// numBuffers receives a count. The framebuffer, program, renderbuffer, shader and texture
        /// queries below share this shape.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlExtGetBuffersQCOM([Out] uint* buffers, int maxBuffers, [Out] int* numBuffers);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlExtGetFramebuffersQCOM([Out] uint* framebuffers, int maxFramebuffers, [Out] int* numFramebuffers);
        /// <summary>
        /// A StringBuilder marked Out is marshaled as a native buffer sized from its Capacity, in
        /// ANSI characters because no CharSet is set, and the text is copied back up to the first
        /// null. length receives a separate count.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlExtGetProgramBinarySourceQCOM(uint program, OpenTK.Graphics.ES20.All shadertype, [Out] StringBuilder source, [Out] int* length);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlExtGetProgramsQCOM([Out] uint* programs, int maxPrograms, [Out] int* numPrograms);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlExtGetRenderbuffersQCOM([Out] uint* renderbuffers, int maxRenderbuffers, [Out] int* numRenderbuffers);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlExtGetShadersQCOM([Out] uint* shaders, int maxShaders, [Out] int* numShaders);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlExtGetTexLevelParameterivQCOM(uint texture, QcomExtendedGet face, int level, QcomExtendedGet pname, [Out] int* parameters);
        /// <summary>
        /// texels must hold the whole region: a 4 by 4 by 1 region of 4-byte texels needs 64 bytes.
        /// format and type decide the bytes per texel.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlExtGetTexSubImageQCOM(QcomExtendedGet target, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, QcomExtendedGet format, QcomExtendedGet type, void* texels);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlExtGetTexturesQCOM([Out] uint* textures, int maxTextures, [Out] int* numTextures);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate bool GlExtIsProgramBinaryQCOM(uint program);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlExtTexObjectStateOverrideiQCOM(QcomExtendedGet target, QcomExtendedGet pname, int param);
        /// <summary>
        /// Only a fence name from GenFencesNV that has been placed with SetFenceNV is meaningful
        /// here and in TestFenceNV.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlFinishFenceNV(uint fence);
        /// <summary>
        /// parameters points to float values, and how many are read depends on pname, so the buffer
        /// must match the parameter chosen.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlFogfvAMD(AmdFogBlend pname, [Out] float* parameters);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlFramebufferTexture2DMultisampleIMG(ImgMultisampledRenderToTexture target, ImgMultisampledRenderToTexture attachment, ImgMultisampledRenderToTexture textarget, uint texture, int level, int samples);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlFramebufferTexture3DOES(OesTexture3d target, OesTexture3d attachment, OesTexture3d textarget, uint texture, int level, int zoffset);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlFramebufferTextureLayerEXT(ExtTextureArray target, ExtTextureArray attachment, uint texture, int level, int layer);
        /// <summary>
        /// offset, width and height are IntPtr, so their size follows the process: 4 bytes in a
        /// 32-bit process and 8 in a 64-bit one. Passing an int would not match this layout.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlFramebufferVertexAttribArrayNV(NvFramebufferVertexAttribArray target, NvFramebufferVertexAttribArray attachment, NvFramebufferVertexAttribArray buffertarget, uint bufferobject, int size, NvFramebufferVertexAttribArray type, bool normalized, IntPtr offset, IntPtr width, IntPtr height, int stride);
        /// <summary>
        /// The driver writes n new names into fences. Those same names, with the same count, are
        /// what DeleteFencesNV later takes.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlGenFencesNV(int n, [Out] uint* fences);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlGenPerfMonitorsAMD(int n, [Out] uint* monitors);
        /// <summary>
        /// n is the number of names to generate, and arrays must have room for n uints, so n = 3
        /// needs 12 bytes.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlGenVertexArrays(int n, [Out] uint* arrays);
        /// <summary>
        /// Same layout as GlGenVertexArrays. Names from this OES call go to BindVertexArrayOES,
        /// DeleteVertexArraysOES and IsVertexArrayOES.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlGenVertexArraysOES(int n, [Out] uint* arrays);
        /// <summary>
        /// As with the QCOM buffer pointer query, parameters is the address of a pointer-sized slot
        /// that receives the mapped address.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlGetBufferPointervOES(OesMapbuffer target, OesMapbuffer pname, IntPtr parameters);
        /// <summary>
        /// img receives the compressed bytes of one level, so it must be at least as large as that
        /// level's compressed size.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlGetCompressedTexImageNV(NvGetTexImage target, int level, void* img);
        /// <summary>
        /// The native buffer is allocated from the StringBuilder's Capacity, so Capacity must be at
        /// least bufSize. For bufSize = 256, create the builder with capacity 256.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlGetDriverControlStringQCOM(uint driverControl, int bufSize, [Out] int* length, [Out] StringBuilder driverControlString);
        /// <summary>
        /// The count pointer comes first here, before size and driverControls, unlike the QCOM
        /// extended-get queries where the array comes first.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlGetDriverControlsQCOM([Out] int* num, int size, [Out] uint* driverControls);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlGetFenceivNV(uint fence, NvFence pname, [Out] int* parameters);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlGetFixedvAMD(Apientryp pname, [Out] int* parameters);
        /// <summary>
        /// param is a long pointer, so each value written takes 8 bytes, and room for 3 values
        /// needs 24 bytes.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlGetMemoryStatsQCOM(QcomMemoryExtension pname, QcomMemoryExtension usage, [Out] long* param);
        /// <summary>
        /// dataSize is the capacity of data in bytes, not in elements, and bytesWritten receives
        /// the bytes actually stored. Room for 4 uint values means dataSize = 16.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlGetPerfMonitorCounterDataAMD(uint monitor, AmdPerformanceMonitor pname, int dataSize, [Out] uint* data, [Out] int* bytesWritten);
        /// <summary>
        /// data is untyped because the type and size of what is written depend on pname, so the
        /// caller sizes the buffer for the pname used.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlGetPerfMonitorCounterInfoAMD(uint group, uint counter, AmdPerformanceMonitor pname, void* data);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlGetPerfMonitorCounterStringAMD(uint group, uint counter, int bufSize, [Out] int* length, [Out] StringBuilder counterString);
        /// <summary>
        /// numCounters and maxActiveCounters are written counts, counterSize caps how many ids go
        /// into counters, and counters needs room for counterSize uints.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlGetPerfMonitorCountersAMD(uint group, [Out] int* numCounters, [Out] int* maxActiveCounters, int counterSize, [Out] uint* counters);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlGetPerfMonitorGroupStringAMD(uint group, int bufSize, [Out] int* length, [Out] StringBuilder groupString);
        /// <summary>
        /// numGroups receives the total number available, while groupsSize caps how many ids are
        /// written into groups.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlGetPerfMonitorGroupsAMD([Out] int* numGroups, int groupsSize, [Out] uint* groups);
        /// <summary>
        /// binary receives up to bufSize bytes, length the bytes written and binaryFormat the
        /// format. Keep length and binaryFormat, because ProgramBinaryOES needs both to load the
        /// binary back.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlGetProgramBinaryOES(uint program, int bufSize, [Out] int* length, [Out] OesGetProgramBinary* binaryFormat, void* binary);
        /// <summary>
        /// maxcount caps how many 8-byte values go into param, and count receives how many were
        /// written.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlGetSizedMemoryStatsQCOM(int maxcount, [Out] int* count, [Out] long* param);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlGetTexImageNV(NvGetTexImage target, int level, NvGetTexImage format, NvGetTexImage type, void* img);
        /// <summary>
        /// Float and int forms of the same query. They differ only in the pointer type, so each
        /// value written takes 4 bytes in both.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlGetTexLevelParameterfvNV(NvGetTexImage target, int level, NvGetTexImage pname, [Out] float* parameters);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlGetTexLevelParameterivNV(NvGetTexImage target, int level, NvGetTexImage pname, [Out] int* parameters);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate bool GlIsFenceNV(uint fence);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate bool GlIsVertexArray(uint array);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate bool GlIsVertexArrayOES(uint array);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlLogicOpAMD(AmdLogicOp op);
        /// <summary>
        /// The returned IntPtr is where the buffer's data can be read or written, through
        /// Marshal.Copy or an unsafe cast. It stays usable only until UnmapBufferOES is called for
        /// the same target.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate IntPtr GlMapBufferOES(OesMapbuffer target, OesMapbuffer access);
        /// <summary>
        /// first and count each point to primcount ints. primcount = 2 with first {0, 6} and count
        /// {6, 3} draws vertices 0 to 5, then 6 to 8.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlMultiDrawArraysEXT(OpenTK.Graphics.ES20.All mode, [Out] int* first, [Out] int* count, int primcount);
        /// <summary>
        /// count holds primcount index counts, and indices is the address of primcount pointers,
        /// one per draw, each to an index list of the given type.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlMultiDrawElementsEXT(OpenTK.Graphics.ES20.All mode, [Out] int* count, OpenTK.Graphics.ES20.All type, IntPtr indices, int primcount);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlPathMatrixNV(NvDrawPath target, [Out] float* value);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlPathParameterfNV(uint path, NvDrawPath paramType, float param);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlPathParameteriNV(uint path, NvDrawPath paramType, int param);
        /// <summary>
        /// vertices is passed as a raw address, so the memory behind it must stay valid for the
        /// whole call.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlPathVerticesNV(uint path, IntPtr vertices);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlPathbufferPathNV(uint buffer, int index, uint path);
        /// <summary>
        /// index picks the slot in the path buffer. PathbufferPathNV fills that slot's path and
        /// this call sets its position.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlPathbufferPositionNV(uint buffer, int index, float x, float y);
        /// <summary>
        /// binaryFormat, binary and length must be the values GetProgramBinaryOES produced. length
        /// counts bytes of binary.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlProgramBinaryOES(uint program, OesGetProgramBinary binaryFormat, void* binary, int length);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlReadBufferNV(NvReadBuffer mode);
        /// <summary>
        /// The ANGLE, APPLE and IMG forms share this parameter order and differ only in enum types,
        /// so picking among them needs only a field null check.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlRenderbufferStorageMultisampleANGLE(AngleFramebufferMultisample target, int samples, AngleFramebufferMultisample internalformat, int width, int height);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlRenderbufferStorageMultisampleAPPLE(AppleFramebufferMultisample target, int samples, AppleFramebufferMultisample internalformat, int width, int height);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlRenderbufferStorageMultisampleIMG(ImgMultisampledRenderToTexture target, int samples, ImgMultisampledRenderToTexture internalformat, int width, int height);
        /// <summary>
        /// There are no arguments, so the call acts on whatever framebuffers are bound when it
        /// runs.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlResolveMultisampleFramebufferAPPLE();
        /// <summary>
        /// countersList holds numCounters ids from GetPerfMonitorCountersAMD for the given group,
        /// and enable chooses whether they are added to or removed from the monitor.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlSelectPerfMonitorCountersAMD(uint monitor, bool enable, uint group, int numCounters, [Out] uint* countersList);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlSetFenceNV(uint fence, NvFence condition);
        /// <summary>
        /// The region uses unsigned values, so a negative int cast to uint becomes a very large
        /// value, not an error on the managed side.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate void GlStartTilingQCOM(uint x, uint y, uint width, uint height, uint preserveMask);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate bool GlTestFenceNV(uint fence);
        /// <summary>
        /// pixels must hold width times height times depth texels in the given format and type, so
        /// 8 by 8 by 4 at 4 bytes per texel needs 1024 bytes.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlTexImage3DOES(OesTexture3d target, int level, OesTexture3d internalformat, int width, int height, int depth, int border, OesTexture3d format, OesTexture3d type, void* pixels);
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public unsafe delegate void GlTexSubImage3DOES(OesTexture3d target, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, OesTexture3d format, OesTexture3d type, void* pixels);
        /// <summary>
        /// Returns false when the buffer contents were lost while mapped, and the data must then be
        /// written again.
        /// </summary>
        [UnmanagedFunctionPointer(CallConv), SuppressUnmanagedCodeSecurity]
        public delegate bool GlUnmapBufferOES(OesMapbuffer target);

        #endregion

        #region Exported functions

        #region AMD_alpha_test

        /// <summary>
        /// Takes the comparison as a typed AmdAlphaTest and the reference as a float.
        /// </summary>
        public static GlAlphaFuncAMD AlphaFuncAMD;

        #endregion

        #region AMD_fog_blend

        /// <summary>
        /// The array behind the pointer is read for the chosen pname.
        /// </summary>
        public static GlFogfvAMD FogfvAMD;

        #endregion

        #region AMD_logic_op

        public static GlLogicOpAMD LogicOpAMD;

        #endregion

        #region AMD_performance_monitor

        /// <summary>
        /// Use a monitor in this order: generate it with GenPerfMonitorsAMD and choose counters
        /// with SelectPerfMonitorCountersAMD. Then call BeginPerfMonitorAMD and EndPerfMonitorAMD,
        /// and read results with GetPerfMonitorCounterDataAMD only after End. Group and counter ids
        /// come from GetPerfMonitorGroupsAMD and GetPerfMonitorCountersAMD.
        /// </summary>
        public static GlBeginPerfMonitorAMD BeginPerfMonitorAMD;
        /// <summary>
        /// Each field in this group is set on its own, so a non-null BeginPerfMonitorAMD does not
        /// imply this field or any other here is non-null.
        /// </summary>
        public static GlDeletePerfMonitorsAMD DeletePerfMonitorsAMD;
        public static GlEndPerfMonitorAMD EndPerfMonitorAMD;
        public static GlGenPerfMonitorsAMD GenPerfMonitorsAMD;
        /// <summary>
        /// Read results only after EndPerfMonitorAMD, with dataSize counted in bytes as its
        /// delegate describes.
        /// </summary>
        public static GlGetPerfMonitorCounterDataAMD GetPerfMonitorCounterDataAMD;
        public static GlGetPerfMonitorCounterInfoAMD GetPerfMonitorCounterInfoAMD;
        public static GlGetPerfMonitorCountersAMD GetPerfMonitorCountersAMD;
        public static GlGetPerfMonitorCounterStringAMD GetPerfMonitorCounterStringAMD;
        public static GlGetPerfMonitorGroupsAMD GetPerfMonitorGroupsAMD;
        public static GlGetPerfMonitorGroupStringAMD GetPerfMonitorGroupStringAMD;
        public static GlSelectPerfMonitorCountersAMD SelectPerfMonitorCountersAMD;

        #endregion

        #region ANGLE_framebuffer_blit

        /// <summary>
        /// Blits between framebuffers using the corner-pair layout of its delegate.
        /// </summary>
        public static GlBlitFramebufferANGLE BlitFramebufferANGLE;

        #endregion

        #region ANGLE_framebuffer_multisample

        /// <summary>
        /// A caller choosing multisample storage can test this field, then the APPLE and IMG
        /// fields, since all three share one parameter layout.
        /// </summary>
        public static GlRenderbufferStorageMultisampleANGLE RenderbufferStorageMultisampleANGLE;

        #endregion

        #region Fixed point queries

        public static GlGetFixedvAMD GetFixedvAMD;

        #endregion

        #region APPLE_framebuffer_multisample

        public static GlRenderbufferStorageMultisampleAPPLE RenderbufferStorageMultisampleAPPLE;
        /// <summary>
        /// Takes no arguments, so the framebuffers it works on must already be bound.
        /// </summary>
        public static GlResolveMultisampleFramebufferAPPLE ResolveMultisampleFramebufferAPPLE;

        #endregion

        #region ARB_draw_buffers

        /// <summary>
        /// Its bufs pointer takes ArbDrawBuffers values, the enum declared at the end of this
        /// namespace.
        /// </summary>
        public static GlDrawBuffersARB DrawBuffersARB;

        #endregion

        #region EXT_discard_framebuffer

        public static GlDiscardFramebufferEXT DiscardFramebufferEXT;

        #endregion

        #region EXT_multi_draw_arrays

        /// <summary>
        /// Each call draws primcount ranges taken from the first and count arrays.
        /// </summary>
        public static GlMultiDrawArraysEXT MultiDrawArraysEXT;
        public static GlMultiDrawElementsEXT MultiDrawElementsEXT;

        #endregion

        #region EXT_texture_array

        public static GlFramebufferTextureLayerEXT FramebufferTextureLayerEXT;

        #endregion

        #region IMG_multisampled_render_to_texture

        /// <summary>
        /// Pairs with RenderbufferStorageMultisampleIMG in the same group, and each can be null on
        /// its own.
        /// </summary>
        public static GlFramebufferTexture2DMultisampleIMG FramebufferTexture2DMultisampleIMG;
        public static GlRenderbufferStorageMultisampleIMG RenderbufferStorageMultisampleIMG;

        #endregion

        #region NV_coverage_sample

        public static GlCoverageMaskNV CoverageMaskNV;
        public static GlCoverageOperationNV CoverageOperationNV;

        #endregion

        #region NV_path_rendering

        /// <summary>
        /// Names returned by the create calls here are released one at a time by the matching
        /// delete, DeletePathNV or DeletePathbufferNV.
        /// </summary>
        public static GlCreatePathbufferNV CreatePathbufferNV;
        public static GlCreatePathNV CreatePathNV;
        public static GlCreatePathProgramNV CreatePathProgramNV;
        public static GlDeletePathbufferNV DeletePathbufferNV;
        public static GlDeletePathNV DeletePathNV;
        public static GlDrawPathbufferNV DrawPathbufferNV;
        public static GlDrawPathNV DrawPathNV;
        public static GlPathbufferPathNV PathbufferPathNV;
        public static GlPathbufferPositionNV PathbufferPositionNV;
        public static GlPathMatrixNV PathMatrixNV;
        public static GlPathParameterfNV PathParameterfNV;
        public static GlPathParameteriNV PathParameteriNV;
        public static GlPathVerticesNV PathVerticesNV;

        #endregion

        #region NV_fence

        /// <summary>
        /// The fence calls work on names from GenFencesNV, and DeleteFencesNV takes them back as a
        /// count and an array.
        /// </summary>
        public static GlDeleteFencesNV DeleteFencesNV;
        public static GlFinishFenceNV FinishFenceNV;
        public static GlGenFencesNV GenFencesNV;
        public static GlGetFenceivNV GetFenceivNV;
        public static GlIsFenceNV IsFenceNV;
        public static GlSetFenceNV SetFenceNV;
        public static GlTestFenceNV TestFenceNV;

        #endregion

        #region NV_framebuffer_vertex_attrib_array

        /// <summary>
        /// Its delegate takes three IntPtr values whose size depends on the process.
        /// </summary>
        public static GlFramebufferVertexAttribArrayNV FramebufferVertexAttribArrayNV;

        #endregion

        #region NV_get_tex_image

        public static GlGetCompressedTexImageNV GetCompressedTexImageNV;
        public static GlGetTexImageNV GetTexImageNV;
        public static GlGetTexLevelParameterfvNV GetTexLevelParameterfvNV;
        public static GlGetTexLevelParameterivNV GetTexLevelParameterivNV;

        #endregion

        #region NV_read_buffer

        /// <summary>
        /// Takes one typed NvReadBuffer value.
        /// </summary>
        public static GlReadBufferNV ReadBufferNV;

        #endregion

        #region OES_EGL_image

        public static GlEGLImageTargetRenderbufferStorageOES EGLImageTargetRenderbufferStorageOES;
        public static GlEGLImageTargetTexture2DOES EGLImageTargetTexture2DOES;

        #endregion

        #region OES_get_program_binary

        /// <summary>
        /// The two fields form a round trip: the output of GetProgramBinaryOES is the input of
        /// ProgramBinaryOES.
        /// </summary>
        public static GlGetProgramBinaryOES GetProgramBinaryOES;
        public static GlProgramBinaryOES ProgramBinaryOES;

        #endregion

        #region OES_mapbuffer

        public static GlGetBufferPointervOES GetBufferPointervOES;
        /// <summary>
        /// Calls pair up: after MapBufferOES, the pointer it returned is used, then UnmapBufferOES
        /// is called for the same target and its result checked.
        /// </summary>
        public static GlMapBufferOES MapBufferOES;
        public static GlUnmapBufferOES UnmapBufferOES;

        #endregion

        #region OES_texture_3D

        /// <summary>
        /// All six calls type their enums as OesTexture3d, so target, format and type arguments
        /// come from the same enum.
        /// </summary>
        public static GlCompressedTexImage3DOES CompressedTexImage3DOES;
        public static GlCompressedTexSubImage3DOES CompressedTexSubImage3DOES;
        public static GlCopyTexSubImage3DOES CopyTexSubImage3DOES;
        public static GlFramebufferTexture3DOES FramebufferTexture3DOES;
        public static GlTexImage3DOES TexImage3DOES;
        public static GlTexSubImage3DOES TexSubImage3DOES;

        #endregion

        #region OES_vertex_array_object

        /// <summary>
        /// These four take names only from each other: a name from GenVertexArraysOES goes to
        /// BindVertexArrayOES, not to BindVertexArray.
        /// </summary>
        public static GlBindVertexArrayOES BindVertexArrayOES;
        public static GlDeleteVertexArraysOES DeleteVertexArraysOES;
        public static GlGenVertexArraysOES GenVertexArraysOES;
        public static GlIsVertexArrayOES IsVertexArrayOES;

        #endregion

        #region QCOM_driver_control

        public static GlDisableDriverControlQCOM DisableDriverControlQCOM;
        public static GlEnableDriverControlQCOM EnableDriverControlQCOM;
        /// <summary>
        /// Its count pointer comes before the array in the argument list.
        /// </summary>
        public static GlGetDriverControlsQCOM GetDriverControlsQCOM;
        public static GlGetDriverControlStringQCOM GetDriverControlStringQCOM;

        #endregion

        #region QCOM_extended_get

        /// <summary>
        /// Most of the get calls here write a count through a pointer and fill an array capped by a
        /// max argument.
        /// </summary>
        public static GlExtGetBufferPointervQCOM ExtGetBufferPointervQCOM;
        public static GlExtGetBuffersQCOM ExtGetBuffersQCOM;
        public static GlExtGetFramebuffersQCOM ExtGetFramebuffersQCOM;
        public static GlExtGetRenderbuffersQCOM ExtGetRenderbuffersQCOM;
        public static GlExtGetTexLevelParameterivQCOM ExtGetTexLevelParameterivQCOM;
        public static GlExtGetTexSubImageQCOM ExtGetTexSubImageQCOM;
        public static GlExtGetTexturesQCOM ExtGetTexturesQCOM;
        public static GlExtTexObjectStateOverrideiQCOM ExtTexObjectStateOverrideiQCOM;
        public static GlExtGetProgramBinarySourceQCOM ExtGetProgramBinarySourceQCOM;
        public static GlExtGetProgramsQCOM ExtGetProgramsQCOM;
        public static GlExtGetShadersQCOM ExtGetShadersQCOM;
        public static GlExtIsProgramBinaryQCOM ExtIsProgramBinaryQCOM;

        #endregion

        #region QCOM_memory_object_extension

        /// <summary>
        /// Both fields write 8-byte long values.
        /// </summary>
        public static GlGetMemoryStatsQCOM GetMemoryStatsQCOM;
        public static GlGetSizedMemoryStatsQCOM GetSizedMemoryStatsQCOM;

        #endregion

        #region QCOM_tiled_rendering

        /// <summary>
        /// Declared before StartTilingQCOM but called after it, to close a region started there.
        /// </summary>
        public static GlEndTilingQCOM EndTilingQCOM;
        public static GlStartTilingQCOM StartTilingQCOM;

        #endregion

        #region ES_VERSION_2_0

        /// <summary>
        /// These have the same shapes as the OES vertex array set. The two sets are separate
        /// fields, so either may be present while the other is null, and a caller wanting vertex
        /// array objects has to check both.
        /// </summary>
        public static GlBindVertexArray BindVertexArray;
        public static GlDeleteVertexArrays DeleteVertexArrays;
        public static GlGenVertexArrays GenVertexArrays;
        public static GlIsVertexArray IsVertexArray;

        #endregion

        #endregion

        #endregion
    }

    /// <summary>
    ///   Provided by GL_ARB_draw_buffers: the buffers DrawBuffersARB draws into.
    /// </summary>
    public enum ArbDrawBuffers : uint
    {
        /// <summary>
        /// Unlike the four members after it, this value does not follow the DrawBufferN pattern, so
        /// code that finds a buffer by adding an index to DrawBuffer0Arb must not start from here.
        /// </summary>
        MaxDrawBuffersArb = 0x8824,
        /// <summary>
        /// The DrawBuffer values are consecutive, so buffer i is 0x8825 + i: DrawBuffer2Arb is
        /// 0x8825 + 2 = 0x8827.
        /// </summary>
        DrawBuffer0Arb = 0x8825,
        DrawBuffer1Arb = 0x8826,
        DrawBuffer2Arb = 0x8827,
        /// <summary>
        /// As the highest value listed, DrawBuffer3Arb covers index 3. A derived value for a higher
        /// index falls outside the named members.
        /// </summary>
        DrawBuffer3Arb = 0x8828
    }
}
