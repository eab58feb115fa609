// Stand-in for the billing receipt checks (UnityEngine.Purchasing.Security): a receipt passes when the
// stand-in store (Purchasing.cs) signed it, as a test's paid purchase is; every other receipt is refused.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public static class AppleTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; }
        public DateTime purchaseDate { get; }
        public string transactionID { get; }
        public string originalTransactionIdentifier { get; }
        public DateTime cancellationDate { get; }
        public int quantity { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; }
        public DateTime purchaseDate { get; }
        public string transactionID { get; }
        public int purchaseState { get; }
        public string purchaseToken { get; }

        internal GooglePlayReceipt(string productID, DateTime purchaseDate, string transactionID)
        {
            this.productID = productID;
            this.purchaseDate = purchaseDate;
            this.transactionID = purchaseToken = transactionID;
        }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        public IPurchaseReceipt[] Validate(string receipt)
        {
            JObject payload;
            try
            {
                payload = JObject.Parse((string)JObject.Parse(receipt)["Payload"]);
            }
            catch (Exception e) when (e is JsonException || e is ArgumentException || e is InvalidCastException)
            {
                throw new IAPSecurityException("Receipt refused: not a store receipt");
            }
            string json = (string)payload["json"];
            if (json == null || (string)payload["signature"] != Store.Sign(json))
            {
                throw new IAPSecurityException("Receipt refused: the store did not sign it");
            }
            JObject data = JObject.Parse(json);
            // One Google Play receipt is returned whatever store the receipt names.
            return new IPurchaseReceipt[] { new GooglePlayReceipt((string)data["productId"], (DateTime)data["purchaseTime"], (string)data["transactionId"]) };
        }
    }
}
