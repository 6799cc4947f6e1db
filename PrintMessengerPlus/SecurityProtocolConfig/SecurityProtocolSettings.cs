/*
 * Sets the process-wide TLS/SSL protocols used by .NET networking from the
 * SupportedSecureProtocols app setting, a comma-separated list of SecurityProtocolType names.
 * ServicePointManager.SecurityProtocol affects connections created after it is set, so this must
 * run before network calls.
 */
using System;
using System.Configuration;
using System.Collections.Generic;

namespace SecurityProtocolConfig
{
    public class SecurityProtocolSettings
    {
        public static void SetSecureProtocols()
        {
            const string protocolKey = "SupportedSecureProtocols";
            try
            {
                Dictionary<string, System.Net.SecurityProtocolType> dictionaryOfProtocols = new Dictionary<string, System.Net.SecurityProtocolType>();
                foreach (object entry in Enum.GetValues(typeof(System.Net.SecurityProtocolType)))
                {
                    // Keys are the enum names upper-cased, so config entries match in any case;
                    // "tls12" finds Tls12.
                    string key = Enum.GetName(typeof(System.Net.SecurityProtocolType), entry).ToUpperInvariant();
                    System.Net.SecurityProtocolType value = (System.Net.SecurityProtocolType)entry;
                    dictionaryOfProtocols.Add(key,value);
                }

                List<System.Net.SecurityProtocolType> protocolsToAssign = new List<System.Net.SecurityProtocolType>();
                string sp = ConfigurationManager.AppSettings[protocolKey];
                if( string.IsNullOrEmpty(sp) )
                {
                    // A missing or empty setting falls back to TLS 1.2 alone.
                    sp = "TLS12";
                }

                string[] protocols = sp.Split(new char[] { ',' });
                foreach (string protocolCode in protocols)
                {
                    // Each entry is trimmed and upper-cased. An empty entry, such as the one after
                    // the trailing comma in "TLS12,", matches nothing and throws.
                    string pc = protocolCode.Trim().ToUpperInvariant();
                    System.Net.SecurityProtocolType pt;
                    if (!dictionaryOfProtocols.TryGetValue(pc, out pt))
                    {
                        throw new Exception(string.Format("The requested security protocol of {0} is not supported by the .NET framework.", pc));
                    }

                    protocolsToAssign.Add(pt);
                }

                if (protocolsToAssign.Count == 0)
                {
                    throw new Exception(string.Format("No security protocols were recognized in the '{0}' configuration key.  Please review this configuration and assign an appropriate value.", protocolKey));
                }

                System.Net.SecurityProtocolType sptToAssign = protocolsToAssign[0];
                foreach (var protocolEntry in protocolsToAssign)
                {
                    // Flags are combined with OR, so "Tls11,Tls12" gives 768 | 3072 = 3840.
                    // Starting from the first element ORs it in twice, which changes nothing.
                    sptToAssign = sptToAssign | protocolEntry;
                }

                System.Net.ServicePointManager.SecurityProtocol = sptToAssign;
                // Reads the value back and fails if the runtime stored anything other than what
                // was assigned.
                if (!(System.Net.ServicePointManager.SecurityProtocol == sptToAssign))
                {
                    throw new Exception(string.Format("The requested security protol [{0}] was not assigned properly; it was reset to [{1}].", sptToAssign, System.Net.ServicePointManager.SecurityProtocol));
                }
            }
            catch( Exception ex )
            {
                // Every failure, including the unsupported-name and readback cases, is rethrown as
                // a plain Exception whose message holds the original type and message. The
                // original exception is not attached.
                string m = string.Format("Failure in configuring network security protocol of type {0} with message '{1}'.", ex.GetType(), ex.Message);
                throw new Exception(m);
            }
        }
    }
}
