/*
 * Holds a discount result: result and amount text, a title and the numeric id DId.
 */
namespace Belvotix.Mobile.Models
{
    public class SubmitDiscountModel
    {
        public string Result { get; set; }
        public string DisCount { get; set; }
        public string Title { get; set; }
        public int DId { get; set; }
    }

}
