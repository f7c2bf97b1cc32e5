/*
 * Holds a parsed distance answer: destination and origin address lists, an overall status, and
 * rows of elements. The JSON constructor builds the whole tree in one pass, creating the Row,
 * Element, Distance and Duration objects.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;

namespace SybeDex
{
    public class DistanceItem
    {
        public DistanceItem()
        {
        }

        /// <summary>
        /// Reads the distance service's answer: its addresses, status and each row's elements.
        /// </summary>
        public DistanceItem(JsonValue json)
        {
            DestinationAddresses = ((JsonArray)json["destination_addresses"]).Select(address => (string)address).ToList();
            OriginAddresses = ((JsonArray)json["origin_addresses"]).Select(address => (string)address).ToList();
            Status = json["status"];
            // Each element keeps its status. Distance and duration are filled only when the
            // element has those keys; otherwise they stay null, so readers must check them before
            // use.
            Rows = ((JsonArray)json["rows"]).Select(row => new Row
            {
                Elements = ((JsonArray)row["elements"]).Select(element => new Element
                {
                    Status = element["status"],
                    Distance = element.ContainsKey("distance") ? new Distance { Text = element["distance"]["text"], Value = element["distance"]["value"] } : null,
                    Duration = element.ContainsKey("duration") ? new Duration { Text = element["duration"]["text"], Value = element["duration"]["value"] } : null
                }).ToList()
            }).ToList();
        }

        public List<String> DestinationAddresses { get; set; }

        public List<String> OriginAddresses { get; set; }

        public List<Row> Rows { get; set; }

        public String Status { get; set; }
    }
}
