using System;
using System.Configuration;
using ELVENO.VALVIVIO.PrintMessengerPlus.Utils;
using Xunit;

// The tests share the exe config (xunit.console.exe.config, a copy of App.config) and files beside it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class Settings
    {
        /// <summary>Runs the action with a setting changed in the config file, then puts it back.</summary>
        public static void With(string key, string value, Action action)
        {
            string old = ConfigurationManager.AppSettings[key];
            PMPlusUtils.UpdateConfig(key, value);
            try
            {
                action();
            }
            finally
            {
                PMPlusUtils.UpdateConfig(key, old);
            }
        }
    }
}
