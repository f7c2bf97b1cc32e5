/*
 * Holds a duration as display text and an integer value.
 */
using System;
using Android.Support.V4.App;

namespace SybeDex
{
    public class Duration
    {
        public Duration()
        {
        }

        public String Text { get; set; }

        public Int32 Value { get; set; }
    }
}
