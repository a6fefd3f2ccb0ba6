/*
 * Formats an Entry's text as a grouped whole number while the user types. Attaching subscribes
 * OnEntryTextChanged to TextChanged and detaching removes it. The handler passes the text through
 * pubClass.Fa2En, parses it as a decimal, formats it with N0, passes it through pubClass.En2Fa and
 * writes it back.
 */
using DLToolkit.Forms.Controls;
using System;
using Xamarin.Forms;

namespace Belvotix.Mobile.Class
{
    public class CurrencyMaskBehavior : Behavior<Entry> 
    {
        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            // Empty or whitespace text is skipped, so a cleared entry stays empty.
            if (!String.IsNullOrWhiteSpace(args.NewTextValue))
            {
                string ttl = args.NewTextValue;
                // Text that is not a number (a lone minus sign, a letter) is left alone too.
                if (!decimal.TryParse(pubClass.Fa2En(ttl), out decimal amount)) return;
                // N0 rounds away decimals and adds the current culture's group separators, e.g.
                // 1234567.8 becomes "1,234,568".
                string result= string.Format("{0:N0}", amount);
                ((Entry)sender).Text = pubClass.En2Fa(result);
            }
        }
        /// <summary>
        /// One shared instance; attaching it to several entries subscribes the same handler on each
        /// of them.
        /// </summary>
        public static CurrencyMaskBehavior Instance = new CurrencyMaskBehavior();
    }
    
}
