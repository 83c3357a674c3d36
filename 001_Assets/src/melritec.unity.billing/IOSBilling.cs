/*
 * Sells a fixed set of StoreKit products through the singleton PaymentManager and reports each
 * outcome through two events. The constructor registers the product ids and subscribes to the
 * manager's init and transaction callbacks. Connect must then load the store; on success, prices
 * are pushed into CrystallPacksData and IsConnected turns true. Purchased or restored transactions
 * post their receipt to a server from a coroutine hosted on a temporary GameObject. The server's
 * integer reply decides whether to raise the purchased event, resend with the sandbox flag, or
 * raise the error event.
 */
using UnityEngine;
using System.Collections;
using SA.IOSNative.StoreKit;
using SA.Common.Models;
using SA.Common.Pattern;

using melritec.unity.pirates;
using melritec.unity.pirates.playerData;

namespace melritec.unity.billing
{
    public class IOSBilling : iBilling
    {
        /// <summary>
        /// Host object for the receipt coroutine. It is replaced before each request starts and
        /// destroyed once that request returns, so the first request and any sandbox resend share
        /// this one field.
        /// </summary>
        private GameObject m_RequestObj;
        /// <summary>
        /// Set to true only by a successful store initialization and never reset here.
        /// </summary>
        private bool m_BillingConnected;
        private const string m_URL = "http://billing.example:8082/purchase_checker/apple_app_store";
        /// <summary>
        /// Ids registered with the payment manager by the constructor, before Connect loads the
        /// store.
        /// </summary>
        private string[] m_ProductList = new string[]
        {
            "piratebattles.pack_01",
            "piratebattles.pack_02",
            "piratebattles.pack_03",
            "piratebattles.pack_04",
            "piratebattles.pack_05",
            "piratebattles.pack_06",
            "piratebattles.starterpack"
        };
        private string TEST_RECEIPT = "ewoJInNpZ25hdHVyZSIgPSAiQXlEL2FGS3VoaWZuc0w3bFYvcXhPeVM0WjZVa0lDRWticnJkVEZDcEMrYjlKaFJiallHVzhBbVZxSTlyQ0Z6YnRUc0xZajdZRUtpWi9MTnJDOFliRE0ydXlXamw1ZFYxcnowUzNiM2R3YkNvQzhsbnVPallYT09scTB5MkJXR0t6aHozQXg4NDJrNkkwRExwWkNCQ3djQjRVWlFONE1HcCs5ZDFGYS95SGZhRDBiMFY2VVBzTjdONUN4SFEySDhHcHlzMGY2WnBjN0xMcGJlWEMvUjJxRDVMcHd0VHhnT21ORTEvb0NUakx1QkRJOGYza1grRENhVnErc3JmdkZiNlBUU1V4UlNKSmhlUUNsVmpxQmw5clNRazU5MDdpb0M0aGhQR2s1K2lKN0N3K0daY01vamxwRXgvNjkwclN3OHZZbmcreHRTeGEvcE9YY2xRajkvWGNmb0FBQVdBTUlJRmZEQ0NCR1NnQXdJQkFnSUlEdXRYaCtlZUNZMHdEUVlKS29aSWh2Y05BUUVGQlFBd2daWXhDekFKQmdOVkJBWVRBbFZUTVJNd0VRWURWUVFLREFwQmNIQnNaU0JKYm1NdU1Td3dLZ1lEVlFRTERDTkJjSEJzWlNCWGIzSnNaSGRwWkdVZ1JHVjJaV3h2Y0dWeUlGSmxiR0YwYVc5dWN6RkVNRUlHQTFVRUF3dzdRWEJ3YkdVZ1YyOXliR1IzYVdSbElFUmxkbVZzYjNCbGNpQlNaV3hoZEdsdmJuTWdRMlZ5ZEdsbWFXTmhkR2x2YmlCQmRYUm9iM0pwZEhrd0hoY05NVFV4TVRFek1ESXhOVEE1V2hjTk1qTXdNakEzTWpFME9EUTNXakNCaVRFM01EVUdBMVVFQXd3dVRXRmpJRUZ3Y0NCVGRHOXlaU0JoYm1RZ2FWUjFibVZ6SUZOMGIzSmxJRkpsWTJWcGNIUWdVMmxuYm1sdVp6RXNNQ29HQTFVRUN3d2pRWEJ3YkdVZ1YyOXliR1IzYVdSbElFUmxkbVZzYjNCbGNpQlNaV3hoZEdsdmJuTXhFekFSQmdOVkJBb01Da0Z3Y0d4bElFbHVZeTR4Q3pBSkJnTlZCQVlUQWxWVE1JSUJJakFOQmdrcWhraUc5dzBCQVFFRkFBT0NBUThBTUlJQkNnS0NBUUVBcGMrQi9TV2lnVnZXaCswajJqTWNqdUlqd0tYRUpzczl4cC9zU2cxVmh2K2tBdGVYeWpsVWJYMS9zbFFZbmNRc1VuR09aSHVDem9tNlNkWUk1YlNJY2M4L1cwWXV4c1FkdUFPcFdLSUVQaUY0MWR1MzBJNFNqWU5NV3lwb041UEM4cjBleE5LaERFcFlVcXNTNCszZEg1Z1ZrRFV0d3N3U3lvMUlnZmRZZUZScjZJd3hOaDlLQmd4SFZQTTNrTGl5a29sOVg2U0ZTdUhBbk9DNnBMdUNsMlAwSzVQQi9UNXZ5c0gxUEttUFVockFKUXAyRHQ3K21mNy93bXYxVzE2c2MxRkpDRmFKekVPUXpJNkJBdENnbDdaY3NhRnBhWWVRRUdnbUpqbTRIUkJ6c0FwZHhYUFEzM1k3MkMzWmlCN2o3QWZQNG83UTAvb21WWUh2NGdOSkl3SURBUUFCbzRJQjF6Q0NBZE13UHdZSUt3WUJCUVVIQVFFRU16QXhNQzhHQ0NzR0FRVUZCekFCaGlOb2RIUndPaTh2YjJOemNDNWhjSEJzWlM1amIyMHZiMk56Y0RBekxYZDNaSEl3TkRBZEJnTlZIUTRFRmdRVWthU2MvTVIydDUrZ2l2Uk45WTgyWGUwckJJVXdEQVlEVlIwVEFRSC9CQUl3QURBZkJnTlZIU01FR0RBV2dCU0lKeGNKcWJZWVlJdnM2N3IyUjFuRlVsU2p0ekNDQVI0R0ExVWRJQVNDQVJVd2dnRVJNSUlCRFFZS0tvWklodmRqWkFVR0FUQ0IvakNCd3dZSUt3WUJCUVVIQWdJd2diWU1nYk5TWld4cFlXNWpaU0J2YmlCMGFHbHpJR05sY25ScFptbGpZWFJsSUdKNUlHRnVlU0J3WVhKMGVTQmhjM04xYldWeklHRmpZMlZ3ZEdGdVkyVWdiMllnZEdobElIUm9aVzRnWVhCd2JHbGpZV0pzWlNCemRHRnVaR0Z5WkNCMFpYSnRjeUJoYm1RZ1kyOXVaR2wwYVc5dWN5QnZaaUIxYzJVc0lHTmxjblJwWm1sallYUmxJSEJ2YkdsamVTQmhibVFnWTJWeWRHbG1hV05oZEdsdmJpQndjbUZqZEdsalpTQnpkR0YwWlcxbGJuUnpMakEyQmdnckJnRUZCUWNDQVJZcWFIUjBjRG92TDNkM2R5NWhjSEJzWlM1amIyMHZZMlZ5ZEdsbWFXTmhkR1ZoZFhSb2IzSnBkSGt2TUE0R0ExVWREd0VCL3dRRUF3SUhnREFRQmdvcWhraUc5Mk5rQmdzQkJBSUZBREFOQmdrcWhraUc5dzBCQVFVRkFBT0NBUUVBRGFZYjB5NDk0MXNyQjI1Q2xtelQ2SXhETUlKZjRGelJqYjY5RDcwYS9DV1MyNHlGdzRCWjMrUGkxeTRGRkt3TjI3YTQvdncxTG56THJSZHJqbjhmNUhlNXNXZVZ0Qk5lcGhtR2R2aGFJSlhuWTR3UGMvem83Y1lmcnBuNFpVaGNvT0FvT3NBUU55MjVvQVE1SDNPNXlBWDk4dDUvR2lvcWJpc0IvS0FnWE5ucmZTZW1NL2oxbU9DK1JOdXhUR2Y4YmdwUHllSUdxTktYODZlT2ExR2lXb1IxWmRFV0JHTGp3Vi8xQ0tuUGFObVNBTW5CakxQNGpRQmt1bGhnd0h5dmozWEthYmxiS3RZZGFHNllRdlZNcHpjWm04dzdISG9aUS9PamJiOUlZQVlNTnBJcjdONFl0UkhhTFNQUWp2eWdhWndYRzU2QWV6bEhSVEJoTDhjVHFBPT0iOwoJInB1cmNoYXNlLWluZm8iID0gImV3b0pJbTl5YVdkcGJtRnNMWEIxY21Ob1lYTmxMV1JoZEdVdGNITjBJaUE5SUNJeU1ERTJMVEV3TFRJd0lEQXlPak15T2pFeUlFRnRaWEpwWTJFdlRHOXpYMEZ1WjJWc1pYTWlPd29KSW5WdWFYRjFaUzFwWkdWdWRHbG1hV1Z5SWlBOUlDSXlPR0V5TVRJM1ltRXpNak5oTW1SalpEQTJPR1kwT0RGaU9EQm1PR1ZpTjJSa1pEQmpOekE0SWpzS0NTSnZjbWxuYVc1aGJDMTBjbUZ1YzJGamRHbHZiaTFwWkNJZ1BTQWlNVEF3TURBd01ESTBOREEyTnpFeU1pSTdDZ2tpWW5aeWN5SWdQU0FpTUM0NUxqUWlPd29KSW5SeVlXNXpZV04wYVc5dUxXbGtJaUE5SUNJeE1EQXdNREF3TWpRME1EWTNNVEl5SWpzS0NTSnhkV0Z1ZEdsMGVTSWdQU0FpTVNJN0Nna2liM0pwWjJsdVlXd3RjSFZ5WTJoaGMyVXRaR0YwWlMxdGN5SWdQU0FpTVRRM05qazFOVGt6TWpZMU15STdDZ2tpZFc1cGNYVmxMWFpsYm1SdmNpMXBaR1Z1ZEdsbWFXVnlJaUE5SUNJNE1VWTNSVFZETnkweU9ERTRMVFJETlVJdFFrWTRNQzAwTVVJd016QkNRelJHTkRJaU93b0pJbkJ5YjJSMVkzUXRhV1FpSUQwZ0luQnBjbUYwWldKaGRIUnNaWE11Y0dGamExOHdNU0k3Q2draWFYUmxiUzFwWkNJZ1BTQWlNVEUyTnpBek9URXdOU0k3Q2draVltbGtJaUE5SUNKdFpTNXNiMkZrTG5CcGNtRjBaWE1pT3dvSkluQjFjbU5vWVhObExXUmhkR1V0YlhNaUlEMGdJakUwTnpZNU5UVTVNekkyTlRNaU93b0pJbkIxY21Ob1lYTmxMV1JoZEdVaUlEMGdJakl3TVRZdE1UQXRNakFnTURrNk16STZNVElnUlhSakwwZE5WQ0k3Q2draWNIVnlZMmhoYzJVdFpHRjBaUzF3YzNRaUlEMGdJakl3TVRZdE1UQXRNakFnTURJNk16STZNVElnUVcxbGNtbGpZUzlNYjNOZlFXNW5aV3hsY3lJN0Nna2liM0pwWjJsdVlXd3RjSFZ5WTJoaGMyVXRaR0YwWlNJZ1BTQWlNakF4TmkweE1DMHlNQ0F3T1Rvek1qb3hNaUJGZEdNdlIwMVVJanNLZlE9PSI7CgkiZW52aXJvbm1lbnQiID0gIlNhbmRib3giOwoJInBvZCIgPSAiMTAwIjsKCSJzaWduaW5nLXN0YXR1cyIgPSAiMCI7Cn0=";

