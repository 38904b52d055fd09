/*
 * Reads and updates appSettings values in the executable's configuration file, and replaces
 * characters that Windows does not allow in file names with hyphens.
 */
using System;
using System.Configuration;

namespace ValreVio.Applicant
{
    class Common
    {
        /// <summary>
        /// 컨피그 파일에 key-value 값 업데이트
        /// </summary>
        /// <param name="strKey">찾을 Key값</param>
        /// <param name="newValue">바꾸어질 Value값</param>
        public void UpdateConfigKey(string strKey, string newValue)
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            // The key must already exist: the Settings indexer returns null for a missing key, so
            // this line then throws instead of adding the key.
            configuration.AppSettings.Settings[strKey].Value = newValue;
            configuration.Save(ConfigurationSaveMode.Modified);

            // ConfigurationManager.AppSettings keeps its cached section until this refresh, so
            // without it later reads would still return the old value.
            ConfigurationManager.RefreshSection("appSettings");
        }

        /// <summary>
        /// 컨피그 파일 내 key 값 
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>value</returns>
        public string GetAppConigValue(string key)
        {
            // A missing key returns an empty string, the same result as a key set to empty.
            if (ConfigurationManager.AppSettings[key] == null)
                return "";

            return ConfigurationManager.AppSettings[key];
        }

        public string CheckFileName(string fileName)
        {
            // Each of the nine characters is replaced with '-', so "a/b:c" becomes "a-b-c". A null
            // fileName throws.
            fileName = fileName.Replace("\\", "-");
            fileName = fileName.Replace("/", "-");
            fileName = fileName.Replace(":", "-");
            fileName = fileName.Replace("*", "-");
            fileName = fileName.Replace("<", "-");
            fileName = fileName.Replace(">", "-");
            fileName = fileName.Replace("|", "-");
            fileName = fileName.Replace("?", "-");
            fileName = fileName.Replace("\"", "-");

            return fileName;
        }
    }
}
