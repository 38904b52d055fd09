/*
 * Reads and writes key values in an INI file through the Win32 private profile functions, always
 * using JobLogin\logininfo.ini under the application's startup folder.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace ValreVio
{
    public class IniFile
    {
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        private string path = Path.Combine(Application.StartupPath, @"JobLogin\logininfo.ini");

        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, this.path);
        }

        public string IniReadValue(string Section, string Key)
        {
            // The buffer holds 2048 characters including the terminator, so longer values are cut
            // off; a missing section, key or file yields the empty default.
            StringBuilder temp = new StringBuilder(2048);
            GetPrivateProfileString(Section, Key, "", temp, 2048, this.path);
            return temp.ToString();
        }
    }
}