        /// <summary>
        /// Subscribes to static PaymentManager events, and nothing here removes those
        /// subscriptions.
        /// </summary>
        public IOSBilling()
        {
            for (int i = 0; i < m_ProductList.Length; i++)
            {
                Singleton<PaymentManager>.Instance.AddProductId(m_ProductList[i]);
            }

            PaymentManager.OnStoreKitInitComplete += OnBillingConnected;
            PaymentManager.OnTransactionComplete += IOSInAppPurchaseManager_OnTransactionComplete;
        }

        public event System.Action OnTransactionCompleteError;
        public event System.Action<string, string, float> OnTransactionCompletePurchased;

        /// <summary>
        /// Store loading is asynchronous, so IsConnected stays false until OnBillingConnected
        /// reports success.
        /// </summary>
        public void Connect()
        {
            Singleton<PaymentManager>.Instance.LoadStore(false);
        }

        public bool IsConnected()
        {
            return m_BillingConnected;
        }

        /// <summary>
        /// No result is returned; the outcome arrives later through
        /// IOSInAppPurchaseManager_OnTransactionComplete.
        /// </summary>
        public void Purchase(string id)
        {
            Singleton<PaymentManager>.Instance.BuyProduct(id);
        }

        /// <summary>
        /// On success, copies each loaded product's id and localized price into CrystallPacksData
        /// and then marks billing as connected. On failure nothing changes, so IsConnected keeps
        /// returning false.
        /// </summary>
        private void OnBillingConnected(Result result)
        {
            if (result.IsSucceeded)
            {
                var productTemplateList = new System.Collections.Generic.List<CrystallPacksData.ProductTemplate>();
                foreach (Product product in Singleton<PaymentManager>.Instance.Products)
                {
                    Debug.Log("PRODUCT: " + product.Id + " " + product.LocalizedPrice);
                    productTemplateList.Add(new CrystallPacksData.ProductTemplate(product.Id, product.LocalizedPrice));
                }

                CrystallPacksData.SetPricesFromBilling(productTemplateList.ToArray());

                m_BillingConnected = true;
            }
            else
            {

            }
        }

