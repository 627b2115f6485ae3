/*
 * Event data carrying one typed value, set once at construction and read-only afterwards.
 */
using System;

namespace Intel.SBA.Common.UI
{
    /// <summary>Event data holding one value.</summary>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
