using System;

namespace ELVENO.VALVIVIO.PrintMessengerPlus.Utils.OSBitness
{
    /// <summary>
    /// Tells whether the operating system is 64-bit, so that the matching installer is fetched
    /// </summary>
    internal class CheckOSBitness
    {
        /// <summary>
        /// True on a 64-bit operating system, also when this process runs as 32-bit
        /// </summary>
        public static bool Is64BitOperatingSystem()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}
