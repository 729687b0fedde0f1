/*
 * Protects strings with Windows DPAPI and moves text into and out of SecureString. Protect and
 * Unprotect use the same entropy string and LocalMachine scope, so data can only be decrypted on
 * the machine that encrypted it, and only with the same entropy. Ciphertext is carried as Base64
 * of the protected UTF-16 bytes.
 */
using System;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Draviria.Storage
{
  public static class Security
  {
    /// <summary>
    /// Encryption and decryption must use this same value, or Unprotect fails.
    /// </summary>
    private const string EntropyValue = "ENTROPY_PLACEHOLDER";

    public static string EncryptData(string stringToEncrypt)
    {
      byte[] dataToCrypt =
        ProtectedData.Protect(
            Encoding.Unicode.GetBytes(stringToEncrypt),
            Encoding.Unicode.GetBytes(EntropyValue),
            DataProtectionScope.LocalMachine);
      // Base64 makes the binary blob storable as text; DecryptData reverses this first.
      return Convert.ToBase64String(dataToCrypt);
    }

    public static string DecryptData(string stringToDecrypt)
    {
      // Input that is not valid Base64 throws FormatException before Unprotect runs.
      byte[] dataToDecrypt =
        ProtectedData.Unprotect(
            Convert.FromBase64String(stringToDecrypt),
            Encoding.Unicode.GetBytes(EntropyValue),
            DataProtectionScope.LocalMachine);
      return Encoding.Unicode.GetString(dataToDecrypt);
    }

    public static string ConvertSecureStringToString(System.Security.SecureString value)
    {
      IntPtr valuePtr = IntPtr.Zero;
      try
      {
        valuePtr = Marshal.SecureStringToGlobalAllocUnicode(value);
        // The managed string copy stays in memory after the native buffer is zeroed.
        return Marshal.PtrToStringUni(valuePtr);
      }
      finally
      {
        // The native copy is zeroed and freed even if the conversion throws.
        Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
      }
    }

    public static SecureString ConvertStringToSecureString(string Source)
    {
      // A null or empty input gives null, not an empty SecureString.
      if (string.IsNullOrEmpty(Source))
      {
        return null;
      }

      SecureString result = new SecureString();
      foreach (char c in Source.ToCharArray())
      {
        result.AppendChar(c);
      }

      return result;
    }
  }
}
