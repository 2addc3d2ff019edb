// Stand-in for the store's payment service that an order action asks to take an order: it answers
// unpaid (a non-zero status, no order id) unless a test's own call has set it to pay.
using System;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("LANVAZA.Tests")]

namespace Payment
{
    public static class StorePaymentService
    {
        // Internal: only the test assembly can set it; the game and the example cannot.
        internal static bool Pays;
        static int lastOrderNumber;

        public static void RequestOrder(string productID, int quantity, Action<int, string> onResponse)
        {
            if (!Pays)
            {
                onResponse(1, null);
                return;
            }
            lastOrderNumber++;
            onResponse(0, "order" + lastOrderNumber);
        }
    }
}
