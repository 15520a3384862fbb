// Stand-in for the app store's billing service (in-app purchases). The game hands it its product
// catalog (ids and prices); prices come back as strings in the currency and format of the device
// country (Stubs.Device.Country). Every purchase is answered unpaid ("payment declined") unless a
// test has called PayNextPurchase(); paid purchases are remembered in memory until consumed, and
// Restore() returns those (and writes `[Billing] restore: <n> purchases`).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Stubs.Billing
{
    public static class Store
    {
        private static readonly Dictionary<string, decimal> Catalog = new Dictionary<string, decimal>();
        private static readonly List<string> Unconsumed = new List<string>();
        private static bool _payNext;

        public static void AddProduct(string id, decimal price)
        {
            lock (Catalog) Catalog[id] = price;
        }

        /// <summary>Only tests call this: the next purchase of a known product is paid.</summary>
        public static void PayNextPurchase()
        {
            _payNext = true;
        }

        /// <summary>The price in the device country's currency format, "" for an unknown id.</summary>
        public static string GetLocalizedPrice(string id)
        {
            decimal price;
            lock (Catalog) if (id == null || !Catalog.TryGetValue(id, out price)) return "";
            return price.ToString("C", CountryCulture(Device.Country));
        }

        public static bool Purchase(string id, out string failure)
        {
            lock (Catalog)
            {
                failure = id != null && Catalog.ContainsKey(id) ? (_payNext ? null : "payment declined") : "unknown product";
                if (failure != null) return false;
                _payNext = false;
                Unconsumed.Add(id);
                return true;
            }
        }

        public static void Consume(string id)
        {
            lock (Catalog) Unconsumed.Remove(id);
        }

        public static string[] Restore()
        {
            string[] held;
            lock (Catalog) held = Unconsumed.ToArray();
            System.Console.WriteLine("[Billing] restore: " + held.Length + " purchases");
            return held;
        }

        // The country's own language first (ru-RU), then English (en-US), then any culture of it.
        private static CultureInfo CountryCulture(string country)
        {
            var cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .Where(c => c.Name.EndsWith("-" + country, System.StringComparison.OrdinalIgnoreCase)).ToList();
            return cultures.FirstOrDefault(c => c.TwoLetterISOLanguageName == country.ToLowerInvariant())
                ?? cultures.FirstOrDefault(c => c.TwoLetterISOLanguageName == "en")
                ?? cultures.FirstOrDefault() ?? CultureInfo.InvariantCulture;
        }
    }
}
