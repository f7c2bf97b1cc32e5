/*
 * Reads a stream to its end into a growing buffer, decodes the bytes as UTF-8, and disposes the
 * stream.
 */
using System;
using System.IO;

namespace SybeDex.RestClient
{
  public static class StreamExtensions
  {
    public static string GetUTF8ResponseString(this Stream responseStream)
    {
      byte[] bytes = new byte[1024];
      int index = 0;
      using (responseStream)
      {
        while (true)
        {
          int count = responseStream.Read(bytes, index, bytes.Length - index);
          if (count == 0)
            break;
          index += count;
          // A full buffer doubles, e.g. 1024 to 2048, so the next Read has room.
          if (index == bytes.Length)
            Array.Resize<byte>(ref bytes, bytes.Length * 2);
        }
        // Trimming to the bytes actually read keeps trailing zeros out of the decoded text.
        Array.Resize<byte>(ref bytes, index);
      }
      return System.Text.Encoding.UTF8.GetString(bytes);
    }
  }
}
