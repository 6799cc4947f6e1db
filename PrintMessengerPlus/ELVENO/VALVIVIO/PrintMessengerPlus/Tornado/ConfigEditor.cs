using System.Runtime.InteropServices;
using System.Text;

namespace ELVENO.VALVIVIO.PrintMessengerPlus.Tornado
{
    public class ConfigEditor
    {
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section,
          string key, string val, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key,
          string def, StringBuilder retVal, int size, string filePath);

        public string configPath = string.Empty;
        public ConfigEditor(string cfgPath)
        {
            configPath = cfgPath;
        }

        /// <summary>
        /// Write Data to the INI File
        /// </summary>
        /// <param name="Section"></param>
        /// <param name="Key"></param>
        /// <param name="Value"></param>
        public void ConfigWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, this.configPath);
        }

        /// <summary>
        /// Read Data Value From the INI File
        /// </summary>
        /// <param name="Section"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        public string ConfigReadValue(string Section, string Key)
        {
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(Section, Key, string.Empty, temp, temp.Capacity, this.configPath);
            return temp.ToString();
        }
    }
}
