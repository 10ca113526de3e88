/*
 * Checks that AESEncryption.Decrypt, given TestCrypto's key, salt, iterations and vector, restores
 * a card number TestCrypto encrypted.
 */
using Advanced.Cryptography;
using Xunit;

public class CryptographyTests
{
  [Fact]
  public void DecryptsWhatAPortalEncrypted()
  {
    string cipher = TestCrypto.Encrypt("4111111111111111");
    Assert.Equal("4111111111111111", AESEncryption.Decrypt(cipher, TestCrypto.EncKey, TestCrypto.Salt,
      HashAlgorithm.SHA1, TestCrypto.Iterations, TestCrypto.Vector, KeySize.Bits256));
  }
}
