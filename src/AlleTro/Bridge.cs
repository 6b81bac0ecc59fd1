using UnityEngine;

namespace AlleTro
{
    /// <summary>
    /// The game's single door to the platform services: analytics, the billing store and the clock.
    /// </summary>
    public static class Bridge
    {
        public static void logEventGoogleAnalytics(string category, string action, string label)
        {
            Services.Analytics.LogEvent("Event", category, action, label);
        }

        public static void logScreenGoogleAnalytics(string screen)
        {
            Services.Analytics.LogEvent("Screen", screen);
        }

        public static void logRealMoneyPurchase(string name, int quantity, string affiliation, string price)
        {
            Services.Analytics.LogEvent("RealMoneyPurchase", name, quantity.ToString(), affiliation, price);
        }

        public static void logSoftCurrencyPurchase(string name, string price, string currency)
        {
            Services.Analytics.LogEvent("SoftCurrencyPurchase", name, price, currency);
        }

        public static bool IsStoreLoaded
        {
            get
            {
                return Services.Store.IsLoaded;
            }
        }

        public static bool IsConnected
        {
            get
            {
                return Services.Store.IsConnected;
            }
        }

        public static void loadStore()
        {
            Services.Store.Load();
        }

        public static string getProductLocalizedPrice(string id)
        {
            return Services.Store.GetLocalizedPrice(id);
        }

        public static void buyProduct(string id)
        {
            Services.Store.Buy(id, AppEventHandler.OnPurchaseAnswer);
        }

        public static long secondsFromUnixStartUntillNow()
        {
            return System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}
