/*
 * Holds one order line. Its count and amount are strings, not numbers.
 */
namespace Belvotix.Mobile.Models
{
    public class OrderDetailModel
    {
        public string Photo { get; set; }
        public string Title { get; set; }
        public string ProdCount { get; set; }
        public string Amount { get; set; }
        public string SerDetail { get; set; }
    }
}
