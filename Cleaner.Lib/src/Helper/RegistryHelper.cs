using Microsoft.Win32;

using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text;

namespace Cleaner.Lib.Helper
{
    /// <summary>
    /// Provides method for enumerating over registry keys and values.
    /// </summary>
    public static class RegistryHelper
    {
        #region WinAPI
        // http://www.pinvoke.net/default.aspx/advapi32/RegOpenKeyEx.html
        [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Unicode)]
        public static extern int RegOpenKeyEx(IntPtr hKey, string subKey, int ulOptions, int samDesired, out IntPtr phkResult);
        [DllImport("advapi32.dll", EntryPoint = "RegCloseKey", SetLastError = true)]
        public static extern int RegCloseKey(IntPtr hKey);
        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueExW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int RegQueryValueEx(IntPtr hKey, string lpValueName, IntPtr lpReserved, out int lpType, byte[] lpData, ref int lpcbData );

        // http://msdn.microsoft.com/en-us/library/windows/desktop/ms724884(v=vs.85).aspx
        private const int ERROR_MORE_DATA = 234;

        public enum RegWow64Options
        {
            None = 0,
            KEY_WOW64_64KEY = 0x0100,
            KEY_WOW64_32KEY = 0x0200
        }
        #endregion
        #region WinAPI constants taken from winreg.h
        /// <summary>
        /// The unchecked cast lets these winreg.h values pass int.MaxValue. IntPtr(int)
        /// sign-extends them in a 64-bit process.
        /// </summary>
        public static IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));
        public static IntPtr HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001));
        public static IntPtr HKEY_CLASSES_ROOT = new IntPtr(unchecked((int)0x80000000));
        public static IntPtr HKEY_USERS = new IntPtr(unchecked((int)0x80000003));
        public static IntPtr HKEY_CURRENT_CONFIG = new IntPtr(unchecked((int)0x80000005));
        #endregion

        /// <summary>
        /// Opens a subkey (delegating to RegOpenKeyEx) with the specified permissions and wow64 mode.
        /// </summary>
        public static RegistryKey OpenSubKey(RegistryKey parentKey, string subKeyName, RegWow64Options options = RegWow64Options.None, RegistryRights rights = RegistryRights.ReadKey)
        {
            // Only these rights write; ReadKey and WriteKey share the read-control bit.
            var writable = (rights & (RegistryRights.SetValue | RegistryRights.CreateSubKey | RegistryRights.Delete)) != 0;
            if (IsMono)
                return parentKey?.OpenSubKey(ViewPath(parentKey, subKeyName, options), writable);

            // A null parent yields null instead of an exception, and so does a parent whose handle
            // is zero.
            if (parentKey == null || GetRegistryKeyHandle(parentKey) == IntPtr.Zero)
                return null;

            IntPtr handle;

            // The access rights and the WOW64 flag are OR'd into one samDesired mask. Any nonzero
            // Win32 result, such as not found or access denied, gives null.
            if (RegOpenKeyEx(GetRegistryKeyHandle(parentKey), subKeyName, 0, (int)rights | (int)options, out handle) != 0)
                return null;

            // ownsHandle is true, so disposing the returned key closes the handle RegOpenKeyEx
            // opened.
            return PointerToRegistryKey(handle, writable, true);
        }

        public static IntPtr GetRegistryKeyHandle(RegistryKey registryKey)
        {
            if (IsMono)
                return MonoKeyHandle(registryKey);

            // Reads the non-public "hkey" field by reflection. The raw handle stays valid only
            // while registryKey remains open.
            return ((SafeHandle)typeof(RegistryKey).GetField("hkey", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(registryKey)).DangerousGetHandle();
        }

        /// <summary>
        /// Wraps a raw handle through non-public constructors of SafeRegistryHandle and
        /// RegistryKey. The view is always Default, whatever WOW64 flag was used to open the
        /// handle.
        /// </summary>
        public static RegistryKey PointerToRegistryKey(IntPtr hKey, bool writable, bool ownsHandle)
        {
            // Create a SafeHandles.SafeRegistryHandle from this pointer - this is a private class
            var safeHandleType = typeof(Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid).Assembly.GetType("Microsoft.Win32.SafeHandles.SafeRegistryHandle");
            var safeHandleConstructorArguments = new Type[] { typeof(IntPtr), typeof(bool) };
            var safeHandleConstructor = safeHandleType.GetConstructor(BindingFlags.Instance | BindingFlags.Public, null, safeHandleConstructorArguments, null);
            var safeHandle = safeHandleConstructor.Invoke(new object[] { hKey, ownsHandle });

            // Create a new Registry key using the private constructor using the SafeRegistryHandle - this is a private class
            var registryKeyConstructorArguments = new Type[] { safeHandleType, typeof(bool), typeof(RegistryView) };
            var registryKeyConstructor = typeof(RegistryKey).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, registryKeyConstructorArguments, null);
            return (RegistryKey)registryKeyConstructor.Invoke(new object[] { safeHandle, writable, RegistryView.Default });
        }

        public static RegistryValue QueryValue(this RegistryKey key, string name)
        {
            // bufferSize is in/out: it goes in as the capacity and comes back as the byte count
            // written or needed. For example, a 1500-byte value first returns ERROR_MORE_DATA with
            // 1500.
            var bufferSize = 1024;
            int type;
            var buffer = new byte[bufferSize];

            if (IsMono)
                return MonoQueryValue(key, name);

            var handle = GetRegistryKeyHandle(key);
            var result = RegQueryValueEx(handle, name, IntPtr.Zero, out type, buffer, ref bufferSize);

            // if the buffer was too small for the data, create a new buffer with the correct buffersize and and try again
            if (result == ERROR_MORE_DATA)
            {
                // This is sized to the length the first call reported.
                buffer = new byte[bufferSize];
                result = RegQueryValueEx(handle, name, IntPtr.Zero, out type, buffer, ref bufferSize);
            }

            // Take(bufferSize) trims to the bytes actually written, so a 4-byte DWORD returns 4
            // bytes, not 1024.
            if (result == 0)
                return new RegistryValue {Type = type, Value = buffer.Take(bufferSize).ToArray(), Name = name};

            // The result is a Win32 error code, made an HRESULT as HRESULT_FROM_WIN32 does.
            Marshal.ThrowExceptionForHR(unchecked((int)0x80070000) | result);
            return null;
        }
    
        #region Mono
        /// <summary>
        /// Mono keeps its own registry store and has no advapi32 handles behind its keys.
        /// </summary>
        public static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// Mono's store has one view: the 32-bit view of a hive's Software (or HKCR) is its
        /// Wow6432Node, where Windows keeps it.
        /// </summary>
        private static string ViewPath(RegistryKey parentKey, string subKeyName, RegWow64Options options)
        {
            if (options != RegWow64Options.KEY_WOW64_32KEY || subKeyName.IndexOf("Wow6432Node", StringComparison.OrdinalIgnoreCase) >= 0)
                return subKeyName;
            if (parentKey.Name == "HKEY_CLASSES_ROOT" || parentKey.Name == "HKEY_LOCAL_MACHINE")
                return new Task.RegistryInfo(parentKey.Name + @"\" + subKeyName, options).KeyPhysical;
            return subKeyName;
        }

        /// <summary>
        /// A handle that advapi32's RegOpenKeyEx gives for the key's path; the hive handles stand
        /// for the roots.
        /// </summary>
        private static IntPtr MonoKeyHandle(RegistryKey registryKey)
        {
            var parts = registryKey.Name.Split(new[] { '\\' }, 2);
            IntPtr root;
            switch (parts[0])
            {
                case "HKEY_LOCAL_MACHINE": root = HKEY_LOCAL_MACHINE; break;
                case "HKEY_CURRENT_USER": root = HKEY_CURRENT_USER; break;
                case "HKEY_CLASSES_ROOT": root = HKEY_CLASSES_ROOT; break;
                case "HKEY_USERS": root = HKEY_USERS; break;
                default: root = HKEY_CURRENT_CONFIG; break;
            }
            if (parts.Length == 1)
                return root;
            return RegOpenKeyEx(root, parts[1], 0, (int)RegistryRights.ReadKey, out IntPtr handle) == 0 ? handle : IntPtr.Zero;
        }

        /// <summary>
        /// The value's raw bytes in the layout Windows stores them: UTF-16 text ending in a zero
        /// character, little-endian numbers.
        /// </summary>
        private static RegistryValue MonoQueryValue(RegistryKey key, string name)
        {
            var data = key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
            if (data == null)
                return null;

            int type;
            byte[] bytes;
            switch (key.GetValueKind(name))
            {
                case RegistryValueKind.String: type = (int)RegistryValueKind.String; bytes = Encoding.Unicode.GetBytes((string)data + "\0"); break;
                case RegistryValueKind.ExpandString: type = (int)RegistryValueKind.ExpandString; bytes = Encoding.Unicode.GetBytes((string)data + "\0"); break;
                case RegistryValueKind.DWord: type = (int)RegistryValueKind.DWord; bytes = BitConverter.GetBytes((int)data); break;
                case RegistryValueKind.QWord: type = (int)RegistryValueKind.QWord; bytes = BitConverter.GetBytes((long)data); break;
                case RegistryValueKind.MultiString: type = (int)RegistryValueKind.MultiString; bytes = Encoding.Unicode.GetBytes(string.Concat(((string[])data).Select(v => v + "\0")) + "\0"); break;
                default: type = (int)RegistryValueKind.Binary; bytes = (byte[])data; break;
            }
            return new RegistryValue { Type = type, Value = bytes, Name = name };
        }
        #endregion
    }
}
