/*
 * Declares the order-response delegate; UIIAPItemElement has no members.
 */
namespace IAP
{
    public class IAPManagerBase<T>
    {
        public delegate void OrderResponseCallBack(IAPOrderActionBase action, bool success, string orderID, string productID, int quantity);
    }

    public class UIIAPItemElement
    {
    }
}
