/*
 * Sends an HttpWebRequest and keeps the response body as a UTF-8 string, with the HttpWebResponse
 * held privately. Responses with HTTP error statuses are read the same way as successes, while
 * other failures propagate. FromByteArray fills the same string from bytes that were already
 * received.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace SybeDex.RestClient
{
  public class RestResponse
  {
    private HttpWebResponse Response { get; set; }

    public string StringData { get; set; }

    public RestResponse FromByteArray(byte[] data, DataFormat responseFormat)
    {
      StringData = System.Text.Encoding.UTF8.GetString(data);
      Debug.WriteLine("RESPONSE=" + StringData);
      return this;
    }

    public RestResponse Execute(HttpWebRequest request, DataFormat responseFormat)
    {
      try
      {
        WebResponse response = request.GetResponse();
        Response = (HttpWebResponse)response;
        using (Stream stream = response.GetResponseStream())
        {
          StringData = stream.GetUTF8ResponseString();
        }
      }
      catch (WebException ex)
      {
        // Only a protocol error carries a server response to read; any other status is rethrown
        // with its original stack.
        if (ex.Status != WebExceptionStatus.ProtocolError)
          throw;
        HttpWebResponse errorResponse = (HttpWebResponse)ex.Response;
        using (Stream stream = errorResponse.GetResponseStream())
        {
          Response = errorResponse;
          StringData = stream.GetUTF8ResponseString();
        }
      }
      catch (Exception ex)
      {
        // Non-web failures are rewrapped with whatever body text was read, which may be null.
        throw new Exception(ex.Message + " EXTRA : " + StringData);
      }
      return this;
    }
  }
}
