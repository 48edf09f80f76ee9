/*
 * Fixed-size, byte-packed Unicode order record for native interop. It holds the order id, amount
 * and creation time, user and product ids, a description and attachment, then deduction type,
 * amount, period and first deduction time, and a notify string. Each string is marshalled inline
 * in a buffer of its SizeConst characters, so longer text is cut to fit.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace OFD_Prisabex
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct OderRequest
    {
        public UInt32 dwSize;
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string wszOrderId;
        public UInt32 dwAmount;
        public Int64 tOrderCreateTime;
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string wszUserId;
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string wszProductId;
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 400)]
        public string wszProductDescription;
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string wszAttach;
        public UInt32 dwDeductionType;
        public UInt32 dwDeductionAmount;
        public UInt32 dwDeductionPeriod;
        public Int64 tFirstDeductionTime;
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string wszContractNotify;
    };
}
