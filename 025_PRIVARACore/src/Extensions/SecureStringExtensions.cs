/*
 * Copies a SecureString's contents into an ordinary managed string by way of a temporary unmanaged
 * Unicode buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace PRIVARA.Core.Extensions
{
    public static class SecureStringExtensions
    {
        public static string ConvertToUnsecureString(this SecureString securePassword)
        {
            if (securePassword.IsNull()) { throw new ArgumentNullException(nameof(securePassword)); }

            var unmanagedString = IntPtr.Zero;
            try
            {
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(securePassword);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                // Runs whether or not the copy throws, zeroing and freeing the unmanaged buffer.
                // The returned managed string remains in memory.
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }
    }
}
