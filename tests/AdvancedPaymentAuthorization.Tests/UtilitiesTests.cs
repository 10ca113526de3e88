/*
 * Checks the static helpers of Utilities and the Encryptor on plain values, with no database or
 * network: splitting a card expiry, a query-string round trip, XML escaping and layered
 * encryption.
 */
using System.Collections.Specialized;
using Advanced.WebService.PaymentGateway;
using Xunit;

public class UtilitiesTests
{
  /// <summary>
  /// Each row expects the first two characters as the month and the rest as the year, so a slash is
  /// dropped and a six-digit expiry keeps a four-digit year.
  /// </summary>
  [Theory]
  [InlineData("1228", "12", "28")]
  [InlineData("07/29", "07", "29")]
  [InlineData("072029", "07", "2029")]
  public void ExpiryMonthYearSplitsMonthThenYear(string expiry, string month, string year)
  {
    Assert.Equal(new[] { month, year }, Utilities.ExpiryMonthYear(expiry));
  }

  [Fact]
  public void QueryStringRoundTripKeepsSpecialCharacters()
  {
    // The name holds &, =, +, space and %, which all mean something in a query string, so getting
    // exactly two pieces when splitting on & shows the inner ampersand was escaped.
    NameValueCollection values = new NameValueCollection { { "Name", "O'Brien & Sons=+ 100%" }, { "Amount", "10.50" } };
    string query = Utilities.BuildQueryString(values);
    Assert.Equal(2, query.Split('&').Length);
    NameValueCollection parsed = Utilities.ParseQueryString(query);
    Assert.Equal("O'Brien & Sons=+ 100%", parsed["Name"]);
    Assert.Equal("10.50", parsed["Amount"]);
  }

  [Fact]
  public void EncodeSpecialCharactersEscapesXml()
  {
    Assert.Equal("A &amp; B &lt;C&gt; &quot;D&quot; &apos;E&apos;", Utilities.EncodeSpecialCharacters("A & B <C> \"D\" 'E'"));
  }

  [Fact]
  public void ModeKEncryptionRoundTrip()
  {
    // ModeK decrypts the stored values with the configured key, then encrypts with the stored keys
    // (here the configured key again, so DecryptValue can undo both layers).
    Encryptor enc = new Encryptor();
    string key = "apg-sample-encryptor-key";
    string password = enc.DecryptValue(enc.EncryptValue("secret-password", key));
    Assert.Equal("secret-password", password);
    // Nesting shows that each EncryptValue layer is undone by exactly one DecryptValue call,
    // innermost last.
    Assert.Equal(password, enc.DecryptValue(enc.DecryptValue(enc.EncryptValue(enc.EncryptValue(password, key), key))));
  }
}
