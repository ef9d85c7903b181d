using System;
using System.Text;
using System.Security.Cryptography;

namespace DalnoVan.Entities
{
  public class SimpleHash
  {
    /// <summary>
    /// Returns Base64(hash(UTF-8 text followed by salt) followed by salt). With SHA1 and a 16-byte
    /// salt that is 20 + 16 = 36 bytes, or 48 characters. A null plainText throws in GetBytes.
    /// </summary>
    public static string ComputeHash(string plainText,
                                     string hashAlgorithm,
                                     byte[] saltBytes)
    {
      // If salt is not specified, generate it on the fly.
      if (saltBytes == null)
      {
        // Define min and max salt sizes.
        Random rnd = new Random();
        // The upper bound is exclusive, so the salt is 4 to 7 bytes. A random salt means repeated
        // calls give different strings, and a check must reuse the salt from the result's tail.
        int saltSize = rnd.Next(4, 8);
        // Allocate a byte array, which will hold the salt.
        saltBytes = new byte[saltSize];

        // Initialize a random number generator.
        RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
        // Fill the salt with cryptographically strong byte values.
        rng.GetNonZeroBytes(saltBytes);
      }
      // Convert plain text into a byte array.
      byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);

      // Allocate array, which will hold plain text and salt.
      byte[] plainTextWithSaltBytes =
              new byte[plainTextBytes.Length + saltBytes.Length];

      // Copy plain text bytes into resulting array.
      for (int i = 0; i < plainTextBytes.Length; i++)
        plainTextWithSaltBytes[i] = plainTextBytes[i];

      // Append salt bytes to the resulting array.
      for (int i = 0; i < saltBytes.Length; i++)
        plainTextWithSaltBytes[plainTextBytes.Length + i] = saltBytes[i];

      // Because we support multiple hashing algorithms, we must define
      // hash object as a common (abstract) base class. We will specify the
      // actual hashing algorithm class later during object creation.
      HashAlgorithm hash;

      // Make sure hashing algorithm name is specified.
      if (hashAlgorithm == null)
        hashAlgorithm = "";


      // Initialize appropriate hashing algorithm class.
      switch (hashAlgorithm.ToUpper())
      {
        // Names match case-insensitively. SecretKeyService always asks for "SHA1".
        case "SHA1":
          hash = new SHA1Managed();
          break;

        case "SHA256":
          hash = new SHA256Managed();
          break;

        case "SHA384":
          hash = new SHA384Managed();
          break;

        case "SHA512":
          hash = new SHA512Managed();
          break;

        // Any other name, including null or empty, falls back to MD5, which produces a 16-byte
        // hash.
        default:
          hash = new MD5CryptoServiceProvider();
          break;
      }

      // Compute hash value of our plain text with appended salt.
      byte[] hashBytes = hash.ComputeHash(plainTextWithSaltBytes);

      // Create array which will hold hash and original salt bytes.
      byte[] hashWithSaltBytes = new byte[hashBytes.Length +
                                          saltBytes.Length];

      // Copy hash bytes into resulting array.
      for (int i = 0; i < hashBytes.Length; i++)
        hashWithSaltBytes[i] = hashBytes[i];

      // Append salt bytes to the result.
      for (int i = 0; i < saltBytes.Length; i++)
        hashWithSaltBytes[hashBytes.Length + i] = saltBytes[i];

      // Convert result into a base64-encoded string.
      string hashValue = Convert.ToBase64String(hashWithSaltBytes);

      // Return the result.
      return hashValue;
    }
  }
}
