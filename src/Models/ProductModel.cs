/*
 * Holds one product and the CatId of the category it is filed under.
 */
namespace Belvotix.Mobile.Models
{
   public class ProductModel
    {
        public int ProdId { get; set; }
        public int CatId { get; set; }
        public string Title { get; set; }
        public string Photo { get; set; }
    }
}
