/*
 * Runs the client's update check, login and string overrides against the UploadService.exe server.
 * The UploadServiceStandIn fixture starts that server once per test class, on the port of the
 * EndPointURL setting. The fixture polls the port until it accepts a TCP connection, trying up to
 * 100 times 100 ms apart. On Dispose it kills the process if it is still running.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Net.Sockets;
using System.Threading;
using System.Web.Services.Protocols;
using ELVENO.VALVIVIO.PrintMessengerPlus.User;
using ELVENO.VALVIVIO.PrintMessengerPlus.Utils;
using PrintMessengerPlus;
using Xunit;

namespace Tests
{
    /// <summary>Starts the upload service stand-in (stubs/UploadService) from the test folder on the port that App.config names.</summary>
    public class UploadServiceStandIn : IDisposable
    {
        Process server;

        public UploadServiceStandIn()
        {
            int port = new Uri(ConfigurationManager.AppSettings["EndPointURL"]).Port;
            ProcessStartInfo start = new ProcessStartInfo("mono", "UploadService.exe " + port);
            start.UseShellExecute = false;
            server = Process.Start(start);
            for (int tries = 0; tries < 100; tries++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            if (!server.HasExited)
                server.Kill();
        }
    }

    public class UploadServiceTests : IClassFixture<UploadServiceStandIn>
    {
        [Fact]
        public void UpdateIsFoundOnlyForAnOlderVersion()
        {
            // An update is expected for the configured Version, so the result is the installer URL
            // on 127.0.0.1.
            string url = new LoginDetails().CheckIsUpdateAvailable();
            Assert.StartsWith("http://127.0.0.1:", url);
            Assert.EndsWith("/WindowsPrintMessengerInstall.msi", url);

            Settings.With("Version", "1.10.0.0", () => Assert.Equal("-1", new LoginDetails().CheckIsUpdateAvailable()));
        }

        [Fact]
        public void WrongPasswordIsASoapFault()
        {
            // The wrong password is encrypted the way a saved one is, so login reaches the service
            // and its fault arrives as SoapException.
            Settings.With("Password", PMPlusUtils.EncryptData("wrong", ELVENO.VALVIVIO.PrintMessengerPlus.Constants.PMConstants.PWD_PASSPHRASE), () =>
                Assert.Throws<SoapException>(() => new LoginDetails().CheckIsUpdateAvailable()));
        }

        [Fact]
        public void SiteOverridesReplaceResourceStrings()
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            FileUploadServiceInterface.PrepareForUse();

            // After PrepareForUse under the en-US UI culture, GetString is expected to give
            // exactly these texts for the two keys.
            Assert.Equal("Update Now", PMPlusUtils.GetString("BtnTxtUpdate", "en-US"));
            Assert.Equal("Checking update...Please wait...", PMPlusUtils.GetString("LblTxtCheckingUpdate", "en-US"));
        }
    }
}
