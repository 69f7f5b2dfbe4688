/*
 * Wraps an Android surface holder as an OpenTK window info. The graphics context casts the window
 * to this type and creates its EGL surface from Holder, and Dispose releases nothing.
 */
using System;

using Android.Runtime;
using Android.Views;

using OpenTK.Platform;

namespace Delta.Platforms.MonoDroid
{
    [Preserve( AllMembers = true )]
    internal class SurfaceWindow : IDisposable, IWindowInfo
    {
        public readonly ISurfaceHolder Holder;

        public SurfaceWindow( ISurfaceHolder setHolder )
        {
            Holder = setHolder;
        }

        public void Dispose()
        {
        }
    }
}
