/*
 * One Row entry: a status plus a distance and a duration, each null when the answer lacks it.
 */
using System;
using Android.Support.V4.App;

namespace SybeDex
{
    public class Element
    {
        public Element()
        {
        }

        public Distance Distance { get; set; }

        public Duration Duration { get; set; }

        public String Status { get; set; }
    }
}
