using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts a card or bank field as a portal does before it calls the service, with the sample PA defaults
/// (stubs/ sample data: ENCKEY, SALT, ITERATION, VECTOR, the same for every sample portal).
/// </summary>
public static class TestCrypto
{
  public const string EncKey = "apg-sample-key";
  public const string Salt = "apg-sample-salt";
  public const int Iterations = 2;
  public const string Vector = "@1B2c3D4e5F6g7H8";

  public static string Encrypt(string plainText)
  {
    using (Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(EncKey, Encoding.UTF8.GetBytes(Salt), Iterations, HashAlgorithmName.SHA1))
    using (RijndaelManaged aes = new RijndaelManaged { Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 })
    {
      aes.Key = derived.GetBytes(32);
      aes.IV = Encoding.UTF8.GetBytes(Vector);
      using (ICryptoTransform encryptor = aes.CreateEncryptor())
      {
        byte[] plain = Encoding.UTF8.GetBytes(plainText);
        return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
      }
    }
  }
}
