namespace ELVENO.VALVIVIO.PrintMessengerPlus.Constants   
{
    /// <summary>
    /// This class is used to store the passphrases used to encrypt  
    /// username and password in config file
    /// </summary>
	internal class PMConstants
	{
		/// <summary>
		/// The proxy credentials are decrypted with these same two passphrases.
		/// </summary>
		public const string USERNAME_PASSPHRASE = "<USERNAME_PASSPHRASE>";
		public const string PWD_PASSPHRASE = "<PWD_PASSPHRASE>";
	}
}
