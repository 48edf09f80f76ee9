/*
 * Byte-packed Unicode struct for native interop: a size field, an inline 128-character app-id
 * buffer and a 64-bit value.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace OFD_Prisabex
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct EnvInfo
    {
        public UInt32 dwSize;
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string wszAppId;
        public UInt64 u64Qid;
    };
    
}
