// Stand-in for the file upload web service, which can't be had here: a small SOAP 1.1 server on
// 127.0.0.1 that answers the five calls of the client proxy PrintMessengerPlus.FileUploadService
// from UploadService.xml beside it, and serves the client installer by GET.
// Start: mono UploadService.exe [port]; without a port it takes the one in UploadService.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace UploadService
{
    class Program
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly HashSet<string> tokens = new HashSet<string>();
        static XElement data;
        static string baseDir, baseUrl;

        static void Main(string[] args)
        {
            baseDir = AppDomain.CurrentDomain.BaseDirectory;
            data = XElement.Load(Path.Combine(baseDir, "UploadService.xml"));
            baseUrl = "http://127.0.0.1:" + (args.Length > 0 ? args[0] : (string)data.Attribute("port")) + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            Console.WriteLine("Upload service stand-in listening on " + baseUrl);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    if (context.Request.HttpMethod == "GET")
                        ServeInstaller(context);
                    else
                        Answer(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        // The installer, under its own name and under the 64-bit name that the client asks for on a 64-bit OS.
        static void ServeInstaller(HttpListenerContext context)
        {
            string installer = (string)data.Attribute("installer");
            string name = context.Request.Url.Segments.Last();
            if (name != installer && name != installer.Replace("WindowsPrintMessengerInstall", "WindowsPrintMessengerInstall64Bit"))
            {
                context.Response.StatusCode = 404;
                return;
            }
            byte[] file = File.ReadAllBytes(Path.Combine(baseDir, installer));
            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength64 = file.Length;
            context.Response.OutputStream.Write(file, 0, file.Length);
        }

        static void Answer(HttpListenerContext context)
        {
            XElement call = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
            XNamespace ns = call.Name.Namespace;
            Func<string, string> arg = name => (string)call.Element(ns + name);
            XElement body;
            try
            {
                string method = call.Name.LocalName;
                body = new XElement(ns + (method + "Response"), new XElement(ns + (method + "Result"), Call(method, arg, ns)));
            }
            catch (SoapFault fault)
            {
                context.Response.StatusCode = 500;
                body = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", fault.Message), new XElement("detail"));
            }
            byte[] reply = Encoding.UTF8.GetBytes(new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", body))).ToString());
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = reply.Length;
            context.Response.OutputStream.Write(reply, 0, reply.Length);
        }

        static IEnumerable<object> Call(string method, Func<string, string> arg, XNamespace ns)
        {
            if (method == "LoginUser")
            {
                if (!data.Elements("Account").Any(a => (string)a.Attribute("user") == arg("userName") && (string)a.Attribute("password") == arg("password")))
                    throw new SoapFault("Invalid user name or password.");
                string token = Guid.NewGuid().ToString();
                tokens.Add(token);
                return new object[] { token };
            }
            if (method == "GetAdvancedPrintMessengerConfigurationData")
            {
                XElement site = Site(arg("siteKey"));
                return new object[] {
                    new XElement(ns + "UseAdvancedConfiguration", site != null && (bool)site.Attribute("advancedConfiguration")),
                    new XElement(ns + "UseAdvancedStringOverrides", site != null && (bool)site.Attribute("stringOverrides")) };
            }
            if (method == "GetAdvancedPrintMessengerStringOverrides")
            {
                XElement site = Site(arg("siteKey"));
                if (site == null)
                    throw new SoapFault("Unknown site key.");
                return site.Elements("Override").Where(o => (string)o.Attribute("culture") == arg("cultureName")).Select(o =>
                    new XElement(ns + "AdvancedPrintMessengerKeyValuePair", new XElement(ns + "Key", (string)o.Attribute("key")), new XElement(ns + "Value", (string)o.Attribute("value"))));
            }
            if (!tokens.Contains(arg("securityToken") ?? string.Empty))
                throw new SoapFault("Invalid security token.");
            if (method == "IsUpdateAvailable")
                return new object[] { new Version((string)data.Attribute("latestVersion")) > new Version(arg("version")) ? "true" : "false" };
            if (method == "GetUpdateURL")
                return new object[] { baseUrl + (string)data.Attribute("installer") };
            throw new SoapFault("Unknown method " + method + ".");
        }

        static XElement Site(string key)
        {
            return data.Elements("Site").FirstOrDefault(s => (string)s.Attribute("key") == key);
        }

        class SoapFault : Exception
        {
            public SoapFault(string message) : base(message) { }
        }
    }
}
