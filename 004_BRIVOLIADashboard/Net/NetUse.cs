using System;
using System.Runtime.InteropServices;

namespace LanvoLix.Common.Net
{
    /// <summary>
    /// Connects to a network share with credentials through the Windows networking API (mpr.dll).
    /// </summary>
    public class NetUse
    {
        public int LastError { get; private set; }

        public bool NetUseWithCredentials(string domain, string user, string password, string uncPath)
        {
            // Type 1 is RESOURCETYPE_DISK. Because lpLocalName stays null, the share is connected
            // without a drive letter.
            var resource = new NetResource { dwType = 1, lpRemoteName = uncPath };
            LastError = WNetAddConnection2(resource, password, $"{domain}\\{user}", 0);
            return LastError == 0;
        }

        /// <summary>
        /// Sequential layout with Unicode strings makes this class marshal as NETRESOURCEW, so the
        /// field order must not change. It is a class, so it is passed by reference, matching the
        /// API's pointer parameter.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NetResource
        {
            public int dwScope;
            public int dwType;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NetResource netResource, string password, string username, int flags);
    }
}
