/*
 * Declares one abstract method that subclasses implement to start the main routine.
 */
using Android.Content;
using Android.Runtime;

using BralaVan;

namespace Delta.Platforms.MonoDroid
{
    public abstract class MonoDroidMainStarter
    {
        public abstract void StartMainMethod();
    }
}
