/*
 * Routed event arguments that carry a single object of any type in DataItem, which the event's
 * raiser or any of its handlers can read or replace.
 */
using System;
using System.Windows;
using System.Reflection;

namespace LorlaNor
{
    [Obfuscation(Feature = "rename", ApplyToMembers = false, Exclude = true)]
    public class NewItemRequestedEventArgs : RoutedEventArgs {
        /// <summary>
        /// Holds null until something assigns DataItem.
        /// </summary>
        private Object dataItem;
        [Obfuscation(Feature = "rename", Exclude = true)]
        public Object DataItem {
            get {
                return this.dataItem;
            }
            set {
                this.dataItem = value;
            }
        }
    }
}
