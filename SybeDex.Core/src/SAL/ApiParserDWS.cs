/*
 * Talks to a club-data REST API: Init fetches the configuration for a club code, stores its
 * session id and refreshes the saved sponsor list, and the generic GetAPIItem and GetAPIList calls
 * read JSON resources with that session. Every request carries the session id and an MD5 hash
 * built from the resource path and session in its query string. The session is state shared by all
 * calls on an instance, and Default is one shared instance. When a call needs login and no session
 * is set, Init runs first with the stored club code, so Init with a club code must run before
 * login-required calls can get a session; an expired-session reply clears the session and retries.
 * SendMedia posts form values for a match upload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SybeDex.RestClient;
using System.Security.Cryptography;
using SybeDex.Common.Net;
using Newtonsoft.Json;
using SybeDex.BL;
using SybeDex.DAL;

namespace SybeDex.SAL
{
    public class ApiParserDWS
    {
        private readonly RestClient.RestClient _restClient;
        private readonly string _baseUrl = "http://api.clubdata.example/api";
        private string _error = "";

        private static readonly ApiParserDWS _default = new ApiParserDWS();
        public static ApiParserDWS Default
        {
            get { return _default; }
        }
        /// <summary>
        /// Set by Init from the config's PHPSESSID and cleared when the server reports an expired
        /// session; an empty value makes login-required calls run Init again.
        /// </summary>
        public string SessionId { get; set; }
        private string _clubcode;
        public string ClubCode
        {
            get
            {
                return _clubcode.ToStringSave();
            }
        }


        public string Error
        {
            get { return _error; }
            set { _error = value; }
        }

        private Config _config;
        public Config Config
        {
            get { return _config; }
        }

        public ApiParserDWS()
        {
            _restClient = new RestClient.RestClient("application/vnd.svn+json;version=0", "application/vnd.svn+json;version=0", "YOUR_API_KEY", DataFormat.Json, DataFormat.Json);
        }

        public string GetBannerUrl(BannerType banner = BannerType.Mobile, DeviceType device = DeviceType.Android)
        {
            // Uses the shared Default instance rather than the one this is called on, so the
            // session comes from Default.
            var value = Default.GetAPIItem<Banner>("banners");
            if (value.ResultCode == ResultCode.Succes)
            {
                if (value.Item != null && !String.IsNullOrEmpty(value.Item.ClubId))
                {
                    // Enum names are lower-cased for the query, so the defaults give banner=mobile
                    // and device=android.
                    return String.Format("http://api.clubdata.example/banner.php?token={0}&clubid={1}&banner={2}&device={3}",
                                    value.Item.Token,
                                    value.Item.ClubId,
                                    banner.ToString().ToLower(),
                                    device.ToString().ToLower());
                }
            }
            return "";
        }

        /// <summary>
        /// Filled from the reply's List field through ItemResponse&lt;T&gt;.Item.
        /// </summary>
        class Banner
        {
            public string Token { get; set; }

            public string ClubId { get; set; }
        }

        public void SendMedia(string matchid, MediaFile file, string type = "photos")
        {
            // For matchid 42 and the default type this is media/42/photos/upload, which is also
            // the path the hash is computed over.
            string resource = "media/" + matchid + "/" + type + "/upload";

            string url = _baseUrl + "/" + resource + GetSecurityInfo(resource);

            using (var wc = new ApiWebClient(1000000))
            {
                wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                wc.Headers.Add("x-apikey", "YOUR_API_KEY");
                var parameters = new System.Collections.Specialized.NameValueCollection();
                parameters.Add("xpost", "0");
                parameters.Add("file", file.File);
                parameters.Add("title", file.Title);
                parameters.Add("description", file.Description);
                parameters.Add("filename", file.Filename);
                parameters.Add("filetype", file.Filetype);

                // Sends the values form-url-encoded as a POST and reads the reply as UTF-8 JSON.
                var response = wc.UploadValues(url, "POST", parameters);
                var responseString = Encoding.UTF8.GetString(response);

                var result = JsonConvert.DeserializeObject<MediaUploadResponse>(responseString);
                // Only Errorcode 1000, the Succes code, counts as success; a null reply or any
                // other code throws a plain Exception with no message.
                if (result != null && result.Errorcode == "1000")
                {
                }
                else
                {
                    throw new Exception();
                }
            }
        }

        public ItemResponse<Config> Init(string clubcode)
        {
            var result = new ItemResponse<Config>();
            // An empty or null club code leaves _clubcode unchanged and returns a response whose
            // Errorcode 0 reads as Onbekend.
            if (!string.IsNullOrEmpty(clubcode))
            {
                _clubcode = clubcode;

                    // Login is not required here, so this lookup cannot send GetAPIList back into
                    // Init and recurse.
                    var configresult = GetAPIList<Config>("initialisatie/" + _clubcode, "", false);
                    result.Errorcode = configresult.Errorcode;
                    result.Message = configresult.Message;
                    if (configresult.ResultCode == ResultCode.Succes)
                    {
                        if (configresult.List.Count > 0)
                        {
                            // Only the first config in the list is used, and the club code is
                            // stored on it as Code.
                            _config = configresult.List[0];
                            _config.Code = clubcode;
                            SessionId = _config.PHPSESSID;
                            if (_config.Appsponsors != null)
                            {
                                foreach (var sponsor in _config.Appsponsors)
                                {
                                    // Looks up the previously saved sponsor with the same banner
                                    // so its image carries over; this has to happen before
                                    // ClearSponsors removes the saved entries.
                                    var currentSponsor = DataManager.GetSponsor(sponsor.Banner);
                                    if (currentSponsor != null)
                                    {
                                        if (!String.IsNullOrEmpty(currentSponsor.Banner))
                                        {
                                            sponsor.Image = currentSponsor.Image;
                                        }
                                    }
                                }
                                DataManager.ClearSponsors();
                                DataManager.SaveSponsors(_config.Appsponsors);
                            }
                            // Item stays unset when the call failed or returned no configs, while
                            // Errorcode and Message are still copied from the reply.
                            result.Item = _config;
                        }
                    }
            }
            return result;
        }

        public ItemResponse<T> GetAPIItem<T>(string resource, bool loginrequired = true)
        {
            var result = new ItemResponse<T>();
            result.Errorcode = "0";
            result.Item = default(T);

            // Uses the club code stored by the last Init; before any Init that code is null and
            // Init does nothing, so the request goes out without a session.
            if (loginrequired && string.IsNullOrEmpty(SessionId))
            {
                Init(_clubcode);
            }
            try
            {
                var response = _restClient.Execute<ItemResponse<T>>(_baseUrl, HttpMethod.Get,
                                                           resource + GetSecurityInfo(resource),
                                                           null);

                // Only a session that was sent is renewed; without one the reply is returned as is.
                if (response.Data.ResultCode == ResultCode.SessieVerlopen && !string.IsNullOrEmpty(SessionId))
                {
                    SessionId = "";
                    // Retried with the default login requirement, so the now empty session makes
                    // the retry call Init for a new one.
                    return GetAPIItem<T>(resource);
                }
                return response.Data;
            }
            catch
            {
                // Any exception, including a missing reply body, returns Errorcode 0, which
                // ResultCode reports as Onbekend.
                return result;
            }
        }

        public T GetAPIRecord<T>(string resource)
        {
            var result = GetAPIList<T>(resource);
            // Uses the single-string GetAPIList overload, so the base URL applies with no extra
            // parameters and with login required; an empty list gives default(T).
            return result.List.Count>0 ? result.List.FirstOrDefault() : default(T); 
        }

        public ListResponse<T> GetAPIList<T>(string url, string resource, string parameters, bool loginrequired = true)
        {
            var result = new ListResponse<T>();
            result.Errorcode = "0";
            result.List = new List<T>();

            if (loginrequired && string.IsNullOrEmpty(SessionId))
            {
                Init(_clubcode);
            }
            try
            {
                // parameters goes after the security query string, so it must begin with & to add
                // fields, and it is not covered by the hash.
                var response = _restClient.Execute<ListResponse<T>>(url, HttpMethod.Get,
                                                                    resource + GetSecurityInfo(resource) + parameters,
                                                                    null);

                // Only a session that was sent is renewed; without one the reply is returned as is.
                if (response.Data.ResultCode == ResultCode.SessieVerlopen && !string.IsNullOrEmpty(SessionId))
                {
                    SessionId = "";
                    return GetAPIList<T>(url, resource, parameters, loginrequired);
                }
                else if (response.Data.ResultCode == ResultCode.GeenData)
                {
                    response.Data.List = new List<T>();
                }

                return response.Data ?? new ListResponse<T>();
            }
            catch
            {
                // Failures give an empty list with Errorcode 0, read as Onbekend, so callers can
                // iterate without a null check.
                return new ListResponse<T>();
            }
        }

        public ListResponse<T> GetAPIList<T>(string resource, string parameters, bool loginrequired = true)
        {
            return GetAPIList<T>(_baseUrl, resource, parameters, loginrequired);
        }

        public ListResponse<T> GetAPIList<T>(bool loginrequired = true)
        {
            // The resource name comes from the lower-cased type name, so Match maps to
            // wedstrijden; a type that is not in ApiCalls throws KeyNotFoundException.
            var resource = ApiCalls[typeof (T).Name.ToLower()];
            return GetAPIList<T>(resource, "", loginrequired);
        }


        public ListResponse<T> GetAPIList<T>(string source)
        {
            return GetAPIList<T>(_baseUrl, source, "");
        }

        private static readonly Dictionary<string, string> ApiCalls = new Dictionary<string, string> 
        {
            { "team", "teams" },
            { "match", "wedstrijden" },
            {"competitie", "competities" },
            {"dwsclub", "proefabbo" },
            {"dwsprofcompetitie", "competitions/all/getallCompetitionList"}
        };

        public class MediaUploadResponse
        {
            public string Errorcode { get; set; }
            public string Message { get; set; }
            public string Id { get; set; }
        }

        private string GetSecurityInfo(string resource)
        {
            // For SessionId abc this gives ?PHPSESSID=abc&hash= followed by the 32-digit hash and
            // then &source=clubapp.
            return "?PHPSESSID=" + SessionId + "&hash=" + Md5Hash(resource, SessionId) + "&source=clubapp";
        }

        private static string Md5Hash(string path, string sessionid)
        {
            var md5 = MD5.Create();
            // The hashed text is a fixed prefix followed by the path and the session id separated
            // by #; Encoding.Default makes the bytes depend on the platform's default encoding for
            // non-ASCII paths.
            var bytes = md5.ComputeHash(Encoding.Default.GetBytes("YOUR_HASH_SALT#/" + path + '#' + sessionid));
            var sb = new StringBuilder();
            for (var i = 0; i < bytes.Length; i++)
            {
                // Two lowercase hex digits per byte give a 32-character string for the 16-byte MD5
                // digest.
                sb.AppendFormat("{0:x2}", bytes[i]);
            }
            return sb.ToString();
        }

        public class ItemResponse<T>
        {
            public string Errorcode { get; set; }
            public string Message { get; set; }


            /// <summary>
            /// The item is read from the reply's List field, the same field ListResponse uses for
            /// its list.
            /// </summary>
            [JsonProperty(PropertyName = "List")]
            public T Item { get; set; }

            public ResultCode ResultCode
            {
                get
                {
                    ResultCode resultcode;
                    // Parses Errorcode as an enum name or number: 1000 gives Succes, 9995
                    // (GeenData) is folded into Succes, and null or non-numeric text gives
                    // Onbekend; a number outside the enum parses to that raw value.
                    if (Enum.TryParse(Errorcode, out resultcode))
                    {
                        if (resultcode == ResultCode.GeenData)
                        {
                            resultcode = ResultCode.Succes;
                        }
                        return resultcode;
                    }
                    return ResultCode.Onbekend;
                }
            }

            public ItemResponse()
            {
                Errorcode = "0";
                Message = "";
                Item = default(T);
            }
        }

        public class ListResponse<T>
        {
            public string Errorcode { get; set; }
            public string Message { get; set; }
            public List<T> List { get; set; }


            public ResultCode ResultCode
            {
                get
                {
                    ResultCode resultcode;
                    // Same mapping as ItemResponse.ResultCode, so GeenData also reads as Succes
                    // here.
                    if (Enum.TryParse(Errorcode, out resultcode))
                    {
                        if (resultcode == ResultCode.GeenData)
                        {
                            resultcode = ResultCode.Succes;
                        }
                        return resultcode;
                    }
                    return ResultCode.Onbekend;
                }
            }

            public ListResponse()
            {
                Errorcode = "0";
                Message = "";
                List = new List<T>();
            }
        }

        public enum ResultCode
        {
            Succes = 1000,
            SessieVerlopen = 9996,
            GeenData = 9995,
            GeenAbonnement = 9986,
            Onbekend = 0
        }
    }
}
