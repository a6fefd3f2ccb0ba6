/*
 * Models the cart as a list of ViewCartItems plus a total amount kept as text. Each item has its
 * own id, a product id, service ids joined in one string, a photo, a title, price text, an int
 * count and service detail.
 */
using System.Collections.Generic;

namespace Belvotix.Mobile.Models
{
    public class ViewCartModel
    {
        public List<ViewCartItems> Items { get; set; } 
        public string TotalAmount { get; set; }
      
    }
public class ViewCartItems
    {
        public int Id { get; set; }
        public int ProdId { get; set; }
        public string ProdSerId { get; set; }
        public string Photo { get; set; }
        public string Title { get; set; }
        public string Price { get; set; }
        public int ProdCount { get; set; }
        public string ServiceDetail { get; set; }
    }

}
