/*
 * Groups a product, whose id and title are both strings, with its list of ServicesModel entries.
 */
using System.Collections.Generic;

namespace Belvotix.Mobile.Models
{
    //product services
    public class ProductServicesModel
    {
        public string PdId { get; set; }
        public string PdTitle { get; set; }

        public List<ServicesModel> Services { get; set; }
    }
}
