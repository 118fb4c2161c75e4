using System;
using System.Collections;
using System.Text;
using System.Security.Cryptography;

namespace SoltaVex.Services.Mentor
{
    /// <summary>
    /// Provides access to HMAC Authentication signing of data.
    /// </summary>
    public class HMACAuthenticator
    {
        public HMACAuthenticator()
        {
        }
        
        /// <summary>
        /// Signs the data with the given <see cref="MentorConfig.appSecret"/>.
        /// </summary>
        /// <param name="data">The data to sign.</param>
        public static void SignData(Hashtable data, string secret)
        {
            data["signature"] = CreateSignature(data, secret);
        }

        /// <summary>
        /// Creates the signature for the given data.
        /// </summary>
        /// <param name="data">The data to sign.</param>
        /// <param name="key">The passwork key.</param>
        /// <returns>The signature for the given data.</returns>
        private static string CreateSignature(Hashtable data, string key)
        {
            ASCIIEncoding encoding = new ASCIIEncoding();

            string queryString = QueryWriter.WriteData(data);
            string finalString = queryString + key;

            byte[] keyBytes = encoding.GetBytes(key);
            byte[] messageBytes = encoding.GetBytes(finalString);

            using (HMACSHA1 hmacsha1 = new HMACSHA1(keyBytes))
            {
                byte[] hashmessage = hmacsha1.ComputeHash(messageBytes);
                return Convert.ToBase64String(hashmessage);
            }
        }
    }
}
