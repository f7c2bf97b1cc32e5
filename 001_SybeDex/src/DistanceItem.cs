using System;
using System.Collections.Generic;

namespace SybeDex
{
    /// <summary>
    /// Top-level travel distance response: address lists, result rows and overall status.
    /// </summary>
    public class DistanceItem
    {
        public DistanceItem()
        {
        }

        public List<String> DestinationAddresses { get; set; }

        public List<String> OriginAddresses { get; set; }

        public List<Row> Rows { get; set; }

        public String Status { get; set; }
    }
}
