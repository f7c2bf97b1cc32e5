using System;
using System.Net;

namespace SybeDex.Common.Net {
	/// <summary>
    /// WebClient that allows you to disable keep-alive headers to help prevent stale connection problems.
    /// From http://stackoverflow.com/questions/11882848
    /// </summary>
    public class ApiWebClient : WebClient {
        public bool DisableKeepAlive { get; set; }

        /// <summary>
        /// Gets or sets the Timeout for the request
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// Default timeout of 30 seconds
        /// </summary>
        public ApiWebClient(int timeout = 30000) {
            Timeout = timeout;
        }

	    protected override WebRequest GetWebRequest( Uri address ) {
            var request = base.GetWebRequest( address );

            // Only HttpWebRequest carries KeepAlive; other schemes such as file: URIs skip this.
            if (request is HttpWebRequest && DisableKeepAlive) {
                ((HttpWebRequest) request).KeepAlive = false;
			}

            // Compressed replies are always accepted and decompressed, whatever DisableKeepAlive
            // is set to.
            if (request is HttpWebRequest) {
                ((HttpWebRequest) request).AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            }

            // Zero or a negative value leaves the request's own timeout in place, so
            // ApiWebClient(0) does not mean "no timeout"; the value is in milliseconds, so 30000
            // is thirty seconds.
            if (Timeout > 0) {
                request.Timeout = Timeout;
            }

            return request;
        }
    }
}
