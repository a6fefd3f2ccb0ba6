/*
 * Holds one notification record as the list page receives it from the service. Every property
 * except MessageCustomerID is a string, so values such as IsSeen, IsGlobal and InsDate arrive as
 * text and are not parsed here.
 */
using System;
namespace Belvotix.Mobile.Models
{
    public class Notifications
    {

        public string ID { get; set; }
        public string MType { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// This is the only property that is not a string; when it is not set it stays Guid.Empty.
        /// </summary>
        public Guid MessageCustomerID { get; set; }
        public string SendMemberID { get; set; }
        public string SendStoreID { get; set; }
        public string RecieverMemberID { get; set; }
        public string RecieverStoreID { get; set; }
        public string IsGlobal { get; set; }
        public string ProductID { get; set; }
        public string MessageFather { get; set; }
        public string IsSeen { get; set; }
        public string InsDate { get; set; }
        public string ReplyMemberID { get; set; }
        public string ReplyStoreID { get; set; }
        public string StartPage { get; set; }
        public string PresentType { get; set; }
        public string PresentID { get; set; }
    }
}
