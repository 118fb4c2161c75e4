// Stand-in for Unity IAP's CrossPlatformValidator (UnityEngine.Purchasing.Security): accepts only receipts the local store issued.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing.Security
{
    // Parses a Unity IAP receipt; there is no real store key here, so only a receipt the local store issued validates,
    // and anything else throws IAPSecurityException as an invalid receipt does.
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            JObject receipt;
            JObject payload;
            JObject purchaseData;
            try
            {
                receipt = JObject.Parse(unityIAPReceipt);
                payload = JObject.Parse((string)receipt["Payload"]);
                purchaseData = JObject.Parse((string)payload["json"]);
            }
            catch (Exception e) when (e is JsonException || e is ArgumentException || e is InvalidCastException)
            {
                throw new IAPSecurityException("Invalid receipt data: " + e.Message);
            }

            string store = (string)receipt["Store"];
            if (store != LocalStore.StoreName)
            {
                throw new IAPSecurityException("Unsupported store: " + store);
            }

            string transactionId = (string)receipt["TransactionID"];
            string issued = LocalStore.GetIssuedReceipt(transactionId);
            if (issued == null || !JToken.DeepEquals(JObject.Parse(issued), receipt) || (string)purchaseData["orderId"] != transactionId)
            {
                throw new IAPSecurityException("Invalid signature for transaction " + transactionId);
            }

            DateTime purchaseTime = DateTimeOffset.FromUnixTimeMilliseconds((long)purchaseData["purchaseTime"]).UtcDateTime;
            return new IPurchaseReceipt[]
            {
                new GooglePlayReceipt((string)purchaseData["productId"], transactionId, (string)purchaseData["purchaseToken"], purchaseTime)
            };
        }
    }
}
