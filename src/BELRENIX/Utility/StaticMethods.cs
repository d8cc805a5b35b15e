/*
 * Static helpers that give a lowercase hex SHA-1 digest of a string and a new random GUID as text.
 */
using System;

namespace BELRENIX.Utility
{
    public class StaticMethods
    {
        public static String MakeSHA1(String clear)
        {
            System.Text.StringBuilder hash = new System.Text.StringBuilder();
            System.Security.Cryptography.SHA1 sha1 = System.Security.Cryptography.SHA1.Create();

            // Each character outside ASCII is encoded as '?' before hashing.
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(clear);

            byte[] crypto = sha1.ComputeHash(bytes);

            for (int i = 0; i < crypto.Length; i++)
            {
                // Two hex digits per byte give a 40-character result for SHA-1's 20 bytes.
                hash.Append(crypto[i].ToString("x2"));
            }

            return hash.ToString();
        }

        public static string Guid(int format)
        {
            Guid guid = System.Guid.NewGuid();
            switch (format)
            {
                // Format 1 gives 32 digits without hyphens; 0 and any other value give the
                // hyphenated form.
                default:
                case 0:
                    return guid.ToString();
                case 1:
                    return guid.ToString("N");
            }
        }

    }
}
