/*
 * Holds a transaction history: an IsEnd string and a list of entries. Each entry has a
 * description, date, type, amount and color, all as strings.
 */
using System.Collections.Generic;

namespace Belvotix.Mobile.Models
{
    public class TransactionsLogModel
    {
        public string IsEnd { get; set; }
        public List<TransactionsLogs> Logs { get; set; }
    }
    public class TransactionsLogs
    {
        public string TransDesc { get; set; }
        public string InsDate { get; set; }
        public string TransType { get; set; }
        public string Amount { get; set; }
        public string Color { get; set; }
    }
}
