using System;
using System.Configuration;
using System.Globalization;

namespace Advanced.WebService.PaymentGateway.DataProvider.Configuration
{
  /// <summary>
  /// The service's own settings, read from the application settings.
  /// </summary>
  public static class Manager
  {
    /// <summary>CSI's collection mode for the external source: setting "CollectionMode.&lt;source&gt;", else "CollectionMode".</summary>
    public static string GetCollectionMode(string extSource)
    {
      return ConfigurationManager.AppSettings["CollectionMode." + (extSource ?? "").Trim()] ?? ConfigurationManager.AppSettings["CollectionMode"];
    }

    public static bool AreSerializedObjectsLogged() { return Flag("AreSerializedObjectsLogged"); }

    /// <summary>The processors' HTTP timeout in milliseconds.</summary>
    public static int GetTimeout() { return int.Parse(ConfigurationManager.AppSettings["Timeout"], CultureInfo.InvariantCulture); }

    public static double GetDefaultFeeAmount() { return double.Parse(ConfigurationManager.AppSettings["DefaultFeeAmount"], CultureInfo.InvariantCulture); }

    public static bool IsPFPDualAuthorization() { return Flag("IsPFPDualAuthorization"); }

    public static bool UseSeparateUrlsForCOandREAccounts { get { return Flag("UseSeparateUrlsForCOandREAccounts"); } }

    private static bool Flag(string name)
    {
      return "true".Equals(ConfigurationManager.AppSettings[name], StringComparison.OrdinalIgnoreCase);
    }
  }
}
