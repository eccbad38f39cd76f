/*
 * Binds the native EOS_Initialize entry point, passing Android initialize options by reference and
 * returning a Result.
 */
using System.Runtime.InteropServices;

namespace Epic.OnlineServices
{
    public static class AndroidBindings
    {
        [DllImport("EOSSDK-Win64-Shipping", EntryPoint = "EOS_Initialize")]
        internal static extern Result EOS_Initialize(ref Platform.AndroidInitializeOptionsInternal options);
    }
}
