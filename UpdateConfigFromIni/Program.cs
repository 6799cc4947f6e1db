/*
 * Command-line tool that rewrites selected appSettings entries of a .NET config file, taking some
 * values from an INI file and setting others to fixed constants. Main first checks the two
 * arguments for count, extension and existence, then loads the config into an XmlDocument. It
 * walks each appSettings child, matches its first attribute against a list of known keys and
 * overwrites its second attribute, and finally saves the document back over the same path. The
 * exit code is 1 only when the save succeeds; usage errors, validation failures and exceptions all
 * return 0.
 */
using System;
using System.IO;
using System.Xml;

namespace UpdateConfigFromIni
{
    class Program
    {
        static int Main(string[] args)
        {
            // Exactly two arguments are required, INI path first and config path second; any other
            // count prints usage and exits with 0, the same code used for failures.
            if (args.Length != 2)
            {
                Console.WriteLine("This application expects 2 parameters....");
                Console.WriteLine("-----------------------------------------");
                Console.WriteLine("PARAMETER:1=> Ini file path");
                Console.WriteLine("PARAMETER:2=> Config file path");
                Console.WriteLine("Example: UpdateConfigFromIni D:\\Setup.ini D:\\PrintMessengerPlus.exe.config");
                Console.WriteLine("-----------------------------------------");
                return 0;
            }

            // Extension checks are case-insensitive through ToUpper, so Setup.Ini passes, while a
            // path with no extension gives an empty string and fails. They run before the
            // existence checks, so a wrong file type is reported even when the file is also
            // missing.
            if (Path.GetExtension(args[0]).ToUpper() != ".INI")
            {
                Console.WriteLine("\nPARAMETER:1=> Invalid file type specified. Ini file is expected.");
                return 0;
            }

            if (Path.GetExtension(args[1]).ToUpper() != ".CONFIG")
            {
                Console.WriteLine("\nPARAMETER:2=> Invalid file type specified. Config file is expected.");
                return 0;
            }

            // Existence is checked only here; if a file disappears before it is read, Load throws
            // into the catch below, while the INI reads simply return empty values.
            if (!File.Exists(args[0]))
            {
                Console.WriteLine("\nPARAMETER:1=> Ini file does not exists in the path.");
                return 0;
            }

            if (!File.Exists(args[1]))
            {
                Console.WriteLine("\nPARAMETER:2=> Config file does not exists in the path.");
                return 0;
            }

            try
            {
                //Create an instance of Ini file class
                IniFile ini = new IniFile(args[0]);

                //Create a new XmlDocument object
                XmlDocument document = new XmlDocument();

                //Loading the config file to XmlDocument object
                document.Load(args[1]);

                // Enumerating an XmlNode yields its direct child nodes, so only appSettings
                // elements placed directly under the root are visited; the name match is
                // case-sensitive, and every such section found is processed.
                foreach (XmlNode element in document.DocumentElement)
                {
                    if (element.Name.Equals("appSettings"))
                    {
                        // Keys are matched by attribute position rather than by name:
                        // Attributes[0] is taken as the key and Attributes[1] as the value, so
                        // entries must be written key first and value second, as in add key=...
                        // value=....
                        foreach (XmlNode node in element.ChildNodes)
                        {
                            // Comments and elements with fewer than two attributes (clear, remove)
                            // are skipped before Attributes[0] and Attributes[1] are read below.
                            if (node is XmlElement && node.Attributes.Count > 1)
                            {
                                //Update the app version
                                if (node.Attributes[0].Value.Equals("Version"))
                                {
                                    // Each check below is independent and uses case-sensitive
                                    // ordinal Equals, so at most one matches a given entry. Keys
                                    // not in this list are left unchanged, and listed keys absent
                                    // from the config are not added. INI-sourced values replace
                                    // the old value even when the INI lacks the key, in which case
                                    // the setting becomes empty.
                                    node.Attributes[1].Value = ini.ConfigReadValue("Launcher", "Version");
                                }

                                //Enable AutoProxy
                                if (node.Attributes[0].Value.Equals("EnableAutoProxy"))
                                {
                                    // Constant values like this one ignore the INI entirely and
                                    // are written on every run.
                                    node.Attributes[1].Value = "1";
                                }

                                //Update the end point url
                                if (node.Attributes[0].Value.Equals("EndPointURL"))
                                {
                                    // Stored as raw text with no format check.
                                    node.Attributes[1].Value = ini.ConfigReadValue("Launcher", "EndPointURL");
                                }

                                //Update the ssl value
                                if (node.Attributes[0].Value.Equals("UseSSL"))
                                {
                                    // Copied as text without conversion or validation, so the INI
                                    // must already hold the exact form the config needs.
                                    node.Attributes[1].Value = ini.ConfigReadValue("Launcher", "UseSSL");
                                }

                                //Update the customer support url
                                if (node.Attributes[0].Value.Equals("CustomerSupportURL"))
                                {
                                    node.Attributes[1].Value = ini.ConfigReadValue("Launcher", "CustomerSupportURL");
                                }

                                //Update the forgot password url
                                if (node.Attributes[0].Value.Equals("ForgotPwdURL"))
                                {
                                    // The config key ForgotPwdURL is filled from the INI key
                                    // QuestionURL, so renaming either side breaks this link.
                                    node.Attributes[1].Value = ini.ConfigReadValue("Launcher", "QuestionURL");
                                }

                                //Update the sign up/register url
                                if (node.Attributes[0].Value.Equals("VALVIVIORegisterURL"))
                                {
                                    // VALVIVIORegisterURL takes Launcher/RegisterURL, another case
                                    // where the config key and the INI key differ.
                                    node.Attributes[1].Value = ini.ConfigReadValue("Launcher", "RegisterURL");
                                }

                                //Set the upload timeout to 600000
                                if (node.Attributes[0].Value.Equals("UploadServiceTimeout"))
                                {
                                    node.Attributes[1].Value = "600000";
                                }

                                //Update the Window title
                                if (node.Attributes[0].Value.Equals("WindowTitle"))
                                {
                                    // The INI key contains a space and is passed exactly as
                                    // written; it is read from the Branding section, not Launcher
                                    // like the keys above.
                                    node.Attributes[1].Value = ini.ConfigReadValue("Branding", "Window Title");
                                }

                                //Update the OEM Name
                                if (node.Attributes[0].Value.Equals("OEM"))
                                {
                                    node.Attributes[1].Value = ini.ConfigReadValue("Branding", "OEM");
                                }

                                //Update the Enable/Disable Save button
                                if (node.Attributes[0].Value.Equals("EnableSaveButton"))
                                {
                                    node.Attributes[1].Value = ini.ConfigReadValue("Branding", "EnableSaveButton");
                                }

                                //Update the Disable/Enable upload button
                                if (node.Attributes[0].Value.Equals("DisableUploadButton"))
                                {
                                    node.Attributes[1].Value = ini.ConfigReadValue("Branding", "DisableUploadButton");
                                }

                                //Disable PDF encryption by default
                                if (node.Attributes[0].Value.Equals("EncryptPDF"))
                                {
                                    // EncryptPDF and RetainPS are both forced to 0 on every run,
                                    // overriding whatever the config already held.
                                    node.Attributes[1].Value = "0";
                                }

                                //Disable retaining ps files by default
                                if (node.Attributes[0].Value.Equals("RetainPS"))
                                {
                                    node.Attributes[1].Value = "0";
                                }

                                //enable error log
                                if (node.Attributes[0].Value.Equals("EnableErrorLogging"))
                                {
                                    node.Attributes[1].Value = "1";
                                }

                                //Set the error log length
                                if (node.Attributes[0].Value.Equals("ErrorLogLength"))
                                {
                                    // The maximum number of lines kept in the error log file.
                                    node.Attributes[1].Value = "2000";
                                }

                                //Disable Save/Login
                                if (node.Attributes[0].Value.Equals("DisableSaveLogin"))
                                {
                                    // DisableSaveLogin and SaveLogin are separate keys, and both
                                    // are set to 0.
                                    node.Attributes[1].Value = "0";
                                }

                                //Disable Save/Login
                                if (node.Attributes[0].Value.Equals("SaveLogin"))
                                {
                                    node.Attributes[1].Value = "0";
                                }

                                //Update the Main Banner Image path
                                if (node.Attributes[0].Value.Equals("BrandingImgPath"))
                                {
                                    // Image paths are fixed literals beginning with a backslash,
                                    // written as verbatim strings so each backslash stays single;
                                    // the INI has no say over them.
                                    node.Attributes[1].Value = @"\branding\banner.bmp";
                                }

                                //Update the Windows Tray Icon Image path
                                if (node.Attributes[0].Value.Equals("IconImgPath"))
                                {
                                    node.Attributes[1].Value = @"\branding\ToolTray.ico";
                                }

                                //Update the View Image path
                                if (node.Attributes[0].Value.Equals("ViewImgPath"))
                                {
                                    node.Attributes[1].Value = @"\branding\Opn.png";
                                }

                                //Update the Remove Image path
                                if (node.Attributes[0].Value.Equals("RemoveImgPath"))
                                {
                                    node.Attributes[1].Value = @"\branding\Rem.png";
                                }

                                //Update the Up Image path
                                if (node.Attributes[0].Value.Equals("MoveUpImgPath"))
                                {
                                    node.Attributes[1].Value = @"\branding\MUp.jpg";
                                }

                                //Update the Down Image path
                                if (node.Attributes[0].Value.Equals("MoveDownImgPath"))
                                {
                                    node.Attributes[1].Value = @"\branding\MDn.jpg";
                                }

                                //Update the PDF Icon path
                                if (node.Attributes[0].Value.Equals("PDFImgPath"))
                                {
                                    node.Attributes[1].Value = @"\branding\pdf_icon.gif";
                                }

                                //Update the Ani Progress Image path
                                if (node.Attributes[0].Value.Equals("AniProgressImgPath"))
                                {
                                    node.Attributes[1].Value = @"\branding\progressbar.gif";
                                }
                            }
                        }
                    }
                }

                //Save the config file
                document.Save(args[1]);

                // Save overwrites the config in place even if no key matched. Because
                // PreserveWhitespace is left false, formatting between elements may change, even
                // around untouched entries.
                Console.WriteLine("\nConfig update successful.");
                // Returning 1 here and 0 everywhere else lets a calling script detect success by a
                // nonzero exit code.
                return 1;
            }
            catch (Exception ex)
            {
                // Any exception from loading, editing or saving lands here and only its stack
                // trace is printed; a failure before Save leaves the config file as it was.
                Console.WriteLine("\nConfig update failed. Error Description:\n" + ex.StackTrace);
                return 0;
            }
        }
    }
}
