using System.Collections.Generic;
using Newtonsoft.Json;
using SybeDex.BL;
using SybeDex.Common.Net;
using SybeDex.DAL;

namespace SybeDex.SAL
{
    public static class TwitterParser
    {
        /// <summary>
        /// The tweets at the address in the club's config; null without one or when the fetch fails.
        /// </summary>
        public static List<Tweet> GetTweets()
        {
            if (AppData.Config == null || string.IsNullOrEmpty(AppData.Config.Twitter))
                return null;
            try
            {
                return JsonConvert.DeserializeObject<List<Tweet>>(ApiHttpClient.Default.GetStringAsync(AppData.Config.Twitter).Result);
            }
            catch
            {
                return null;
            }
        }
    }
}
