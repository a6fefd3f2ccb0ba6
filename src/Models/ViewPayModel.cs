/*
 * Lists the payment options along with a bank id and bank type. Each PayTypes entry has an id,
 * title, description, icon text, a bool IsPayment, a type, an amount, a color, and an IsDisable
 * marker that is a string rather than a bool.
 */
using System.Collections.Generic;

namespace Belvotix.Mobile.Models
{
    public class ViewPayTypesModel
    {
        public List<PayTypes> pt { get; set; }
        public int BankId { get; set; }
        public string BankType { get; set; }
    }
    public class PayTypes
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Font_Icon { get; set; }
        public bool IsPayment { get; set; }
        public string PayType { get; set; }
        public string PayAmount { get; set; }
        public string IsDisable { get; set; }
        public string Color { get; set; }
    }
}
