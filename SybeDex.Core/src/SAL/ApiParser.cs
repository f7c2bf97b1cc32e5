/*
 * Fetches lists of entities over HTTP with RestSharp and replaces the matching local database
 * table with them. UpdateTable asks UpdateManager whether type T is due for a refresh, then builds
 * a query from T's lowercased type name plus an optional id. It sends that query as a GET through
 * one shared RestClient that carries a default header. The response is deserialized into
 * ListResponse, and its Errorcode decides whether the table is cleared and refilled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using RestSharp;
using System.Threading.Tasks;
using SybeDex.BL;
using SybeDex.BL.Contracts;
using SybeDex.BL.Managers;
using SybeDex.DL;

namespace SybeDex.SAL
{
	public class ApiParser
	{
		/// <summary>
		/// Shape the endpoint's JSON is deserialized into: an error code, a message and the item
		/// list. All three start null.
		/// </summary>
		public class ListResponse<T>
		{
            private string _errorcode;
            private string _message;
            private List<T> _list;

            public ListResponse()
            {
            }

            public string Errorcode
			{
				get
				{
					return _errorcode;
				}

				set
				{
					_errorcode = value;
				}
			}

			public string Message
			{
				get
				{
					return _message;
				}

				set
				{
					_message = value;
				}
			}

			public List<T> List
			{
				get
				{
					return _list;
				}

				set
				{
					_list = value;
				}
			}
		}

		private readonly string _baseUrl = "http://clubapp.example/GetData.aspx";
		private readonly RestSharp.RestClient _restClient;
		private static readonly ApiParser _instance = new ApiParser();

		public ApiParser()
		{
			_baseUrl = @"http://clubapp.example/GetData.aspx";
			_restClient = new RestSharp.RestClient(_baseUrl);
			_restClient.AddDefaultHeader("x-apikey", "YOUR-API-KEY");
		}

		public static ApiParser Default
		{
			get
			{
				return _instance;
			}
		}

		public async Task<bool> UpdateTable<T>() where T : IBusinessEntity, new()
		{
			return await this.UpdateTable<T>("");
		}

		public async Task<bool> UpdateTable<T>(string id) where T : IBusinessEntity, new()
		{
			return await this.UpdateAPIData<T>(id);
		}

		private async Task<T> getAPIRecord<T>(string resource)
		{
			return await getAPIRecord<T>(resource, "");
		}

		/// <summary>
		/// Returns the first fetched item, or default(T) when the list is empty.
		/// </summary>
		private async Task<T> getAPIRecord<T>(string resource, string parameters)
		{
			var response = await getAPIData<T>(resource, parameters);
			if (response.List.Count > 0)
				return response.List[0];
			return default(T);
		}

		private async Task<ListResponse<T>> getAPIData<T>(string resource)
		{
			return await getAPIData<T>(resource, "");
		}

		private async Task<ListResponse<T>> getAPIData<T>(string resource, string parameters)
		{
			Debug.WriteLine(_baseUrl + resource + parameters);
            var request = new RestRequest(resource + parameters);
            // A transport failure shows up as ErrorException and is rethrown wrapped. Otherwise
            // the deserialized body in Data is returned as it is.
            var response = await _restClient.ExecuteGetTaskAsync<ListResponse<T>>(request);
            if( response.ErrorException != null )
                throw new Exception("ApiParser - ", response.ErrorException);
            return response.Data;
		}

		private async Task<bool> UpdateAPIData<T>(string id) where T : IBusinessEntity, new()
		{
			var type = typeof(T);

			var update = UpdateManager.GetUpdateYesNo<T>();
			Debug.WriteLine(type.ToString() + " UPDATE " + update);

			// When no update is due, nothing is fetched and false is returned.
			if (update == true)
			{
				if (!string.IsNullOrEmpty(id))
					id = @"&id=" + id;

				// Example: T = MediaFile with id "5" gives "?t=api_mediafile&id=5", while an empty
				// id gives just "?t=api_mediafile".
				var resource = @"?t=api_" + type.Name.ToLower() + id;
				var result = await getAPIData<T>(resource);
				// Only these two codes replace local data. The table is cleared first, so
				// afterwards it holds exactly the fetched list. Any other code keeps the old rows.
				if (result.Errorcode == "1000" || result.Errorcode == "1010")
				{
				    Database.ClearTable<T>();
					Database.SaveItems(result.List);
				}
			}
			// Reports whether an update was due, not whether data was actually replaced.
			return update;
		}
	}
}
