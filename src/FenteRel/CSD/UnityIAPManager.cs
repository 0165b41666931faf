/*
 * Runs in-app purchasing through Unity IAP, using two dictionaries that map store product ids to
 * the unit count reported on success. Start calls Init, which registers every dictionary key with
 * the store, and OnInitialized then keeps the controller and extensions. PurchaseProduct asks the
 * store to buy, and ProcessPurchase checks the receipt with CrossPlatformValidator. If the receipt
 * has a non-empty Payload, a coroutine posts the purchase time to a web service and maps its
 * answer to success or cancel. Results reach listeners only through the static events, and every
 * failure path raises onPurchaseCancel. The dictionaries must be filled before Start, because Init
 * reads them only once per successful initialization.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace FenteRel.CSD
{
    /// <summary>
    /// Implements IStoreListener, so Unity IAP calls back into OnInitialized, OnInitializeFailed,
    /// ProcessPurchase and OnPurchaseFailed on this instance after UnityPurchasing.Initialize is
    /// given it.
    /// </summary>
    public class UnityIAPManager : Manager, IStoreListener
    {
        #region Data Members

        /// <summary>
        /// Holds the store's product list, assigned only in OnInitialized, so it stays null until
        /// the store has initialized.
        /// </summary>
        public Product[] allProducts;
        /// <summary>
        /// Set together with m_ExtensionProvider in OnInitialized; IsInitilized needs both to be
        /// non-null before PurchaseProduct may call InitiatePurchase.
        /// </summary>
        private IStoreController m_Controller;
        private IExtensionProvider m_ExtensionProvider;

        /// <summary>
        /// Taken from the extension provider in OnInitialized and used for both the
        /// deferred-purchase listener and RestoreTransactions.
        /// </summary>
        private IAppleExtensions m_AppleExtensions;

        /// <summary>
        /// The key is a store product id registered as Consumable, and the value is the unit count
        /// handed to onPurchaseSuccess; the ObscuredLong converts implicitly to long when it is
        /// passed to RaisePurchaseSuccess.
        /// </summary>
        public Dictionary<string, ObscuredLong> ConsumableItem = new Dictionary<string, ObscuredLong>();

        /// <summary>
        /// Same id-to-units mapping for NonConsumable products. OnVarificationComplete checks it
        /// only after ConsumableItem, so an id present in both reports the consumable count.
        /// </summary>
        public Dictionary<string, long> NonConsumableItem = new Dictionary<string, long>();

        #endregion

        #region Events

        public delegate void OnItemAvailableToPurchase(Product[] allProducts);

        /// <summary>
        /// The event is static, so subscribers attach without a reference to the manager instance.
        /// All four events follow the same pattern.
        /// </summary>
        public static event OnItemAvailableToPurchase onItemAvailableToPurchase;

        /// <summary>
        /// The null check makes raising with no subscribers a no-op instead of a
        /// NullReferenceException; the same holds for the other Raise methods.
        /// </summary>
        public void RaiseOnItemAvailableToPurchase(Product[] allProducts)
        {
            if (onItemAvailableToPurchase != null)
            {
                onItemAvailableToPurchase(allProducts);
            }
        }

        public delegate void PurchaseSuccess(string buyItemId, long units);

        public static event PurchaseSuccess onPurchaseSuccess;

        /// <summary>
        /// units comes from the matching dictionary value in OnVarificationComplete, e.g. 500 for
        /// an id stored as 500.
        /// </summary>
        public void RaisePurchaseSuccess(string buyItemId, long units)
        {
            if (onPurchaseSuccess != null)
            {
                onPurchaseSuccess(buyItemId, units);
            }
        }

        public delegate void PurchaseCancel();

        public static event PurchaseCancel onPurchaseCancel;

        /// <summary>
        /// Raised for every failure: a store purchase failure, an invalid receipt, a missing or
        /// empty Payload, a purchase attempted before initialization, a web error, or a server
        /// answer other than "true".
        /// </summary>
        public void RaisePurchaseCancel()
        {
            if (onPurchaseCancel != null)
            {
                onPurchaseCancel();
            }
        }

        public delegate void Restore(bool isSuccess);

        public static event Restore OnRestore;

        /// <summary>
        /// isSuccess is the flag that the Apple restore callback passes through
        /// OnTransactionsRestored.
        /// </summary>
        public void RaiseRestore(bool isSuccess)
        {
            if (OnRestore != null)
            {
                OnRestore(isSuccess);
            }
        }

        #endregion

        #region Functions

        public override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Init runs once here, so products added to the dictionaries after Start are registered
        /// only if PurchaseProduct later finds the manager uninitialized and calls Init again.
        /// </summary>
        void Start()
        {
            Init();
        }

        /// <summary>
        /// Initialization is asynchronous, and its result arrives in OnInitialized or
        /// OnInitializeFailed. Until OnInitialized runs, IsInitilized stays false, so a second Init
        /// call in that window calls Initialize again.
        /// </summary>
        private void Init()
        {
            if (IsInitilized())
            {
                return;
            }

            var module = StandardPurchasingModule.Instance();

            var builder = ConfigurationBuilder.Instance(module);

            // Consumables are added to the builder before non-consumables. An empty dictionary
            // adds nothing, and the store may then report NoProductsAvailable.
            SetConsuamleItem(builder);

            SetNonConsuamleItem(builder);

            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Registers every ConsumableItem key as a Consumable product. ElementAt(i) enumerates the
        /// dictionary from its start on each pass to reach index i.
        /// </summary>
        void SetConsuamleItem(ConfigurationBuilder builder)
        {
            for (int i = 0; i < ConsumableItem.Count; i++)
            {
                builder.AddProduct(ConsumableItem.ElementAt(i).Key, ProductType.Consumable);
            }
        }

        void SetNonConsuamleItem(ConfigurationBuilder builder)
        {
            for (int i = 0; i < NonConsumableItem.Count; i++)
            {
                builder.AddProduct(NonConsumableItem.ElementAt(i).Key, ProductType.NonConsumable);
            }
        }

        /// <summary>
        /// Both fields are assigned in OnInitialized only, so this stays false after
        /// OnInitializeFailed and PurchaseProduct keeps retrying Init.
        /// </summary>
        bool IsInitilized()
        {
            return m_ExtensionProvider != null && m_Controller != null;
        }

        /// <summary>
        /// Called through the Apple extension when a purchase is deferred. It only logs, so neither
        /// success nor cancel is raised for that purchase at this point.
        /// </summary>
        void OnDeferred(Product item)
        {
            Debug.Log("Purchase deferred: " + item.definition.id);
        }

        #endregion

        #region IStoreListener Callback

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            m_Controller = controller;
            m_ExtensionProvider = extensions;
            m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();

            // Registers the listener every time OnInitialized runs, and the listener is never
            // removed here.
            m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);
            // This is a snapshot of the controller's product collection taken at initialization
            // time.
            allProducts = controller.products.all;
        }

        /// <summary>
        /// Only logs the reason. The controller stays null, so the next PurchaseProduct call reruns
        /// Init and raises cancel.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("Billing failed to initialize!");
            switch (error)
            {
                case InitializationFailureReason.AppNotKnown:
                    Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                    break;
                case InitializationFailureReason.PurchasingUnavailable:
                    // Ask the user if billing is disabled in device settings.
                    Debug.Log("Billing disabled!");
                    break;
                case InitializationFailureReason.NoProductsAvailable:
                    // Developer configuration error; check product metadata.
                    Debug.Log("No products available for purchase!");
                    break;
            }
        }

        /// <summary>
        /// Every failure reason, including a user cancelling, reaches listeners as the same
        /// parameterless cancel event, so they cannot tell the reasons apart.
        /// </summary>
        public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
        {
            Debug.Log(r);
            RaisePurchaseCancel();
        }

        /// <summary>
        /// Validates locally, records the purchase date, then starts server verification only when
        /// the receipt JSON has a non-empty Payload. Complete is returned on every path, including
        /// invalid receipts, so the store finishes the transaction here. onPurchaseSuccess fires
        /// only later, from the coroutine.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {


            Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);

            Debug.Log("Receipt received.");

            // Starts true, and only the IAPSecurityException handler clears it; any other
            // exception from Validate leaves this method uncaught.
            bool validPurchase = true;

            // Stays empty if the validation result contains no receipts, and in that case an empty
            // "data" field is posted.
            string purchaseTime = string.Empty;

          

            // Prepare the validator with the secrets we prepared in the Editor

            // obfuscation window.

            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);



            // Validate throws IAPSecurityException for a receipt that fails checking, which moves
            // control to the catch block below.
            try
            {
                // On Google Play, result has a single product ID.
                // On Apple stores, receipts contain multiple products.

                var result = validator.Validate(e.purchasedProduct.receipt);

                Debug.Log("Receipt is valid. Contents:");
                foreach (IPurchaseReceipt productReceipt in result)
                {
                    Debug.Log(productReceipt.productID);

                    Debug.Log(productReceipt.purchaseDate);

                    Debug.Log(productReceipt.transactionID);

                    // Overwritten on every pass, so with several receipt entries the purchase date
                    // of the last one enumerated is the one sent to the server.
                    purchaseTime = productReceipt.purchaseDate.ToString();
                    Debug.Log("PTime : " + purchaseTime);

                    // The platform-specific casts below only log fields, and none of them changes
                    // validPurchase or purchaseTime.
                    GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
                    if (null != google)
                    {

                        Debug.Log(google.purchaseState);
                    }

                    UnityChannelReceipt unity = productReceipt as UnityChannelReceipt;
                    if (null != unity)
                    {
                        Debug.Log(unity.productID);

                        Debug.Log(unity.purchaseDate);

                        Debug.Log(unity.transactionID);
                    }

                    AppleInAppPurchaseReceipt apple = productReceipt as AppleInAppPurchaseReceipt;
                    if (null != apple)
                    {
                        Debug.Log(apple.originalTransactionIdentifier);

                        Debug.Log(apple.subscriptionExpirationDate);

                        Debug.Log(apple.cancellationDate);

                        Debug.Log(apple.quantity);
                    }
                }
            }
            catch (IAPSecurityException)
            {
                Debug.Log("Invalid receipt, not unlocking content");
                // Clearing the flag skips server verification, and cancel is raised once here.
                validPurchase = false;
                RaisePurchaseCancel();
            }

            if (validPurchase)
            {
                // Unity's receipt wrapper is a JSON object with Store, TransactionID and Payload
                // keys, as in the test string further down. It is parsed with Newtonsoft into
                // object values.
                Dictionary<string, object> receiptData = JsonConvert.DeserializeObject<Dictionary<string, object>>(e.purchasedProduct.receipt);

                Debug.Log("Call Varify purchase");
                // The value is an object, so Equals(string.Empty) is true only for an empty
                // string. A missing key or {"Payload":""} raises cancel, and any other value
                // starts verification.
                if (receiptData.ContainsKey("Payload") && !receiptData["Payload"].Equals(string.Empty))
                {
                    Debug.Log("Starting");
                    // Sends the purchase date captured above, not the Payload, together with the
                    // product id used later to look up the unit count.
                    StartCoroutine(WaitAndVarifyPurchaseTime(purchaseTime, e.purchasedProduct.definition.id));
                }
                else
                {
                    Debug.Log("Canceling");
                    RaisePurchaseCancel();
                }
            }
            return PurchaseProcessingResult.Complete;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Shows a loading popup only when the store is ready. Otherwise it restarts Init and
        /// reports cancel at once, so the caller has to retry after initialization.
        /// </summary>
        public void PurchaseProduct (string productID)
        {
            if (IsInitilized())
            {
                Manager.GlobalUIManager.GetView<FenteRel.CSD.UI.LoadingPopupView>().Show("CONNECTING TO STORE…");
                m_Controller.InitiatePurchase(productID);
            }
            else
            {
                Init();
                RaisePurchaseCancel();
            }
        }

        public void RestorePurchase()
        {
            // m_AppleExtensions is assigned only in OnInitialized, so this must be called after
            // successful initialization.
            m_AppleExtensions.RestoreTransactions(OnTransactionsRestored);
        }

        #endregion

        #region my Function

        void OnTransactionsRestored(bool success)
        {
            Debug.Log("Transactions restored.");
            // Forwards the store's success flag to OnRestore unchanged.
            RaiseRestore(success);
        }

        /// <summary>
        /// Checks ConsumableItem first, then NonConsumableItem. An unknown id only logs, so no
        /// success and no cancel event is raised for it.
        /// </summary>
        void OnVarificationComplete(string productID)
        {
            if (ConsumableItem.ContainsKey(productID))
            {
                RaisePurchaseSuccess(productID, ConsumableItem[productID]);
            }
            else if (NonConsumableItem.ContainsKey(productID))
            {
                RaisePurchaseSuccess(productID, NonConsumableItem[productID]);
            }
            else
            {
                Debug.Log("No product id found");
            }
        }

        /// <summary>
        /// For Direct Purchase
        /// </summary>
        IEnumerator WaitAndVarifyPurchaseTime(string purchaseTime, string productID)
        {
            // Posts the purchase time as the "data" form field and waits for the response. A
            // transport error raises cancel. A body of exactly "true" raises success, and anything
            // else, such as "True" or "true\n", raises cancel.
            WWWForm form = new WWWForm();

            form.AddField("data", purchaseTime);


            WWW www = new WWW("https://iapverify.example/gst/iapservice/verify.php", form);

            // Yielding the WWW object resumes the coroutine only after the request has finished,
            // so error and text can be read from here on.
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("Web eeror Purchase failed : " + www.error);
                
                RaisePurchaseCancel();
                
            }
            else
            {
                string responce = www.text;

                if (responce.Equals("true"))
                {
                    Debug.Log("Purchase success!!!");
                    OnVarificationComplete(productID);
                }
                else
                {
                    Debug.Log("V Purchase failed : " + www.error);
                    RaisePurchaseCancel();                    
                }
            }
        }

        /// <summary>
        /// For Foreign Purchase
        /// </summary>
        IEnumerator WaitAndVarifyPurchase(string payload, string productID)
        {
            // Posts the payload as the "key" form field. A transport error raises cancel, and any
            // non-empty body counts as success. An empty body with no error raises neither event.
            WWWForm form = new WWWForm();
            Debug.Log("Payload received.");

            form.AddField("key", payload);

            WWW www = new WWW("https://services.iapverify.example/verify", form);

            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("Purchase failed : " + www.error);
                RaisePurchaseCancel();
            }
            else if (!Equals(www.text, string.Empty))
            {
                Debug.Log("Purchase success!!!");
                OnVarificationComplete(productID);
            }
        }

        /// <summary>
        /// Sends the Payload of a fixed receipt string to the verification endpoint and only logs
        /// the response and error. It raises no events and changes no state.
        /// </summary>
        IEnumerator WaitAndTestVarifyPurchase()
        {
            Debug.Log("Start varify of purchase");
            WWWForm form = new WWWForm();
            string receipt = "{\"Store\":\"AppleAppStore\",\"TransactionID\":\"1000000337333417\",\"Payload\":\"MIITtAYJKoZIhvcNAQcCoIITpTCCE6ECAQExCzAJBgUrDgMCGgUAMIIDVQYJKoZIhvcNAQcBoIIDRgSCA0IxggM+MAoCAQgCAQEEAhYAMAoCARQCAQEEAgwAMAsCAQECAQEEAwIBADALAgEDAgEBBAMMATAwCwIBCwIBAQQDAgEAMAsCAQ8CAQEEAwIBADALAgEQAgEBBAMCAQAwCwIBGQIBAQQDAgEDMAwCAQoCAQEEBBYCNCswDAIBDgIBAQQEAgIAjTANAgENAgEBBAUCAwGHzzANAgETAgEBBAUMAzEuMDAOAgEJAgEBBAYCBFAyNDcwGAIBBAIBAgQQCCXdfhZxlCyjiDJfn+AH2TAaAgECAgEBBBIMEGNvbS5hbGloYTEwMC5HU1QwGwIBAAIBAQQTDBFQcm9kdWN0aW9uU2FuZGJveDAcAgEFAgEBBBSa9I947j8diEoeETDQQ/eauvGvnDAeAgEMAgEBBBYWFDIwMTctMDktMjVUMDY6MTA6MDFaMB4CARICAQEEFhYUMjAxMy0wOC0wMVQwNzowMDowMFowNQIBBwIBAQQt5J7DhbkBEtFMDgbrnQ5WyXZK75HVSho0vWbLUL68UcpuQx+1Uv8sWOINcBiFMFACAQYCAQEESE5JT5vHF7X2x+GUwWf9HHn9AoH9yg6HUBVOQmR5r0v1SfHfrwyHMZLWlOb9IsHTvMxUqItdxUPRtkr4QH20XPwBwFHAwUv+CjCCAVACARECAQEEggFGMYIBQjALAgIGrAIBAQQCFgAwCwICBq0CAQEEAgwAMAsCAgawAgEBBAIWADALAgIGsgIBAQQCDAAwCwICBrMCAQEEAgwAMAsCAga0AgEBBAIMADALAgIGtQIBAQQCDAAwCwICBrYCAQEEAgwAMAwCAgalAgEBBAMCAQEwDAICBqsCAQEEAwIBATAMAgIGrgIBAQQDAgEAMAwCAgavAgEBBAMCAQAwDAICBrECAQEEAwIBADAWAgIGpgIBAQQNDAsxMDAwMDBjb2luczAbAgIGpwIBAQQSDBAxMDAwMDAwMzM3MzMzNDE3MBsCAgapAgEBBBIMEDEwMDAwMDAzMzczMzM0MTcwHwICBqgCAQEEFhYUMjAxNy0wOS0yNVQwNjoxMDowMVowHwICBqoCAQEEFhYUMjAxNy0wOS0yNVQwNjoxMDowMVqggg5lMIIFfDCCBGSgAwIBAgIIDutXh+eeCY0wDQYJKoZIhvcNAQEFBQAwgZYxCzAJBgNVBAYTAlVTMRMwEQYDVQQKDApBcHBsZSBJbmMuMSwwKgYDVQQLDCNBcHBsZSBXb3JsZHdpZGUgRGV2ZWxvcGVyIFJlbGF0aW9uczFEMEIGA1UEAww7QXBwbGUgV29ybGR3aWRlIERldmVsb3BlciBSZWxhdGlvbnMgQ2VydGlmaWNhdGlvbiBBdXRob3JpdHkwHhcNMTUxMTEzMDIxNTA5WhcNMjMwMjA3MjE0ODQ3WjCBiTE3MDUGA1UEAwwuTWFjIEFwcCBTdG9yZSBhbmQgaVR1bmVzIFN0b3JlIFJlY2VpcHQgU2lnbmluZzEsMCoGA1UECwwjQXBwbGUgV29ybGR3aWRlIERldmVsb3BlciBSZWxhdGlvbnMxEzARBgNVBAoMCkFwcGxlIEluYy4xCzAJBgNVBAYTAlVTMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEApc+B/SWigVvWh+0j2jMcjuIjwKXEJss9xp/sSg1Vhv+kAteXyjlUbX1/slQYncQsUnGOZHuCzom6SdYI5bSIcc8/W0YuxsQduAOpWKIEPiF41du30I4SjYNMWypoN5PC8r0exNKhDEpYUqsS4+3dH5gVkDUtwswSyo1IgfdYeFRr6IwxNh9KBgxHVPM3kLiykol9X6SFSuHAnOC6pLuCl2P0K5PB/T5vysH1PKmPUhrAJQp2Dt7+mf7/wmv1W16sc1FJCFaJzEOQzI6BAtCgl7ZcsaFpaYeQEGgmJjm4HRBzsApdxXPQ33Y72C3ZiB7j7AfP4o7Q0/omVYHv4gNJIwIDAQABo4IB1zCCAdMwPwYIKwYBBQUHAQEEMzAxMC8GCCsGAQUFBzABhiNodHRwOi8vb2NzcC5hcHBsZS5jb20vb2NzcDAzLXd3ZHIwNDAdBgNVHQ4EFgQUkaSc/MR2t5+givRN9Y82Xe0rBIUwDAYDVR0TAQH/BAIwADAfBgNVHSMEGDAWgBSIJxcJqbYYYIvs67r2R1nFUlSjtzCCAR4GA1UdIASCARUwggERMIIBDQYKKoZIhvdjZAUGATCB/jCBwwYIKwYBBQUHAgIwgbYMgbNSZWxpYW5jZSBvbiB0aGlzIGNlcnRpZmljYXRlIGJ5IGFueSBwYXJ0eSBhc3N1bWVzIGFjY2VwdGFuY2Ugb2YgdGhlIHRoZW4gYXBwbGljYWJsZSBzdGFuZGFyZCB0ZXJtcyBhbmQgY29uZGl0aW9ucyBvZiB1c2UsIGNlcnRpZmljYXRlIHBvbGljeSBhbmQgY2VydGlmaWNhdGlvbiBwcmFjdGljZSBzdGF0ZW1lbnRzLjA2BggrBgEFBQcCARYqaHR0cDovL3d3dy5hcHBsZS5jb20vY2VydGlmaWNhdGVhdXRob3JpdHkvMA4GA1UdDwEB/wQEAwIHgDAQBgoqhkiG92NkBgsBBAIFADANBgkqhkiG9w0BAQUFAAOCAQEADaYb0y4941srB25ClmzT6IxDMIJf4FzRjb69D70a/CWS24yFw4BZ3+Pi1y4FFKwN27a4/vw1LnzLrRdrjn8f5He5sWeVtBNephmGdvhaIJXnY4wPc/zo7cYfrpn4ZUhcoOAoOsAQNy25oAQ5H3O5yAX98t5/GioqbisB/KAgXNnrfSemM/j1mOC+RNuxTGf8bgpPyeIGqNKX86eOa1GiWoR1ZdEWBGLjwV/1CKnPaNmSAMnBjLP4jQBkulhgwHyvj3XKablbKtYdaG6YQvVMpzcZm8w7HHoZQ/Ojbb9IYAYMNpIr7N4YtRHaLSPQjvygaZwXG56AezlHRTBhL8cTqDCCBCIwggMKoAMCAQICCAHevMQ5baAQMA0GCSqGSIb3DQEBBQUAMGIxCzAJBgNVBAYTAlVTMRMwEQYDVQQKEwpBcHBsZSBJbmMuMSYwJAYDVQQLEx1BcHBsZSBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTEWMBQGA1UEAxMNQXBwbGUgUm9vdCBDQTAeFw0xMzAyMDcyMTQ4NDdaFw0yMzAyMDcyMTQ4NDdaMIGWMQswCQYDVQQGEwJVUzETMBEGA1UECgwKQXBwbGUgSW5jLjEsMCoGA1UECwwjQXBwbGUgV29ybGR3aWRlIERldmVsb3BlciBSZWxhdGlvbnMxRDBCBgNVBAMMO0FwcGxlIFdvcmxkd2lkZSBEZXZlbG9wZXIgUmVsYXRpb25zIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAyjhUpstWqsgkOUjpjO7sX7h/JpG8NFN6znxjgGF3ZF6lByO2Of5QLRVWWHAtfsRuwUqFPi/w3oQaoVfJr3sY/2r6FRJJFQgZrKrbKjLtlmNoUhU9jIrsv2sYleADrAF9lwVnzg6FlTdq7Qm2rmfNUWSfxlzRvFduZzWAdjakh4FuOI/YKxVOeyXYWr9Og8GN0pPVGnG1YJydM05V+RJYDIa4Fg3B5XdFjVBIuist5JSF4ejEncZopbCj/Gd+cLoCWUt3QpE5ufXN4UzvwDtIjKblIV39amq7pxY1YNLmrfNGKcnow4vpecBqYWcVsvD95Wi8Yl9uz5nd7xtj/pJlqwIDAQABo4GmMIGjMB0GA1UdDgQWBBSIJxcJqbYYYIvs67r2R1nFUlSjtzAPBgNVHRMBAf8EBTADAQH/MB8GA1UdIwQYMBaAFCvQaUeUdgn+9GuNLkCm90dNfwheMC4GA1UdHwQnMCUwI6AhoB+GHWh0dHA6Ly9jcmwuYXBwbGUuY29tL3Jvb3QuY3JsMA4GA1UdDwEB/wQEAwIBhjAQBgoqhkiG92NkBgIBBAIFADANBgkqhkiG9w0BAQUFAAOCAQEAT8/vWb4s9bJsL4/uE4cy6AU1qG6LfclpDLnZF7x3LNRn4v2abTpZXN+DAb2yriphcrGvzcNFMI+jgw3OHUe08ZOKo3SbpMOYcoc7Pq9FC5JUuTK7kBhTawpOELbZHVBsIYAKiU5XjGtbPD2m/d73DSMdC0omhz+6kZJMpBkSGW1X9XpYh3toiuSGjErr4kkUqqXdVQCprrtLMK7hoLG8KYDmCXflvjSiAcp/3OIK5ju4u+y6YpXzBWNBgs0POx1MlaTbq/nJlelP5E3nJpmB6bz5tCnSAXpm4S6M9iGKxfh44YGuv9OQnamt86/9OBqWZzAcUaVc7HGKgrRsDwwVHzCCBLswggOjoAMCAQICAQIwDQYJKoZIhvcNAQEFBQAwYjELMAkGA1UEBhMCVVMxEzARBgNVBAoTCkFwcGxlIEluYy4xJjAkBgNVBAsTHUFwcGxlIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRYwFAYDVQQDEw1BcHBsZSBSb290IENBMB4XDTA2MDQyNTIxNDAzNloXDTM1MDIwOTIxNDAzNlowYjELMAkGA1UEBhMCVVMxEzARBgNVBAoTCkFwcGxlIEluYy4xJjAkBgNVBAsTHUFwcGxlIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRYwFAYDVQQDEw1BcHBsZSBSb290IENBMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA5JGpCR+R2x5HUOsF7V55hC3rNqJXTFXsixmJ3vlLbPUHqyIwAugYPvhQCdN/QaiY+dHKZpwkaxHQo7vkGyrDH5WeegykR4tb1BY3M8vED03OFGnRyRly9V0O1X9fm/IlA7pVj01dDfFkNSMVSxVZHbOU9/acns9QusFYUGePCLQg98usLCBvcLY/ATCMt0PPD5098ytJKBrI/s61uQ7ZXhzWyz21Oq30Dw4AkguxIRYudNU8DdtiFqujcZJHU1XBry9Bs/j743DN5qNMRX4fTGtQlkGJxHRiCxCDQYczioGxMFjsWgQyjGizjx3eZXP/Z15lvEnYdp8zFGWhd5TJLQIDAQABo4IBejCCAXYwDgYDVR0PAQH/BAQDAgEGMA8GA1UdEwEB/wQFMAMBAf8wHQYDVR0OBBYEFCvQaUeUdgn+9GuNLkCm90dNfwheMB8GA1UdIwQYMBaAFCvQaUeUdgn+9GuNLkCm90dNfwheMIIBEQYDVR0gBIIBCDCCAQQwggEABgkqhkiG92NkBQEwgfIwKgYIKwYBBQUHAgEWHmh0dHBzOi8vd3d3LmFwcGxlLmNvbS9hcHBsZWNhLzCBwwYIKwYBBQUHAgIwgbYagbNSZWxpYW5jZSBvbiB0aGlzIGNlcnRpZmljYXRlIGJ5IGFueSBwYXJ0eSBhc3N1bWVzIGFjY2VwdGFuY2Ugb2YgdGhlIHRoZW4gYXBwbGljYWJsZSBzdGFuZGFyZCB0ZXJtcyBhbmQgY29uZGl0aW9ucyBvZiB1c2UsIGNlcnRpZmljYXRlIHBvbGljeSBhbmQgY2VydGlmaWNhdGlvbiBwcmFjdGljZSBzdGF0ZW1lbnRzLjANBgkqhkiG9w0BAQUFAAOCAQEAXDaZTC14t+2Mm9zzd5vydtJ3ME/BH4WDhRuZPUc38qmbQI4s1LGQEti+9HOb7tJkD8t5TzTYoj75eP9ryAfsfTmDi1Mg0zjEsb+aTwpr/yv8WacFCXwXQFYRHnTTt4sjO0ej1W8k4uvRt3DfD0XhJ8rxbXjt57UXF6jcfiI1yiXV2Q/Wa9SiJCMR96Gsj3OBYMYbWwkvkrL4REjwYDieFfU9JmcgijNq9w2Cz97roy/5U2pbZMBjM3f3OgcsVuvaDyEO2rpzGU+12TZ/wYdV2aeZuTJC+9jVcZ5+oVK3G72TQiQSKscPHbZNnF5jyEuAF1CqitXa5PzQCQc3sHV1ITGCAcswggHHAgEBMIGjMIGWMQswCQYDVQQGEwJVUzETMBEGA1UECgwKQXBwbGUgSW5jLjEsMCoGA1UECwwjQXBwbGUgV29ybGR3aWRlIERldmVsb3BlciBSZWxhdGlvbnMxRDBCBgNVBAMMO0FwcGxlIFdvcmxkd2lkZSBEZXZlbG9wZXIgUmVsYXRpb25zIENlcnRpZmljYXRpb24gQXV0aG9yaXR5AggO61eH554JjTAJBgUrDgMCGgUAMA0GCSqGSIb3DQEBAQUABIIBAAWHARNQEsToNQl9tpzXIj6nsGXlRWxgxHTq5EIIvXei6l3aZvOnDwDNDXc2TkvbE4mj6Odat/wIRb5WiT748o5j1QV4B/5la7cql+9XUOyOu4SgXwPbAKZSe+X3UdWElckrCPnxNQLUv8TfnqlUBvDtjCMbBqSCDd6pJQZrIYD7mgj+fihwyLvvQja0O2hgZFzlKfdIspTakPgAIj4tXAa7Sy7rKX+uZXhPnd70F/Dkm7zFCFpi1R/wf/VvHqr78KuK5hRZwlZL8Wi9acoYLZTzA/NxnvWh6gV6VWj/CmqZQpqcfHoQMDPl0yCxdvBzd7jNVC6YcRuJzYZCgp9n2eU=\"}";
            // The decoded value is cast with as, so a result that is not a dictionary becomes null
            // and the Count access on the next line would throw.
            Dictionary<string, object> receiptData = MiniJson.JsonDecode(receipt) as Dictionary<string, object>;
            Debug.Log("Count : " + receiptData.Count);
            Debug.Log("Payload : " + receiptData["Payload"]);

            // as string yields null when Payload is not a string, and that null is what gets added
            // to the form.
            form.AddField("key", receiptData["Payload"] as string);

            WWW www = new WWW("https://services.iapverify.example/verify", form);

            yield return www;
            Debug.Log("Responce Text : " + www.text);
            Debug.Log("Error Text : " + www.error);
            // Only the transport error decides the logged outcome; the response text is logged but
            // never examined.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("Purchase failed");
            }
            else
            {
                Debug.Log("Purchase success!!!");
            }
        }
        #endregion
    }
}
