/*
 * Declares P/Invoke entries to the C runtime memcpy and memset exported by ntdll.dll, with the
 * cdecl convention.
 */
using System;
using System.Runtime.InteropServices;


namespace XNetSocketClient
{
    class Win32
    {
        [DllImport("ntdll.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr memcpy(IntPtr dst, IntPtr src, int count);
        /// <summary>
        /// The same native memcpy taking raw byte pointers, used by BufWriter's pointer Write.
        /// </summary>
        [DllImport("ntdll.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
        public unsafe extern static byte* memcpy(byte* dst, byte* src, int count);
        [DllImport("ntdll.dll", EntryPoint = "memset", CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr memset(IntPtr dst, int filler, int count);
    }
}
