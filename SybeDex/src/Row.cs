/*
 * One row of the distance answer, holding its list of elements.
 */
using System.Collections.Generic;

namespace SybeDex
{
    public class Row
    {
        public Row()
        {
        }

        public List<Element> Elements { get; set; }
    }
}
