/*
 * Presents a Java purchase object, held as an AndroidJavaObject, as an ICustomInAppPurchase. Its
 * product id and resolution calls go to Java methods by name.
 */
using UnityEngine;

namespace GoogleMobileAds.Android
{
    // Wrapper class for Android purchases.
    internal class CustomInAppPurchase : GoogleMobileAds.Api.ICustomInAppPurchase
    {
        private UnityEngine.AndroidJavaObject purchase;

        public CustomInAppPurchase(UnityEngine.AndroidJavaObject purchase)
        {
            this.purchase = purchase;
        }

        public string ProductId
        {
            get
            {
                return this.purchase.Call<string>("getProductId");
            }
        }

        public void RecordResolution(GoogleMobileAds.Api.PurchaseResolutionType resolution)
        {
            // The enum is passed as its underlying int, since the Java method receives a number.
            this.purchase.Call("recordResolution", (int)resolution);
        }
    }
}
