/*
 * Stand-in for the Unity Analytics service (not rebuilt): each event is printed.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName) { Console.WriteLine("Analytics event: " + customEventName); }

        /// <summary>
        /// The event data is dropped; Unity Analytics sends it with the event.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) { CustomEvent(customEventName); }

        public static void Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            Console.WriteLine("Analytics transaction: " + productId + " " + amount + " " + currency);
        }
    }
}
