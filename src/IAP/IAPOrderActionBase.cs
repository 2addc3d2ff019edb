/*
 * An abstract purchase-order action. init reads an item ID, product ID and quantity from
 * positional parameters. RunExecute has the subclass send the request, and its callback stores the
 * order ID and switches to Completed on status 0 or Failed otherwise. The completion and failure
 * overrides report the result through OnActionOrdered.
 */
using System;
using UnityEngine;

namespace IAP {
    public abstract class IAPOrderActionBase : IAPActionBase {
        public IAPManagerBase<UIIAPItemElement>.OrderResponseCallBack OnActionOrdered;

        // properties
        public int IAPItemID { get; protected set; }

        public string ProductID { get; protected set; }

        // 请求付款的产品数量
        public int Quantity { get; protected set; }

        public string OrderID { get; protected set; }

        // functions
        public override bool init(params object[] iParams) {
            // Expects iParams as int item ID, string product ID, int quantity in that order. A
            // wrong type throws on cast, and an item ID of -1 or lower is rejected while 0 passes.
            int tIAPItemID = (int)iParams[0];
            if (tIAPItemID <= -1) {
                return false;
            }

            string tProductID = (string)iParams[1];
            if (string.IsNullOrEmpty(tProductID)) {
                return false;
            }

            this.IAPItemID = tIAPItemID;
            this.ProductID = tProductID;
            // Quantity is stored without any range check.
            this.Quantity = (int)iParams[2];

            return true;
        }

        protected override void OnFailed(params object[] iParams) {
            if (this.OnActionOrdered != null) {
                // Reports a null order ID even if the callback already stored one.
                this.OnActionOrdered(this, false, null, this.ProductID, this.Quantity);
            }
        }

        protected override void OnCompleted(params object[] iParams) {
            base.OnCompleted(iParams);

            if (this.OnActionOrdered != null) {
                this.OnActionOrdered(this, true, this.OrderID, this.ProductID, this.Quantity);
            }
        }

        protected override void RunExecute() {
            this.SendRequest(this.OnResponsedCallBack);
        }

        protected override void Release() {
        }

        //Abstract
        protected abstract void SendRequest(Action<int, string> iOnResponsedCallback);

        //Private
        private void OnResponsedCallBack(int iStatus, string iOrderID) {
            // Stored before the status check, so it is kept on failure too.
            this.OrderID = iOrderID;
            if (iStatus == 0) {
                // Clears any earlier error so a successful order carries none.
                this.ErrorMessageID = null;
                this.SwitchState(IAPState.Completed);
            } else {
                this.SwitchState(IAPState.Failed);
            }
        }
    }
}
