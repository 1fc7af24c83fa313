/*
 * Facebook SDK example menu: a text field takes a product, and the button starts a Canvas payment
 * for it.
 */
using UnityEngine;

namespace Facebook.Unity.Example
{
    internal class Pay : MenuBase
    {
        private string payProduct = string.Empty;

        public Pay()
        {
        }

        protected override void GetGui()
        {
            LabelAndTextField("Product: ", ref payProduct);

            if (Button("Call Pay"))
            {
                CallFBPay();
            }

            GUILayout.Space(10f);
        }

        private void CallFBPay()
        {
            // Buys quantity 1 and leaves the optional arguments null; the result goes to
            // HandleResult.
            FB.Canvas.Pay(this.payProduct, "purchaseitem", 1, null, null, null, null, null, this.HandleResult);
        }
    }
}
