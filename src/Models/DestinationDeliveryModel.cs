/*
 * Describes one destination day, with its date in two string forms and its list of time slots,
 * each an int id and a text label.
 */
using System.Collections.Generic;

namespace Belvotix.Mobile.Models
{
   public class DestinationDeliveryModel
    {
        public string EnDate { get; set; }
        public string FaDate { get; set; }
        public List<DestinationTime> dTime { get; set; }
    }
    public class DestinationTime
    {
        public int hId { get; set; }
        public string hTime { get; set; }

    }
}
