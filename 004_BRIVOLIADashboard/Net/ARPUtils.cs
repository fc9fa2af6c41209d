/*
 * Reads the Windows IPv4 neighbour table through the native GetIpNetTable call and turns each
 * entry into IP and MAC strings. GetArpTable calls the native function twice: first with no buffer
 * to learn the size, then with a buffer of that size. It copies the rows into MIB_IPNETROW structs
 * and formats them. GetIP normalises a MAC address and looks it up through GetArpTable. Each row
 * is also written to the console as it is read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace LanvoLix.Common.Net
{
    public class ARPUtils
    {
        [DllImport("IpHlpApi.dll")]
        [return: MarshalAs(UnmanagedType.U4)]
        static extern int GetIpNetTable(IntPtr pIpNetTable, [MarshalAs(UnmanagedType.U4)] ref int pdwSize, bool bOrder);

        const int MAXLEN_PHYSADDR = 8;
        /// <summary>
        /// This is the error code the size probe is expected to return; any other result from the
        /// first call is thrown.
        /// </summary>
        const int ERROR_INSUFFICIENT_BUFFER = 122;

        /// <summary>
        /// Must match the native row layout field for field: index, address length, eight address
        /// bytes, IPv4 address and entry type, 24 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct MIB_IPNETROW
        {
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dwIndex;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dwPhysAddrLen;
            [MarshalAs(UnmanagedType.U1)]
            public Byte mac0;
            [MarshalAs(UnmanagedType.U1)]
            public Byte mac1;
            [MarshalAs(UnmanagedType.U1)]
            public Byte mac2;
            [MarshalAs(UnmanagedType.U1)]
            public Byte mac3;
            [MarshalAs(UnmanagedType.U1)]
            public Byte mac4;
            [MarshalAs(UnmanagedType.U1)]
            public Byte mac5;
            [MarshalAs(UnmanagedType.U1)]
            public Byte mac6;
            [MarshalAs(UnmanagedType.U1)]
            public Byte mac7;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dwAddr;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dwType;
        }

        public string GetIP(string mac)
        {
            string result = string.Empty;
            // Dashes are removed and letters uppercased to match ArpRow.MAC, so aa-bb-cc-00-11-22
            // becomes AABBCC001122. Null is returned when no row has that MAC.
            mac = mac.Replace("-", "").ToUpperInvariant();
            var rVal = from r in GetArpTable(mac) where r.MAC == mac select r;
            return rVal.Where(r => r.MAC == mac).FirstOrDefault()?.IP;
        }

        public class ArpRow
        {
            public String IP = null;
            public String MAC = null;
            public string MAC_With_Dashes = null;
            
        }
        public List<ArpRow> GetArpTable(string macAddress = "")
        {
            // An empty filter returns every row. A non-empty filter stops the scan at the first
            // row whose MAC equals it exactly, and that row is kept as the last element.
            macAddress = macAddress.Replace("-", "");
            bool checkMac = macAddress.Length > 0;
            List<ArpRow> result = new List<ArpRow>();
            int bytesNeeded = 0;
            int result1 = GetIpNetTable(IntPtr.Zero, ref bytesNeeded, false);

            if (result1 != ERROR_INSUFFICIENT_BUFFER)
            {
                throw new Win32Exception(result1);
            }

            IntPtr buffer = IntPtr.Zero;

            try
            {
                // The buffer is freed in finally, so it is released even if the second call fails.
                buffer = Marshal.AllocCoTaskMem(bytesNeeded);
                result1 = GetIpNetTable(buffer, ref bytesNeeded, false);

                if (result1 != 0)
                {
                    throw new Win32Exception(result1);
                }

                // The table starts with a 32-bit entry count, and the rows follow right after it.
                int entries = Marshal.ReadInt32(buffer);

                // With the 24-byte struct, row n starts at 4 + n * 24 bytes from the buffer start,
                // so row 2 is read at offset 52.
                IntPtr currentBuffer = new IntPtr(buffer.ToInt64() + Marshal.SizeOf(typeof(int)));
                MIB_IPNETROW[] table = new MIB_IPNETROW[entries];

                for (int index = 0; index < entries; index++)
                {
                    table[index] = (MIB_IPNETROW)Marshal.PtrToStructure(new IntPtr(currentBuffer.ToInt64() + (index * Marshal.SizeOf(typeof(MIB_IPNETROW)))), typeof(MIB_IPNETROW));
                }

                for (int index = 0; index < entries; index++)
                {
                    IPAddress ip = new IPAddress(table[index].dwAddr);
                    Console.Write("IP:" + ip.ToString() + "\t\tMAC:");
                    StringBuilder macAddr = new StringBuilder();
                    byte b;
                    // Only the first six address bytes are used. Bytes below 16 get a leading zero
                    // because format X gives one digit, so 0x0A becomes 0A.
                    b = (table[index].mac0);
                    macAddr.Append(b < 16 ? "0" : string.Empty).Append(b.ToString("X"));
                    b = (table[index].mac1);
                    macAddr.Append(b < 16 ? "-0" : "-").Append(b.ToString("X"));
                    b = (table[index].mac2);
                    macAddr.Append(b < 16 ? "-0" : "-").Append(b.ToString("X"));
                    b = (table[index].mac3);
                    macAddr.Append(b < 16 ? "-0" : "-").Append(b.ToString("X"));
                    b = (table[index].mac4);
                    macAddr.Append(b < 16 ? "-0" : "-").Append(b.ToString("X"));
                    b = (table[index].mac5);
                    macAddr.Append(b < 16 ? "-0" : "-").Append(b.ToString("X"));
                    string macAddrWithDashes = macAddr.ToString();
                    ArpRow row = new ArpRow();
                    row.IP = ip.ToString();
                    row.MAC = macAddrWithDashes.Replace("-", "");
                    row.MAC_With_Dashes = macAddrWithDashes;

                    result.Add(row);
                    if (checkMac && row.MAC == macAddress)
                        break;
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(buffer);
            }

            return result;
        }
    }
}
