using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Advanced.Cryptography
{
  public enum HashAlgorithm { SHA1, SHA256, SHA384, SHA512 }
  public enum KeySize { Bits128 = 128, Bits192 = 192, Bits256 = 256 }

  /// <summary>
  /// AES-CBC decryption of the card and bank fields that reach the service: the key is derived from the
  /// portal's ENCKEY and SALT by PBKDF2 over the named hash, the IV is its VECTOR, the input base64.
  /// </summary>
  public static class AESEncryption
  {
    public static string Decrypt(string cipherText, string key, string salt, HashAlgorithm hashAlgorithm,
      int iterations, string initVector, KeySize keySize)
    {
      byte[] cipherBytes = Convert.FromBase64String(cipherText);
      using (Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(key, Encoding.UTF8.GetBytes(salt), iterations,
        new HashAlgorithmName(hashAlgorithm.ToString())))
      using (RijndaelManaged aes = new RijndaelManaged())
      {
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        aes.Key = derived.GetBytes((int)keySize / 8);
        aes.IV = Encoding.UTF8.GetBytes(initVector);
        using (ICryptoTransform decryptor = aes.CreateDecryptor())
        using (MemoryStream input = new MemoryStream(cipherBytes))
        using (CryptoStream crypto = new CryptoStream(input, decryptor, CryptoStreamMode.Read))
        using (StreamReader reader = new StreamReader(crypto, Encoding.UTF8))
        {
          return reader.ReadToEnd();
        }
      }
    }
  }
}
