/*
 * Calls the remote file upload service over SOAP and holds the site settings it returns.
 * FileUploadService derives from SoapHttpClientProtocol, so each method passes its method name and
 * arguments to Invoke. Invoke posts a SOAP request under the action named in the method's
 * SoapDocumentMethod attribute and returns the reply's values; element 0 is the result.
 * GetAdvancedPrintMessengerConfigurationData returns an object filled from the reply's public
 * fields. Overrides fetched with GetAdvancedPrintMessengerStringOverrides can then be added to it
 * with RegisterStringOverrides and looked up by resource key.
 */
using System.Collections.Generic;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace PrintMessengerPlus
{
    /// <summary>
    /// SOAP client proxy of the file upload web service; a fault from the service is thrown as SoapException
    /// </summary>
    [WebServiceBinding(Name = "FileUploadServiceSoap", Namespace = "http://tempuri.org/")]
    public class FileUploadService : SoapHttpClientProtocol
    {
        [SoapDocumentMethod("http://tempuri.org/LoginUser")]
        public string LoginUser(string userName, string password)
        {
            return (string)Invoke("LoginUser", new object[] { userName, password })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/IsUpdateAvailable")]
        public bool IsUpdateAvailable(string securityToken, string version, PMPlatform platform)
        {
            return (bool)Invoke("IsUpdateAvailable", new object[] { securityToken, version, platform })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/GetUpdateURL")]
        public string GetUpdateURL(string securityToken, PMPlatform platform)
        {
            return (string)Invoke("GetUpdateURL", new object[] { securityToken, platform })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/GetAdvancedPrintMessengerConfigurationData")]
        public AdvancedPrintMessengerConfigurationData GetAdvancedPrintMessengerConfigurationData(string siteKey)
        {
            return (AdvancedPrintMessengerConfigurationData)Invoke("GetAdvancedPrintMessengerConfigurationData", new object[] { siteKey })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/GetAdvancedPrintMessengerStringOverrides")]
        public AdvancedPrintMessengerKeyValuePair[] GetAdvancedPrintMessengerStringOverrides(string siteKey, string cultureName)
        {
            return (AdvancedPrintMessengerKeyValuePair[])Invoke("GetAdvancedPrintMessengerStringOverrides", new object[] { siteKey, cultureName })[0];
        }
    }

    public enum PMPlatform
    {
        Windows
    }

    public class AdvancedPrintMessengerKeyValuePair
    {
        public string Key;
        public string Value;
    }

    /// <summary>
    /// The site's advanced configuration as the service sends it, with the string overrides registered for it
    /// </summary>
    public class AdvancedPrintMessengerConfigurationData
    {
        public bool UseAdvancedConfiguration;
        public bool UseAdvancedStringOverrides;

        /// <summary>
        /// This field is not public, so XML deserialization leaves it empty; it is filled only
        /// through RegisterStringOverrides.
        /// </summary>
        private Dictionary<string, string> stringOverrides = new Dictionary<string, string>();

        public bool UseStringOverrides()
        {
            return UseAdvancedStringOverrides;
        }

        /// <summary>
        /// A key that appears twice keeps its last value, because the indexer overwrites. A null
        /// array, or a pair with a null Key, throws.
        /// </summary>
        public void RegisterStringOverrides(AdvancedPrintMessengerKeyValuePair[] overrides)
        {
            foreach (AdvancedPrintMessengerKeyValuePair pair in overrides)
            {
                stringOverrides[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// Keys are compared case-sensitively, with the default ordinal string comparison. A key
        /// that was never registered gives false, with value set to null.
        /// </summary>
        public bool TryGetLocalizedStringOverrideForResourceKeyName(string resourceKey, out string value)
        {
            return stringOverrides.TryGetValue(resourceKey, out value);
        }
    }
}
