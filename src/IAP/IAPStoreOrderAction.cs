using System;

namespace IAP
{
    /// <summary>
    /// The order action of this platform: the store's payment service takes the order and
    /// answers with a status (0 when paid) and its order id.
    /// </summary>
    public class IAPStoreOrderAction : IAPOrderActionBase
    {
        protected override void SendRequest(Action<int, string> iOnResponsedCallback)
        {
            Payment.StorePaymentService.RequestOrder(this.ProductID, this.Quantity, iOnResponsedCallback);
        }
    }
}
