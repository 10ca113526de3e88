using System.Configuration;
using System.Reflection;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("TestHost", "AdvancedPaymentAuthorization.Tests")]

/// <summary>
/// On Mono, the first use of System.Web (HttpUtility, which the processors' submitters call) puts the web
/// configuration system in place of the test's App.config, and outside a web host it finds no appSettings.
/// This runs before any test: it lets System.Web make its change, then puts the App.config system back.
/// </summary>
public class TestHost : XunitTestFramework
{
  public TestHost(IMessageSink messageSink) : base(messageSink)
  {
    FieldInfo configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
    object appConfig = configSystem == null ? null : configSystem.GetValue(null);
    System.Web.HttpUtility.UrlEncode("<init/>");
    if (appConfig != null) configSystem.SetValue(null, appConfig);
  }

  /// <summary>
  /// Writes a setting into the test's own config file and reloads it with a fresh client configuration
  /// system (Mono's RefreshSection does not re-read it). Callers put the value back afterwards.
  /// </summary>
  public static void SetAppSetting(string key, string value)
  {
    Configuration config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap
      { ExeConfigFilename = System.AppDomain.CurrentDomain.SetupInformation.ConfigurationFile }, ConfigurationUserLevel.None);
    config.AppSettings.Settings[key].Value = value;
    config.Save();
    typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null,
      System.Activator.CreateInstance(typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem"), true));
  }
}

/// <summary>The test classes that change a setting run one after another, apart from the rest.</summary>
[Xunit.CollectionDefinition("Settings", DisableParallelization = true)]
public class SettingsCollection { }
