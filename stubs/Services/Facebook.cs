// Stands in for the Facebook analytics service: it records the events it is given.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        public static readonly List<string> loggedEvents = new List<string>();

        public static void LogPurchase(float logPurchase, string currency, string productId)
        {
            loggedEvents.Add("purchase " + productId + " " + logPurchase + " " + currency);
        }
    }
}
