/*
 * Wraps the Win32 GetPrivateProfileString call so Program can read string values by section and
 * key from one INI file, whose path is fixed when the object is constructed.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace UpdateConfigFromIni
{
    class IniFile
    {
        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(String section, String key,
            String def, StringBuilder retVal, int size, String filePath);

        public string configPath = String.Empty;

        public IniFile(string cfgPath)
        {
            configPath = cfgPath;
        }

        public String ConfigReadValue(String Section, String Key)
        {
            // Values longer than 254 characters come back truncated, and a missing key, section or
            // file yields the empty default.
            StringBuilder buffer = new StringBuilder(255);
            GetPrivateProfileString(Section, Key, String.Empty, buffer,
                                            buffer.Capacity, configPath);
            return buffer.ToString();
        }
    }
}
