// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security): validation always refuses.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public enum GooglePurchaseState { Purchased, Cancelled, Refunded }

    public abstract class LocalReceipt : IPurchaseReceipt
    {
        public string productID { get; internal set; }
        public DateTime purchaseDate { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class GooglePlayReceipt : LocalReceipt { public GooglePurchaseState purchaseState { get; internal set; } }
    public class UnityChannelReceipt : LocalReceipt { }
    public class AppleInAppPurchaseReceipt : LocalReceipt
    {
        public string originalTransactionIdentifier { get; internal set; }
        public DateTime subscriptionExpirationDate { get; internal set; }
        public DateTime cancellationDate { get; internal set; }
        public int quantity { get; internal set; }
    }

    // The obfuscated store keys of a real build; here there are none.
    public static class GooglePlayTangle { public static byte[] Data() { return new byte[0]; } }
    public static class AppleTangle { public static byte[] Data() { return new byte[0]; } }

    public class CrossPlatformValidator
    {
        /// <summary>
        /// The keys and bundle id passed here are ignored in this stub, whereas Unity IAP's
        /// validator checks each receipt against them.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        // No store key can vouch for a receipt here: every receipt is refused.
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new IAPSecurityException("Receipt validation refused: no store keys in this build");
        }
    }
}
