/*
 * Turns strings into Base64 Rijndael ciphertext and back, and loads images embedded in the
 * assembly. EncryptIt and DecryptIt share one static key and IV and the same mode and padding, so
 * DecryptIt correctly reverses only text that EncryptIt produced.
 */
using System;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Reflection;

namespace NinjaTrader.TORDETOR
{
    public static class Helper
    {
        /// <summary>
        /// Key and IV shared by both methods; in ECB mode the IV does not change the output.
        /// </summary>
        private static byte[] _rijnKey = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private static byte[] _rijnIV = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        public static string EncryptIt(string s)
        {
            RijndaelManaged rijn = new RijndaelManaged();
            rijn.Mode = CipherMode.ECB;
            // Zero padding fills out the last 16-byte block with zero bytes, which DecryptIt
            // strips again.
            rijn.Padding = PaddingMode.Zeros;

            string result;

            using (var ms = new MemoryStream())
            {

                using (var encr = rijn.CreateEncryptor(_rijnKey, _rijnIV))
                {

                    using (CryptoStream cs = new CryptoStream(ms, encr, CryptoStreamMode.Write))
                    {

                        // Disposing the writer flushes it and closes the CryptoStream, which
                        // writes the final block, so ms holds the full ciphertext only after this
                        // block ends.
                        using (StreamWriter ss = new StreamWriter(cs))
                        {

                            ss.Write(s);
                        }
                    }
                }

                // ToArray still works even though the nested disposal has closed the memory
                // stream.
                result = Convert.ToBase64String(ms.ToArray());
            }

            rijn.Clear();

            return result;
        }

        public static string DecryptIt(string s)
        {
            RijndaelManaged rijn = new RijndaelManaged();
            rijn.Mode = CipherMode.ECB;
            rijn.Padding = PaddingMode.Zeros;

            string result;

            using (var ms = new MemoryStream(Convert.FromBase64String(s)))
            {
                using (var decr = rijn.CreateDecryptor(_rijnKey, _rijnIV))
                {

                    using (CryptoStream cs = new CryptoStream(ms, decr, CryptoStreamMode.Read))
                    {

                        using (StreamReader sr = new StreamReader(cs))
                        {

                            result = sr.ReadToEnd();
                        }
                    }
                }
            }

            rijn.Clear();

            // Strips the zero padding; a source string that itself ended in '\0' characters also
            // loses them.
            return result.TrimEnd('\0');
        }

        public static Image GetImage(string imageName)
        {
            string name = "TORDETORLicenceCheck.Images." + imageName;
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);

            Image image = null;
            // The method returns null when no resource has that name.
            if (stream != null)
            {
                image = Image.FromStream(stream);
            }

            return image;
        }
    }
}
