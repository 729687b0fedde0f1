using System;
using System.Linq;
using System.Text;
using System.IO;

using System.Security.Cryptography;

using Draviria.Storage;
using Draviria.WebServices.Common;

namespace Draviria.WebServices.Common
{
    public class HiWebServiceUtil
    {
        #region Private
        /// <summary>
        /// The salt bytes come from this constant through _salt; changing it changes the derived
        /// key and breaks decryption of every stored ciphertext.
        /// </summary>
        private const string SaltString = "SALT_PLACEHOLDER";
        private const string ShareSecretString = "SHARED_SECRET_PLACEHOLDER";

        #endregion
               

        /// <summary>
        /// This method encrypts the password payload to ensure that it crosses the line as an encrypted string.
        /// </summary>
        /// <param name="clearPassword">User password to encrypt</param>
        /// <returns>Encrypted string representing the user's password.</returns>
        public static string EncryptPassword(string clearPassword)
        {
                // Validate parameters
                if (string.IsNullOrEmpty(clearPassword))
                    throw new ArgumentNullException(WebServiceFaultExceptionHandler.ConstructErrorMessage("Error: Password Required."));

                // Declare the RijndaelManaged object
                // used to encrypt the data.
                string cipherPwd = null;
                // Created outside the try so the finally block can Clear it even when key
                // derivation or encryption throws.
                RijndaelManaged rijndael = null;
                try
                {
                    // Generate key
                    Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(ShareSecretString, _salt);                    
                    rijndael = new RijndaelManaged();                   
                    // The key is derived with Rfc2898DeriveBytes at its default iteration count,
                    // KeySize/8 bytes long, which is 32 bytes for the default 256-bit Rijndael
                    // key; DecryptPassword must derive it the same way.
                    rijndael.Key = key.GetBytes(rijndael.KeySize / 8);
                
                    //  Create a encryptor to perform the stream transform.
                    ICryptoTransform encryptor = rijndael.CreateEncryptor(rijndael.Key, rijndael.IV);

                    // Create the streams used for encryption.
                    using (MemoryStream memstream = new MemoryStream())
                    {
                        // prepend the IV
                        memstream.Write(BitConverter.GetBytes(rijndael.IV.Length), 0, 4);
                        // Output layout is a 4-byte IV length, then the IV, then the ciphertext,
                        // all Base64 encoded; a fresh random IV means that the same password
                        // encrypts differently each time.
                        memstream.Write(rijndael.IV, 0, rijndael.IV.Length);

                        // Disposing the CryptoStream writes the final padded block, so ToArray
                        // must be called only after both inner usings close; disposing it also
                        // disposes memstream, and ToArray still works after that.
                        using (CryptoStream csEncrypt = new CryptoStream(memstream, encryptor, CryptoStreamMode.Write))
                        {
                            using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                            {
                                //Write all data to the stream.
                                swEncrypt.Write(clearPassword);
                            }
                        }

                        // The length prefix is machine-endian from BitConverter, so both ends must
                        // share a byte order.
                        cipherPwd = Convert.ToBase64String(memstream.ToArray());
                    }
                }
                finally
                {
                    // Clear releases the key material held by the algorithm object.
                    if (rijndael != null)
                        rijndael.Clear();
                }

                // Return the encrypted bytes from the memory stream.
                return cipherPwd;
        }


        /// <summary>
        /// This method is responsible for decrypting a user password.
        /// </summary>
        /// <param name="cipherPassWd"></param>
        /// <returns></returns>
        public static string DecryptPassword(string cipherPassWd)
        {
               // Validate parameters
               if (string.IsNullOrEmpty(cipherPassWd))
                   throw new ArgumentNullException(WebServiceFaultExceptionHandler.ConstructErrorMessage("Password is required"));

               // Declare the RijndaelManaged object
               // used to decrypt the data.
               RijndaelManaged rijndael = null;

               // Declare the string used to hold
               // the decrypted text.
               string pwd = null;

               try
               {
                   // Generate key
                   Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(ShareSecretString, _salt);

                   // Text that is not valid Base64 throws a FormatException here.
                   byte[] cipher = Convert.FromBase64String(cipherPassWd);

                   using (MemoryStream memstream = new MemoryStream(cipher))
                   {
                       rijndael = new RijndaelManaged();
                       // The key must be derived exactly as in EncryptPassword, or the final block
                       // fails to unpad and a CryptographicException is thrown.
                       rijndael.Key = key.GetBytes(rijndael.KeySize / 8);
                      
                       // IV is in the stream of encrypted data - retrieve it and apply
                       rijndael.IV = ReadByteArray(memstream);

                       // Create a decrytor to perform the stream transform.
                       ICryptoTransform decryptor = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV);

                       // Create the streams used for decryption.                   
                       using (CryptoStream csDecrypt = new CryptoStream(memstream, decryptor, CryptoStreamMode.Read))
                       {
                           using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                           {
                               // Read the decrypted bytes from the decrypting stream
                               // and place them in a string.
                               pwd = srDecrypt.ReadToEnd();
                           }
                       }
                   }
               }
               finally
               {
                   if (rijndael != null)
                       rijndael.Clear();
               }           

               return pwd;

            
        }

        /// <summary>
        /// Helper functions to support the Decrypt Password function
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private static byte[] ReadByteArray(Stream s)
        {
            // Reads the 4-byte length prefix that EncryptPassword writes ahead of the IV.
            byte[] rawLength = new byte[4];
            if (s.Read(rawLength, 0, rawLength.Length) != rawLength.Length)
            {
                throw new SystemException(WebServiceFaultExceptionHandler.ConstructErrorMessage("Error: Not properly formatted byte array"));
            }

            int length = BitConverter.ToInt32(rawLength, 0);
            // Rejects a negative length or one longer than the bytes remaining, so a corrupt
            // prefix cannot allocate a huge buffer; the bounds check only applies to seekable
            // streams.
            if (length < 0 || (s.CanSeek && length > s.Length - s.Position))
            {
                throw new SystemException(WebServiceFaultExceptionHandler.ConstructErrorMessage("Error: Could not read byte array properly"));
            }

            byte[] buffer = new byte[length];
            // A single Read is trusted to fill the buffer, which holds for a MemoryStream.
            if (s.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                throw new SystemException(WebServiceFaultExceptionHandler.ConstructErrorMessage("Error: Could not read byte array properly"));
            }
            return buffer;
        }

        //Global salt to append on to the Key to use.
        private static byte[] _salt = System.Text.Encoding.ASCII.GetBytes(SaltString);
    }
}
