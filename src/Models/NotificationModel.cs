/*
 * Holds a list of Notifications and an IsEnd marker that is a string, not a bool.
 */
using System.Collections.Generic;

namespace Belvotix.Mobile.Models
{
    public class NotificationModel
    {
        public string IsEnd { get; set; }
        public List<Notifications> List { get; set; }
    }
}
