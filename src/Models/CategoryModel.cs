/*
 * Holds one product category. Active is a string here, not a bool.
 */
namespace Belvotix.Mobile.Models
{
   public class CategoryModel
    {
        public int CatId { get; set; }
        public string Title { get; set; }
        public string Photo { get; set; }
        public string Active { get; set; }
    }
}