        /// <summary>
        /// Routes a finished transaction by its state. Purchased and restored ones go to server
        /// receipt checking, failed ones raise the error event, and deferred ones are left for a
        /// later callback. Any other state matches no case and does nothing.
        /// </summary>
        private void IOSInAppPurchaseManager_OnTransactionComplete(PurchaseResult response)
        {
            switch (response.State)
            {
                case SA.IOSNative.StoreKit.PurchaseState.Purchased:
                case SA.IOSNative.StoreKit.PurchaseState.Restored:
                    // Currency code and price are read now so they can travel through the receipt
                    // check to OnTransactionCompletePurchased.
                    Product product = Singleton<PaymentManager>.Instance.GetProductById(response.ProductIdentifier);

                    // A coroutine needs a MonoBehaviour to run on, so a new GameObject gets a
                    // UIButtonClick component purely to host ReceiptRequest.
                    m_RequestObj = new GameObject();
                    // The first attempt is sent with sandbox false; HandlerResponce may start a
                    // second one with it true.
                    m_RequestObj.AddComponent<UIButtonClick>().StartCoroutine(ReceiptRequest(response.Receipt, response.ProductIdentifier, product.CurrencyCode, product.Price, false));
                    break;
                case SA.IOSNative.StoreKit.PurchaseState.Deferred:
                    break;
                case SA.IOSNative.StoreKit.PurchaseState.Failed:
                    if (OnTransactionCompleteError != null)
                    {
                        OnTransactionCompleteError();
                    }
                    break;
            }
        }

