/*
 * Turns strings into self-contained base64 tokens and back. CreateAes builds the cipher for both
 * directions, so mode, padding and key derivation always match. EncryptValue takes its key from
 * the caller, while the public DecryptValue reads it from configuration, so a token decrypts only
 * if it was made with that configured string.
 */
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace Advanced.WebService.PaymentGateway
{
  /// <summary>
  /// AES-256-CBC with PKCS7 padding; the key is the SHA-256 of the key string and the output is
  /// base64 of a random 16-byte IV followed by the ciphertext. DecryptValue uses AppSetting EncryptorKey.
  /// </summary>
  public class Encryptor
  {
    public string DecryptValue(string value)
    {
      return DecryptValue(value, ConfigurationManager.AppSettings["EncryptorKey"]);
    }

    public string EncryptValue(string value, string key)
    {
      using (Aes aes = CreateAes(key))
      {
        // A fresh IV on each call makes two encryptions of one value differ.
        aes.GenerateIV();
        byte[] plain = Encoding.UTF8.GetBytes(value);
        using (ICryptoTransform encryptor = aes.CreateEncryptor())
        {
          byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
          // Example: 5 UTF-8 bytes pad to one 16-byte block, giving 32 bytes and 44 base64
          // characters; 16 bytes gain a whole padding block, giving 48 bytes.
          byte[] output = new byte[aes.IV.Length + cipher.Length];
          Buffer.BlockCopy(aes.IV, 0, output, 0, aes.IV.Length);
          Buffer.BlockCopy(cipher, 0, output, aes.IV.Length, cipher.Length);
          return Convert.ToBase64String(output);
        }
      }
    }

    private string DecryptValue(string value, string key)
    {
      byte[] input = Convert.FromBase64String(value);
      using (Aes aes = CreateAes(key))
      {
        byte[] iv = new byte[16];
        // The first 16 bytes are the IV; input shorter than that fails in this copy before any
        // decryption.
        Buffer.BlockCopy(input, 0, iv, 0, iv.Length);
        aes.IV = iv;
        using (ICryptoTransform decryptor = aes.CreateDecryptor())
        {
          byte[] plain = decryptor.TransformFinalBlock(input, iv.Length, input.Length - iv.Length);
          return Encoding.UTF8.GetString(plain);
        }
      }
    }

    private static Aes CreateAes(string key)
    {
      Aes aes = Aes.Create();
      aes.Mode = CipherMode.CBC;
      aes.Padding = PaddingMode.PKCS7;
      using (SHA256 sha = SHA256.Create())
      {
        aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
      }
      return aes;
    }
  }
}
