/*
 * Builds file upload service clients from app settings and caches the advanced configuration the
 * service returns. AllocateServiceObject sets the endpoint, optional proxy and timeout.
 * PrepareForUse uses such a client to fetch the configuration for SiteKey into a shared static
 * field, plus string overrides for the current UI culture. AdvancedPrintMessengerSettingsIfUsed
 * returns that cached data only after PrepareForUse has stored it.
 */
using System;
using System.Configuration;
using System.Net;
using System.Security;

using ELVENO.VALVIVIO.PrintMessengerPlus.Utils;

namespace PrintMessengerPlus
{
    public static class FileUploadServiceInterface
    {
        private static AdvancedPrintMessengerConfigurationData ms_configData;
        public static FileUploadService AllocateServiceObject()
        {
            FileUploadService obj = new PrintMessengerPlus.FileUploadService();
            // Any value other than "0", including a missing setting, takes the https branch.
            if("0"==ConfigurationManager.AppSettings["UseSSL"])
            {
                obj.Url = ConfigurationManager.AppSettings["EndPointURL"];
            }
            else
            {
                obj.Url = ConfigurationManager.AppSettings["EndPointURL"].Replace("http://", "https://").Replace(":80/", "/");
            }
            if ("0" == ConfigurationManager.AppSettings["EnableAutoProxy"])
            {
                // The second argument bypasses the proxy for local addresses.
                WebProxy proxy= new WebProxy(ConfigurationManager.AppSettings["ProxyAddress"] + ":" + ConfigurationManager.AppSettings["ProxyPort"], true);
                proxy.Credentials= new NetworkCredential(
                    PMPlusUtils.DecryptString(ConfigurationManager.AppSettings["ProxyUserName"], "<PROXY_USERNAME_KEY>"),
                    PMPlusUtils.DecryptString(ConfigurationManager.AppSettings["ProxyPassword"], "<PROXY_PASSWORD_KEY>"),
                    ConfigurationManager.AppSettings["ProxyDomain"]);
                obj.Proxy = proxy;
            }
            // A missing setting converts to 0, while non-numeric text throws.
            obj.Timeout = Convert.ToInt32(ConfigurationManager.AppSettings["UploadServiceTimeout"]);
            return obj;
        }
        public static string SiteKey { get { return ConfigurationManager.AppSettings["SiteKey"]; } }
        public static void PrepareForUse()
        {
            // If the fetch throws or returns null, the field stays null and the next call tries
            // again.
            if (null == ms_configData)
            {
                try
                {
                    SecurityProtocolConfig.SecurityProtocolSettings.SetSecureProtocols();
                    FileUploadService obj = AllocateServiceObject();
                    ms_configData = obj.GetAdvancedPrintMessengerConfigurationData(SiteKey);
                    if (null != ms_configData && ms_configData.UseAdvancedConfiguration && ms_configData.UseStringOverrides())
                    {
                        // An override failure is logged separately, so the configuration already
                        // stored stays cached.
                        try
                        {
                            AdvancedPrintMessengerKeyValuePair[] overrideData = obj.GetAdvancedPrintMessengerStringOverrides(SiteKey, System.Globalization.CultureInfo.CurrentUICulture.Name);
                            ms_configData.RegisterStringOverrides(overrideData);
                        }
                        catch (Exception e)
                        {
                            PMPlusUtils.LogException(e);
                        }
                    }
                }
                catch (Exception e)
                {
                    PMPlusUtils.LogException(e);
                }
            }
        }
        /// <summary>
        /// Returns null when nothing is cached or advanced configuration is switched off.
        /// </summary>
        public static AdvancedPrintMessengerConfigurationData AdvancedPrintMessengerSettingsIfUsed()
        {
            if (null != ms_configData && ms_configData.UseAdvancedConfiguration)
            {
                return ms_configData;
            }
            return null;
        }
    }
}
