/*
 * Describes one menu entry: its title, an icon name and the page Type it targets.
 */
using System;

namespace Belvotix.Mobile.MenuItems
{
    public class MasterPageItem
    {
        public string Title { get; set; }

        public string Icon { get; set; }

        public Type TargetType { get; set; }
    }
}
