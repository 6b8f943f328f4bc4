// Stands in for the store's billing service: a purchase answers unpaid unless a test's own call made the next one paid.
using System;

namespace UnityEngine.Purchasing
{
    public static class Store
    {
        static bool payNext;

        /// <summary>For a test: the next purchase answers paid.</summary>
        public static void PayNextForTest() { payNext = true; }

        public static void Purchase(string productId, Action<bool> onResult)
        {
            bool paid = payNext;
            payNext = false;
            onResult(paid);
        }
    }
}
