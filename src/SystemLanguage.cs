/*
 * Exposes the current user's UI language, the user default language and the system default
 * language as static properties. Each property returns the 16-bit language identifier from the
 * matching kernel32 function, calling it again on every read.
 */
using System;
using System.Runtime.InteropServices;


namespace MyOEM
{
    public class SystemLanguage
    {
        public static UInt16 UserDefaultUILanguage
        {
            get
            {
                return GetUserDefaultUILanguage();
            }
        }

        [DllImport("kernel32.dll")]
        private static extern UInt16 GetUserDefaultUILanguage();

        public static UInt16 UserDefaultLangID
        {
            get
            {
                return GetUserDefaultLangID();
            }
        }

        public static UInt16 SystemDefaultLangID
        {
            get
            {
                return GetSystemDefaultLangID();
            }
        }
        [DllImport("kernel32.dll")]
        private static extern UInt16 GetSystemDefaultLangID();
        [DllImport("kernel32.dll")]
        private static extern UInt16 GetUserDefaultLangID();
    }
}
