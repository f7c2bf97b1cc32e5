using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace SybeDex.RestClient
{
  /// <summary>
  /// Sends JSON requests with the Accept and Content-Type headers and the api key that it was made with.
  /// </summary>
  public class RestClient
  {
    private readonly string _accept;
    private readonly string _contentType;
    private readonly string _apiKey;
    private readonly DataFormat _requestFormat;
    private readonly DataFormat _responseFormat;

    public RestClient(string accept, string contentType, string apiKey, DataFormat requestFormat, DataFormat responseFormat)
    {
      _accept = accept;
      _contentType = contentType;
      _apiKey = apiKey;
      _requestFormat = requestFormat;
      _responseFormat = responseFormat;
    }

    /// <summary>
    /// The resource, with its query, is added to the base url after a "/"; Data is the body read as T.
    /// </summary>
    public RestResponse<T> Execute<T>(string baseUrl, HttpMethod method, string resource, object body)
    {
      var request = (HttpWebRequest)WebRequest.Create(baseUrl + "/" + resource);
      request.Method = method.ToString().ToUpper();
      request.Accept = _accept;
      request.ContentType = _contentType;
      request.Headers.Add("x-apikey", _apiKey);
      if (body != null && _requestFormat == DataFormat.Json)
      {
        byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
        using (Stream stream = request.GetRequestStream())
        {
          stream.Write(data, 0, data.Length);
        }
      }

      var response = new RestResponse<T>();
      response.Execute(request, _responseFormat);
      response.Data = JsonConvert.DeserializeObject<T>(response.StringData);
      return response;
    }
  }

  public class RestResponse<T> : RestResponse
  {
    public T Data { get; set; }
  }
}
