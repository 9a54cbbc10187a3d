/*
 * Event argument types, each carrying a single value, except the message arguments, which carry a
 * title, text and cancel-button text.
 */
using System;
using MarketingMobileApp.Models;
using Xamarin.Forms;

namespace MarketingMobileApp.EventArguments
{
    /// <summary>
    /// Carries one item of any type for an item event.
    /// </summary>
    public class ItemEventArgs<T> : EventArgs
    {
        public T Item { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
        public Point Position { get; set; }
    }

    public class VocationEventArgs : EventArgs
    {
        public Vocation Vocation { get; set; }
    }

    public class MessageEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string CancelText { get; set; }
    }

    public class MediaFileEventArgs : EventArgs
    {
        public MediaFile Asset { get; set; }
    }
}
