namespace Belvotix.Mobile.Models
{
    /// <summary>
    /// Request body for adding a product to the cart; SerIds carries the chosen services as one
    /// string.
    /// </summary>
    public class AddToCardModel
    {

        /// <summary>
        /// Json Token
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// کد عضویت کاربر
        /// </summary>
        public long MemId { get; set; }
        /// <summary>
        /// کد محصول انتخاب شده
        /// </summary>
        public int ProdId { get; set; }
        /// <summary>
        /// کد خدمات محصول انتخاب شده
        /// </summary>
        public string SerIds { get; set; }

    }
}
