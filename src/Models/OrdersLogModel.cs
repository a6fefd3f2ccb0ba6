/*
 * Models a list of order history. OrdersLogModel pairs an IsEnd string with the list of
 * OrdersLogs. Each entry gives an order's date and id, source and destination addresses with dates
 * and times, payment, status, the experts and its rating state. Almost every value is a string;
 * only IsRate, OrderRate and IsShowRate are typed.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Belvotix.Mobile.Models
{
    public class OrdersLogModel
    {
        public string IsEnd { get; set; }
        public List<OrdersLogs> Logs { get; set; }
    }
    public class OrdersLogs
    {
        public string OrderDate { get; set; }
        public string OrderId { get; set; }
        public bool IsRate { get; set; }
        public int OrderRate { get; set; }
        public string SrcAddress { get; set; }
        public string SrcDate { get; set; }
        public string SrcTime { get; set; }
        public string DstAddress { get; set; }
        public string DstDate { get; set; }
        public string DstTime { get; set; }
        public string PayAmount { get; set; }
        public string PayTitle { get; set; }
        public string StatusTitle { get; set; }
        public string SrcExpert { get; set; }
        public string DstExpert { get; set; }
        public bool IsShowRate { get; set; }
    }
}