        /// <summary>
        /// Posts the receipt, product id and player id as form fields and waits for the reply. A
        /// successful reply goes to HandlerResponce; a failed request raises the error event.
        /// </summary>
        private IEnumerator ReceiptRequest(string receipt, string productID, string currencyCode, float price, bool sandbox)
        {
            WWWForm wForm = new WWWForm();
            wForm.AddField("data", receipt);
            wForm.AddField("productID", productID);
            wForm.AddField("playerID", GameSettings.Instance.Player.PlayerID);
            // Only the resend from HandlerResponce passes true, which adds a sandbox field to the
            // form.
            if (sandbox)
            {
                wForm.AddField("sandbox", 0);
            }
            WWW w = new WWW(m_URL, wForm);
            // Suspends the coroutine until the request completes or fails.
            yield return w;
            // Destroy takes effect at the end of the frame, so the rest of this step still runs.
            // If HandlerResponce starts a resend, it stores a new host in m_RequestObj.
            UnityEngine.Object.Destroy(m_RequestObj);

            // A transport error skips HandlerResponce entirely and counts as a transaction error.
            if (string.IsNullOrEmpty(w.error))
            {
                HandlerResponce(w.text, receipt, productID, currencyCode, price);
            }
            else if (OnTransactionCompleteError != null)
            {
                OnTransactionCompleteError();
            }
        }

        /// <summary>
        /// Treats the server reply as an integer status. For example, "0" raises the purchased
        /// event with the product id, currency code and price. "21007" repeats the request with the
        /// sandbox flag. An empty reply or "5" raises the error event.
        /// </summary>
        private void HandlerResponce(string result, string receipt, string productID, string currencyCode, float price)
        {
            // Starting at -1 makes a null or empty reply fall to the default error case.
            int val = -1;

            if (!string.IsNullOrEmpty(result))
            {
                int.TryParse(result, out val);
            }

            switch (val)
            {
                case 0:
                    {
                        if (OnTransactionCompletePurchased != null)
                        {
                            OnTransactionCompletePurchased(productID, currencyCode, price);
                        }
                        break;
                    }
                // Resends the same receipt and product data with the sandbox flag set. If the
                // resend also gets 21007, it starts yet another request.
                case 21007:
                    {
                        m_RequestObj = new GameObject();
                        m_RequestObj.AddComponent<UIButtonClick>().StartCoroutine(ReceiptRequest(receipt, productID, currencyCode, price, true));
                        break;
                    }
                default:
                    {
                        if (OnTransactionCompleteError != null)
                        {
                            OnTransactionCompleteError();
                        }
                        break;
                    }
            }
        }
    }
}
