/*
 * Byte-packed Unicode reply record from native interop with a ticket, error number, amount, expiry
 * time and dwLive. The message and QR-code strings are inline buffers of 128 and 2048 characters.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace OFD_Prisabex
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct OderResponse
    {
        public UInt32 dwSize;
        public UInt32 dwTicket;
        public UInt32 nErrno;
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string wszMsg;
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 2048)]
        public string wszQrCode;
        public UInt32 dwAmount;
        public Int64 tExpireTime;
        public UInt32 dwLive;
    };
}
