using System;
using System.Configuration;   
using System.Net;

using ELVENO.VALVIVIO.PrintMessengerPlus.Utils;


namespace ELVENO.VALVIVIO.PrintMessengerPlus.User
{
	public class LoginDetails
	{
		/// <summary>
		/// Static, so setting UsrName or Pwd on any instance changes the value seen by every
		/// instance.
		/// </summary>
		public static string strUserName = String.Empty;
		public static string strPwd = String.Empty;
		private bool isUpdateAvailable = false;       
		private string updateURL = String.Empty;

		/// <summary>
		/// Username associated with the print messenger
		/// </summary>
		public string UsrName
		{
			set
			{
				strUserName = value;
			}
		}
		
		/// <summary>
		/// Password associated with the print messenger
		/// </summary>
		public string Pwd
		{
			set
			{
				strPwd = value;
			}
		}

		/// <summary>
		/// This function calls the login user method on the server to retrieve 
		/// the security token which needs to be passed to the other web methods 
		/// exposed on the server
		/// </summary>
		/// <returns>The update URL if an update is available, otherwise "-1"</returns>
		public string CheckIsUpdateAvailable()
		{
			try 
			{
				string decryptedUserName = PMPlusUtils.DecryptString(ConfigurationManager.AppSettings["UserName"],Constants.PMConstants.USERNAME_PASSPHRASE);
                string decryptedPassword = PMPlusUtils.DecryptString(ConfigurationManager.AppSettings["Password"], Constants.PMConstants.PWD_PASSPHRASE);

				// call the web method to check for update and update URL
				global::PrintMessengerPlus.FileUploadService objSvc = new global::PrintMessengerPlus.FileUploadService();
			    
				if (ConfigurationManager.AppSettings["UseSSL"] == "0")
					objSvc.Url = ConfigurationManager.AppSettings["EndPointURL"];
				else
					objSvc.Url = ConfigurationManager.AppSettings["EndPointURL"].Replace("http://", "https://").Replace(":80/", "/");

				// Only an exact "0" sets an explicit proxy, which bypasses local addresses.
				if (ConfigurationManager.AppSettings["EnableAutoProxy"] == "0") 
				{
					//added for proxy support
					WebProxy p = new WebProxy(ConfigurationManager.AppSettings["ProxyAddress"] + ":" + ConfigurationManager.AppSettings["ProxyPort"], true);
					p.Credentials = new NetworkCredential(PMPlusUtils.DecryptString(ConfigurationManager.AppSettings["ProxyUserName"],Constants.PMConstants.USERNAME_PASSPHRASE), PMPlusUtils.DecryptString(ConfigurationManager.AppSettings["ProxyPassword"], Constants.PMConstants.PWD_PASSPHRASE), ConfigurationManager.AppSettings["ProxyDomain"]);
					objSvc.Proxy = p;
				}

                // Timeout is in milliseconds. A missing key converts to 0, and a non-numeric value
                // throws.
                objSvc.Timeout = Convert.ToInt32(ConfigurationManager.AppSettings["UploadServiceTimeout"]);
                // The token is required by both calls below, so login must come first.
                string securityToken = objSvc.LoginUser(decryptedUserName, decryptedPassword); 
                isUpdateAvailable = objSvc.IsUpdateAvailable(securityToken, ConfigurationManager.AppSettings["Version"],global::PrintMessengerPlus.PMPlatform.Windows);

				if(isUpdateAvailable)
                {
                    return objSvc.GetUpdateURL(securityToken, global::PrintMessengerPlus.PMPlatform.Windows);
                }
				else
					return "-1";
			}
			catch(Exception) 
			{
				throw;
			}
		}
	}
}
