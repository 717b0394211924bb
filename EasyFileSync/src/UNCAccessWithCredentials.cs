/*
 * Connects to a share under the given credentials and remembers the path only when the login
 * succeeds, so Dispose cancels just that connection. Call NetUseWithCredentials first and Dispose
 * when done. After a failed login the path stays empty, so Dispose then does nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace EasyFileSync
{
    /// <summary>
    /// Logs in to a \\server\share folder with a user name and password through the Windows
    /// networking API (mpr.dll). The connection is cancelled on Dispose.
    /// </summary>
    public class UNCAccessWithCredentials : IDisposable
    {
        /// <summary>
        /// Sequential layout with Unicode strings matches the structure that the Unicode mpr.dll
        /// entry points read. The field order must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NETRESOURCE
        {
            public int dwScope = 0;
            public int dwType = RESOURCETYPE_DISK;
            public int dwDisplayType = 0;
            public int dwUsage = 0;
            public string lpLocalName = null;
            public string lpRemoteName = "";
            public string lpComment = null;
            public string lpProvider = null;
        }

        private const int RESOURCETYPE_DISK = 1;

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NETRESOURCE lpNetResource, string lpPassword, string lpUsername, int dwFlags);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetCancelConnection2(string lpName, int dwFlags, bool fForce);

        private string uncPath = "";

        public bool NetUseWithCredentials(string uncPath, string user, string domain, string password)
        {
            NETRESOURCE nr = new NETRESOURCE();
            nr.lpRemoteName = uncPath;
            string userName = domain.Length > 0 ? domain + "\\" + user : user;
            // A nonzero return is a Win32 error code. It is dropped here and only false comes
            // back.
            if (WNetAddConnection2(nr, password, userName, 0) != 0)
            {
                return false;
            }
            this.uncPath = uncPath;
            return true;
        }

        public void Dispose()
        {
            // Clearing uncPath after the cancel makes a second Dispose do nothing. fForce true
            // cancels the connection even while files on it are open.
            if (uncPath.Length > 0)
            {
                WNetCancelConnection2(uncPath, 0, true);
                uncPath = "";
            }
        }
    }
}
