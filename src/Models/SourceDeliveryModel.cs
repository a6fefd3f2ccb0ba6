/*
 * Describes one source day, with its date in two string forms and its time slots, each an int id
 * and a text label. SourceDateModel wraps a single date string.
 */
using System.Collections.Generic;

namespace Belvotix.Mobile.Models
{
   public class SourceDeliveryModel
    {
        public string EnDate { get; set; }
        public string FaDate { get; set; }
        public List<SourceTime> sTime { get; set; }
    }
    public class SourceTime
    {
        public int hId { get; set; }
        public string hTime { get; set; }

    }
    public class SourceDateModel
    {
        public string sDate { get; set; }
    }
}
