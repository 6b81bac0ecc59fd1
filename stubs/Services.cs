// Stand-in for the billing store, the ad network and the analytics service: the store reads prices
// from store-catalogue.csv and pays only for products a test marked paid, no ad is ever available,
// and analytics events go to the log.
using System;
using System.Collections.Generic;
using System.IO;

namespace Services
{
    public static class Store
    {
        private const string CatalogueFile = "store-catalogue.csv";
        private static Dictionary<string, string> prices;
        private static readonly List<string> paidMarks = new List<string>();

        public static bool IsLoaded { get; private set; }

        public static bool IsConnected
        {
            get { return true; }
        }

        public static void Load()
        {
            IsLoaded = true;
        }

        /// <summary>The catalogue's price for the product; "" for an unknown one.</summary>
        public static string GetLocalizedPrice(string productId)
        {
            string price;
            return productId != null && Prices.TryGetValue(productId, out price) ? price : "";
        }

        /// <summary>Answers at once: paid only when a test marked the product paid, and that mark is used up.</summary>
        public static void Buy(string productId, Action<string, bool> answer)
        {
            bool paid = paidMarks.Remove(productId);
            UnityEngine.Debug.Log("Store purchase " + productId + ": " + (paid ? "paid" : "not paid"));
            if (answer != null)
            {
                answer(productId, paid);
            }
        }

        /// <summary>For tests only: the next purchase of this product is paid.</summary>
        public static void MarkPaid(string productId)
        {
            paidMarks.Add(productId);
        }

        internal static void Reset()
        {
            IsLoaded = false;
            paidMarks.Clear();
        }

        private static Dictionary<string, string> Prices
        {
            get
            {
                if (prices == null)
                {
                    prices = new Dictionary<string, string>();
                    string path = Path.Combine(AppContext.BaseDirectory, CatalogueFile);
                    if (File.Exists(path))
                    {
                        foreach (string line in File.ReadAllLines(path))
                        {
                            int comma = line.IndexOf(',');
                            if (comma > 0)
                            {
                                prices[line.Substring(0, comma).Trim()] = line.Substring(comma + 1).Trim();
                            }
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.LogWarning("Store catalogue " + path + " not found; every price is empty");
                    }
                }
                return prices;
            }
        }
    }

    public static class AdNetwork
    {
        public static bool ShowInterstitial()
        {
            UnityEngine.Debug.Log("AdNetwork: no interstitial ad available");
            return false;
        }

        public static bool ShowRewarded()
        {
            UnityEngine.Debug.Log("AdNetwork: no rewarded ad available");
            return false;
        }
    }

    public static class Analytics
    {
        public static void LogEvent(string kind, params string[] values)
        {
            UnityEngine.Debug.Log("Analytics " + kind + ": " + string.Join(" | ", values ?? new string[0]));
        }
    }
}
