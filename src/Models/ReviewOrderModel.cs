/*
 * Summarizes an order's figures: cart count, total, delivery price, amount to pay, gift and
 * description, all held as strings.
 */
namespace Belvotix.Mobile.Models
{
    public class ReviewOrderModel
    {
        public string CartCount { get; set; }
        public string TotalAmount { get; set; }
        public string DeliveryPrice { get; set; }
        public string PayAmount { get; set; }
        public string Gift { get; set; }
        public string Description { get; set; }
        
    }
}
