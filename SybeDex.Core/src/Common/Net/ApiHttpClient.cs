/*
 * Shares one HttpClient subclass instance through Default, created once when the class is first
 * used.
 */
using System.Net.Http;
using SybeDex.DL;
using Newtonsoft.Json;

namespace SybeDex.Common.Net
{
    public class ApiHttpClient : HttpClient
    {
        private static readonly ApiHttpClient _default = new ApiHttpClient();

        public static ApiHttpClient Default
		{
			get
			{
				return _default;
			}
		}
    }
}
