/*
 * Carries a notification check: a flag for whether messages exist and a list of them, each with
 * title, description and date as strings.
 */
using System.Collections.Generic;

namespace Belvotix.Mobile.Models
{
    public class CheckNotificationModel
    {
        public bool HasMsg { get; set; }
        public List<CheckNotificationItems> Items { get; set; }
    }
    public class CheckNotificationItems
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string MsgDate { get; set; }
    }
}
