using FenneNex;
using System;
using System.Configuration;
using Xunit;

namespace Tests.client
{
    public class AppConfigTests
    {
        // Every address and setting comes from the program's config file: a key missing there
        // makes its property null and the job that reads it fails.
        [Fact]
        public void ConfigFileHoldsEveryKeyAppConfigReads()
        {
            var keys = ConfigurationManager.OpenExeConfiguration(typeof(AppConfig).Assembly.Location).AppSettings.Settings.AllKeys;

            foreach (var property in typeof(AppConfig).GetProperties())
            {
                Assert.Contains(property.Name, keys, StringComparer.OrdinalIgnoreCase);
            }
        }
    }
}
