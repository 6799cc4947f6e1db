using System;
using System.IO;
using System.Resources;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Configuration;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using PrintMessengerPlus;
using ELVENO.VALVIVIO.PrintMessengerPlus.Utils.ExceptionLogger;

namespace ELVENO.VALVIVIO.PrintMessengerPlus.Utils
{
    internal class PMPlusUtils
    {
        #region Public Methods

        //This function counts the number of pdf files that are getting processed.    
        public static int GetDirectoryFileCount(string dir)
        {
            int n = 0;
            try
            {
                string[] entries = Directory.GetFileSystemEntries(dir);
                foreach (string entry in entries)
                {
                    if (Directory.Exists(entry))
                    {
                        n += GetDirectoryFileCount(entry);
                    }
                    else
                    {
                        if (Path.GetExtension(entry).ToUpper() == ".PDF")
                        {
                            n++;
                        }
                    }
                }
                return n;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Used to rename the directory
        /// </summary>
        public static void RenameFile(string oldPath, string newName)
        {
            if (string.IsNullOrEmpty(oldPath))
                throw new ArgumentNullException("oldPath");

            if (string.IsNullOrEmpty(newName))
                throw new ArgumentNullException("newName");

            try
            {
                var currentFileName = Path.GetFileName(oldPath);

                // If names are not equal
                if (!string.Equals(currentFileName, newName, StringComparison.CurrentCulture))
                {
                    // Prepare paths (old and new)
                    string dir = Path.GetDirectoryName(oldPath);
                    var newPath = Path.Combine(dir, newName);

                    // check paths comparing (case insensetive)
                    bool isPathEquals = string.Equals(currentFileName, newName, StringComparison.CurrentCultureIgnoreCase);

                    // If destination file already exists
                    if (File.Exists(newPath) && !isPathEquals)
                    {
                        throw new IOException(string.Format("File already exists:{0}", newPath));
                    }
                    else
                    {
                        // If renaming to same name but different case -> rename with intermediate file
                        if (isPathEquals)
                        {
                            var intermediateFileName = Path.Combine(dir, System.Guid.NewGuid().ToString());
                            Directory.Move(oldPath, intermediateFileName);
                            Directory.Move(intermediateFileName, newPath);
                        }
                        // Rename
                        else
                        {
                            Directory.Move(oldPath, newPath);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets page count of given pdf file
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static int GetNoOfPagesPDF(string FileName)
        {
            FileStream f = null;
            try
            {
                int count = 0;
                f = new FileStream(FileName, FileMode.Open, FileAccess.Read);
                StreamReader s = new StreamReader(f);
                string strContent = s.ReadToEnd();
                //find number of pages
                Regex regx = new Regex(@"/Type\s*/Page[^s]");
                MatchCollection matches = regx.Matches(strContent);
                count = matches.Count;
                return count;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (f != null)
                {
                    f.Close();
                    f.Dispose();
                    f = null;
                }
            }
        }

        //This function counts the number of ps files that are getting processed.    
        public static int GetDirectoryPSFileCount(string dir)
        {
            int n = 0;
            try
            {
                string[] entries = Directory.GetFileSystemEntries(dir);
                foreach (string entry in entries)
                {
                    if (Directory.Exists(entry))
                    {
                        n += GetDirectoryPSFileCount(entry);
                    }
                    else
                    {
                        if (Path.GetExtension(entry).ToUpper() == ".PS")
                        {
                            n++;
                        }
                    }
                }
                return n;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Logs the exception using the exception logger
        /// </summary>
        /// <param name="ex">Exception</param>
        public static void LogException(Exception ex)
        {
            if (ConfigurationManager.AppSettings["EnableErrorLogging"] == "1")
            {
                ExceptionLogger.ExceptionLogger objExcepLogger = new ExceptionLogger.ExceptionLogger();

                objExcepLogger.AddLogger(new TextFileLogger());

                objExcepLogger.NotificationType = NotificationType.Silent;

                objExcepLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Function to update config file
        /// </summary>
        /// <param name="saveLogin">0-false, 1-true </param>
        /// <param name="username">plain text value of username</param>
        /// <param name="pwdStr">plain text value of password</param>
        /// <returns></returns>
        public static int UpdateLoginConfig(int saveLogin, string username, string pwdStr)
        {
            try
            {
                string passphrase = string.Empty;

                System.Configuration.Configuration cc = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                // Remove new style entry if exists
                cc.AppSettings.Settings.Remove("SaveLogin");
                cc.AppSettings.Settings.Remove("UserName");
                cc.AppSettings.Settings.Remove("Password");

                // add a new entry
                cc.AppSettings.Settings.Add("SaveLogin", saveLogin.ToString());
                if (saveLogin == 1)
                {
                    passphrase = Constants.PMConstants.USERNAME_PASSPHRASE;
                    cc.AppSettings.Settings.Add("UserName", EncryptData(username, passphrase));
                    passphrase = Constants.PMConstants.PWD_PASSPHRASE;
                    cc.AppSettings.Settings.Add("Password", EncryptData(pwdStr, passphrase));
                }
                else
                {
                    cc.AppSettings.Settings.Add("UserName", string.Empty);
                    cc.AppSettings.Settings.Add("Password", string.Empty);
                }
                // Persist to the config file in the bin folder
                cc.Save(ConfigurationSaveMode.Modified, true);
                ConfigurationManager.RefreshSection("appSettings");
                ReloadConfigurationOnMono();

                return 1;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// TO update the config file with required data
        /// </summary>
        /// <param name="configKey">Key in config file to be updatedd</param>
        /// <param name="configValue">Value for the config file key</param>
        /// <returns></returns>
        public static int UpdateConfig(string configKey, string configValue)
        {
            try
            {
                System.Configuration.Configuration cc = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                // Remove new style entry if exists
                cc.AppSettings.Settings.Remove(configKey);

                // Add a new entry
                cc.AppSettings.Settings.Add(configKey, configValue);

                // Persist to the config file in the bin folder
                cc.Save(ConfigurationSaveMode.Modified, true);
                ConfigurationManager.RefreshSection("appSettings");
                ReloadConfigurationOnMono();

                return 1;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Mono's RefreshSection does nothing, and its web services put in a configuration system that caches the settings,
        /// so a new client configuration system is put in for the saved file to be read again
        /// </summary>
        private static void ReloadConfigurationOnMono()
        {
            if (Type.GetType("Mono.Runtime") != null)
            {
                object clientSystem = Activator.CreateInstance(typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem"), true);
                typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, clientSystem);
            }
        }

        /// <summary>
        /// This function is used to encrypt strings. Uses MD5 and Triple Des Encryption. 
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="passphrase"></param>
        /// <returns></returns>
        public static string EncryptData(string Message, string passphrase)
        {
            byte[] Results;

            System.Text.UTF8Encoding UTF8 = new System.Text.UTF8Encoding();

            MD5CryptoServiceProvider HashProvider = new MD5CryptoServiceProvider();

            byte[] TDESKey = HashProvider.ComputeHash(UTF8.GetBytes(passphrase));

            TripleDESCryptoServiceProvider TDESAlgorithm = new TripleDESCryptoServiceProvider();
            TDESAlgorithm.Key = TDESKey;
            TDESAlgorithm.Mode = CipherMode.ECB;
            TDESAlgorithm.Padding = PaddingMode.PKCS7;

            byte[] DataToEncrypt = UTF8.GetBytes(Message);

            try
            {
                ICryptoTransform Encryptor = TDESAlgorithm.CreateEncryptor();
                Results = Encryptor.TransformFinalBlock(DataToEncrypt, 0, DataToEncrypt.Length);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                TDESAlgorithm.Clear();
                HashProvider.Clear();
            }

            return Convert.ToBase64String(Results);
        }

        /// <summary>
        /// Function used to decrypt strings. Decryptiion is done using MD5 and Triple Des Decryption.
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="passphrase"></param>
        /// <returns></returns>
        public static string DecryptString(string Message, string passphrase)
        {
            byte[] Results;
            System.Text.UTF8Encoding UTF8 = new System.Text.UTF8Encoding();

            MD5CryptoServiceProvider HashProvider = new MD5CryptoServiceProvider();
            byte[] TDESKey = HashProvider.ComputeHash(UTF8.GetBytes(passphrase));

            TripleDESCryptoServiceProvider TDESAlgorithm = new TripleDESCryptoServiceProvider();
            TDESAlgorithm.Key = TDESKey;
            TDESAlgorithm.Mode = CipherMode.ECB;
            TDESAlgorithm.Padding = PaddingMode.PKCS7;

            byte[] DataToDecrypt = Convert.FromBase64String(Message);

            try
            {
                ICryptoTransform Decryptor = TDESAlgorithm.CreateDecryptor();
                Results = Decryptor.TransformFinalBlock(DataToDecrypt, 0, DataToDecrypt.Length);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                TDESAlgorithm.Clear();
                HashProvider.Clear();
            }

            return UTF8.GetString(Results);
        }

        /// <summary>
        /// This function returns the resource string based on the key and culture passed
        /// </summary>
        /// <param name="resourceKey">Key to identify the string to be returned</param>
        /// <param name="cultureCode">Culture key for determining the localised string</param>
        /// <param name="defaultValueToUse"></param>
        /// <returns>Localised string</returns>
        public static string TryGetStringUsingKeyOrUseDefaultValue(string resourceKey, string cultureCode, string defaultValueToUse)
        {
            try
            {
                return GetString(resourceKey, cultureCode);
            }
            catch
            {
                return defaultValueToUse;
            }
        }

        /// <summary>
        /// This function returns the resource string based on the key and culture passed
        /// </summary>
        /// <param name="resourceKey">Key to identify the string to be returned</param>
        /// <param name="cultureCode">Culture key for determining the localised string</param>      
        /// <returns>Localised string</returns>
        public static string GetString(string resourceKey, string cultureCode)
        {
            try
            {
                try
                {
                    var parameters = FileUploadServiceInterface.AdvancedPrintMessengerSettingsIfUsed();
                    // Not null conformation!
                    if (parameters != null)
                    {
                        string localized;
                        if (parameters.TryGetLocalizedStringOverrideForResourceKeyName(resourceKey, out localized))
                        {
                            return localized;
                        }
                    }
                }
                catch (Exception ex)
                {
                    PMPlusUtils.LogException(ex);
                }

                string cultureName = cultureCode;
                if (cultureName.Trim() == string.Empty)
                    cultureName = "en-US";

                CultureInfo useCulture = new CultureInfo(cultureName);
                ResourceManager Rm = new ResourceManager("PrintMessengerPlus.Resources.Resource", typeof(PMPlusUtils).Assembly);

                return Rm.GetString(resourceKey, useCulture);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This function returns the culture name based on the culture passed. If culture not available 
        /// then en-US culture is returned
        /// </summary>
        /// <param name="culture">Culture code</param>
        /// <returns>actual culture to be used for localisation</returns>
        public static string GetCultureName(string culture)
        {
            string cultureName = string.Empty;

            switch (culture.Trim())
            {
                case "en-US":
                    cultureName = culture;
                    break;
                case "da-DK":
                    cultureName = culture;
                    break;
                case "de-DE":
                    cultureName = culture;
                    break;
                case "es-ES":
                    cultureName = culture;
                    break;
                case "fi-FI":
                    cultureName = culture;
                    break;
                case "fr-FR":
                    cultureName = culture;
                    break;
                case "it-IT":
                    cultureName = culture;
                    break;
                case "ja-JP":
                    cultureName = culture;
                    break;
                case "nb-NO":
                    cultureName = culture;
                    break;
                case "nl-BE":
                    cultureName = culture;
                    break;
                case "pt-BR":
                    cultureName = culture;
                    break;
                case "sv-SE":
                    cultureName = culture;
                    break;
                default:
                    cultureName = "en-US";
                    break;
            }

            return cultureName;
        }

        /// <summary>
        /// Remove gui os text from the filename that is to be uploaded to the server
        /// </summary>
        /// <param name="inFileName">Name of the file</param>
        /// <returns>file name</returns>
        public static string FormatFileName(string inFileName)
        {
            string tmpFN = inFileName.Replace(".pdf", string.Empty);
            int idx = tmpFN.LastIndexOf("_");
            if (idx != -1)
            {
                return tmpFN.Substring(0, idx).Replace(".xlsx", string.Empty).Replace(".xls", string.Empty).Replace("Microsoft PowerPoint -", string.Empty).Replace("Microsoft Word -", string.Empty).Replace("[Compatibility Mode]", string.Empty).Trim();
            }
            else
            {
                return tmpFN;
            }
        }

        /// <summary>
        /// Used to convwert the long paht to short paths
        /// </summary>
        /// <param name="inFileName">Complete path of the file</param>
        /// <returns>converted path</returns>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetShortPathName(
            [MarshalAs(UnmanagedType.LPTStr)]
    string path,
         [MarshalAs(UnmanagedType.LPTStr)]
    StringBuilder shortPath,
            int shortPathLength
            );

        public static string ConvertToShortPath(string inFileName)
        {
            StringBuilder shortPath = new StringBuilder(255);
            int i = GetShortPathName(inFileName, shortPath, shortPath.Capacity);

            if (i == 0)
            {
                return inFileName;
            }
            else
            {
                return shortPath.ToString();
            }
        }

        /// <summary>
        /// Append username to path
        /// </summary>
        /// <param name="inFilePath"></param>
        /// <returns></returns>
        public static string AppendUserNameToPath(string inFilePath)
        {
            return inFilePath + Environment.UserName + "\\";
        }
        #endregion
    }
}
