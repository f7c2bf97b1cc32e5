// A replacement for the servers the app calls: a loopback HTTP proxy endpoint that answers every host itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Mono.Security.X509;
using Mono.Security.X509.Extensions;

namespace SybeDex.Server;

public class Request
{
    public string Method, Host, Path;
    public Dictionary<string, string> Query = new Dictionary<string, string>();
    public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    public byte[] Body = new byte[0];

    public string Arg(string name) { string v; return Query.TryGetValue(name, out v) ? v : null; }

    /// <summary>Reads "a=1&amp;b=2" (a query or a form body), '+' being a space.</summary>
    public static Dictionary<string, string> ParseForm(string text)
    {
        var result = new Dictionary<string, string>();
        foreach (var pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
        {
            var kv = pair.Split(new[] { '=' }, 2);
            result[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length < 2 ? "" : Uri.UnescapeDataString(kv[1].Replace('+', ' '));
        }
        return result;
    }
}

public class Response
{
    public int Status = 200;
    public string ContentType;
    public byte[] Body;

    public static Response Text(string text, string type = "text/plain; charset=utf-8", int status = 200)
    {
        return new Response { Status = status, ContentType = type, Body = Encoding.UTF8.GetBytes(text) };
    }

    public static Response NotFound() { return Text("not found", status: 404); }
}

public static class Program
{
    public static string DataDir, UploadDir;
    static X509Certificate2 _certificate;

    public static int Main(string[] args)
    {
        int port = 8080;
        string certFile = null;
        for (int i = 0; i < args.Length; i += 2)
        {
            string value = i + 1 < args.Length ? args[i + 1] : null;
            if (value != null && args[i] == "--port") port = int.Parse(value);
            else if (value != null && args[i] == "--data") DataDir = Path.GetFullPath(value);
            else if (value != null && args[i] == "--cert") certFile = value;
            else if (value != null && args[i] == "--uploads") UploadDir = Path.GetFullPath(value);
            else
            {
                Console.Error.WriteLine("usage: mono Server.exe [--port N (0: any free one)] [--data DIR] [--cert FILE] [--uploads DIR]");
                return 2;
            }
        }
        DataDir = DataDir ?? FindDataDir();
        if (DataDir == null || !File.Exists(Path.Combine(DataDir, "clubs.json")))
        {
            Console.Error.WriteLine("no data folder found (give --data DIR)");
            return 1;
        }
        UploadDir = UploadDir ?? Path.Combine(Path.GetTempPath(), "sybedex-server-uploads");
        Directory.CreateDirectory(UploadDir);
        _certificate = MakeCertificate(certFile);

        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("Listening on http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + " (data " + DataDir + ")");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    /// <summary>stubs/Server/data, looked for upwards from the program's folder and from the current one.</summary>
    static string FindDataDir()
    {
        foreach (var start in new[] { AppDomain.CurrentDomain.BaseDirectory, Directory.GetCurrentDirectory() })
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                foreach (var candidate in new[] { Path.Combine(dir.FullName, "stubs", "Server", "data"), Path.Combine(dir.FullName, "data") })
                    if (File.Exists(Path.Combine(candidate, "clubs.json")))
                        return candidate;
        return null;
    }

    /// <summary>A self-signed certificate made at each start for the HTTPS hosts; its public part (PEM) goes to certFile.</summary>
    static X509Certificate2 MakeCertificate(string certFile)
    {
        var key = new RSACryptoServiceProvider(2048);
        var builder = new X509CertificateBuilder(3)
        {
            SerialNumber = Guid.NewGuid().ToByteArray(),
            IssuerName = "CN=SybeDex replacement servers",
            SubjectName = "CN=SybeDex replacement servers",
            NotBefore = DateTime.UtcNow.AddDays(-1),
            NotAfter = DateTime.UtcNow.AddYears(2),
            SubjectPublicKey = key,
            Hash = "SHA256"
        };
        builder.Extensions.Add(new SubjectAltNameExtension(null, Routes.SecureHosts, null, null));
        byte[] raw = builder.Sign(key);
        if (certFile != null)
            File.WriteAllText(certFile, "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(raw, Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----\n");
        var p12 = new PKCS12 { Password = "local" };
        p12.AddCertificate(new Mono.Security.X509.X509Certificate(raw));
        p12.AddPkcs8ShroudedKeyBag(key);
        return new X509Certificate2(p12.GetBytes(), "local");
    }

    /// <summary>One connection: requests one after another while it is kept alive; CONNECT turns it into TLS.</summary>
    static void Serve(TcpClient client)
    {
        try
        {
            using (client)
            {
                Stream stream = client.GetStream();
                string tunnelHost = null;
                for (var request = Read(stream, tunnelHost); request != null; request = Read(stream, tunnelHost))
                {
                    if (request.Method == "CONNECT")
                    {
                        tunnelHost = request.Path.Split(':')[0].ToLowerInvariant();
                        if (Array.IndexOf(Routes.SecureHosts, tunnelHost) < 0)
                        {
                            Write(stream, Response.Text("unknown host", status: 502), false);
                            return;
                        }
                        WriteRaw(stream, "HTTP/1.1 200 Connection established\r\n\r\n");
                        var ssl = new SslStream(stream, false);
                        // The certificate presented here is self-signed and made at start, unlike
                        // the real maps.googleapis.com and google.com, whose certificates chain to
                        // public authorities, so a client accepts this handshake only if it trusts
                        // the PEM written through --cert.
                        ssl.AuthenticateAsServer(_certificate, false, SslProtocols.Tls12, false);
                        stream = ssl;
                        continue;
                    }
                    Response response;
                    try
                    {
                        response = Routes.Handle(request);
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine(ex);
                        response = Response.Text("server error: " + ex.Message, status: 500);
                    }
                    Console.WriteLine(request.Method + " " + request.Host + request.Path + " -> " + response.Status);
                    string connection;
                    bool keepAlive = !(request.Headers.TryGetValue("Connection", out connection) || request.Headers.TryGetValue("Proxy-Connection", out connection))
                        || !connection.Equals("close", StringComparison.OrdinalIgnoreCase);
                    Write(stream, response, keepAlive);
                    if (!keepAlive)
                        return;
                }
            }
        }
        catch (Exception ex) when (ex is IOException || ex is SocketException || ex is AuthenticationException)
        {
            // The client went away or gave up on the handshake.
        }
    }

    static string ReadLine(Stream stream)
    {
        var line = new List<byte>();
        for (int b = stream.ReadByte(); b != '\n'; b = stream.ReadByte())
        {
            if (b < 0)
                return line.Count == 0 ? null : throw new IOException("cut short");
            if (line.Count > 65536)
                throw new IOException("line too long");
            line.Add((byte)b);
        }
        return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
    }

    /// <summary>A request: its line (absolute form through a proxy, origin form inside a tunnel), headers and Content-Length body.</summary>
    static Request Read(Stream stream, string tunnelHost)
    {
        string first = ReadLine(stream);
        while (first == "")
            first = ReadLine(stream);
        var parts = first?.Split(' ');
        if (parts == null || parts.Length < 3)
            return null;
        var request = new Request { Method = parts[0].ToUpperInvariant() };
        for (string line = ReadLine(stream); !string.IsNullOrEmpty(line); line = ReadLine(stream))
        {
            int colon = line.IndexOf(':');
            if (colon > 0)
                request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
        }
        string target = parts[1], value;
        if (request.Method == "CONNECT")
        {
            request.Path = target;
            return request;
        }
        if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            var uri = new Uri(target);
            request.Host = uri.Host;
            target = uri.PathAndQuery;
        }
        else
            request.Host = tunnelHost ?? (request.Headers.TryGetValue("Host", out value) ? value.Split(':')[0] : "");
        request.Host = request.Host.ToLowerInvariant();
        int q = target.IndexOf('?');
        request.Path = Uri.UnescapeDataString(q < 0 ? target : target.Substring(0, q));
        if (q >= 0)
            request.Query = Request.ParseForm(target.Substring(q + 1));

        if (request.Headers.TryGetValue("Expect", out value) && value.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
            WriteRaw(stream, "HTTP/1.1 100 Continue\r\n\r\n");
        int length;
        if (request.Headers.TryGetValue("Content-Length", out value) && int.TryParse(value, out length) && length > 0)
        {
            request.Body = new byte[length];
            for (int read = 0, n; read < length; read += n)
                if ((n = stream.Read(request.Body, read, length - read)) <= 0)
                    throw new IOException("body cut short");
        }
        return request;
    }

    static void WriteRaw(Stream stream, string text)
    {
        var bytes = Encoding.ASCII.GetBytes(text);
        stream.Write(bytes, 0, bytes.Length);
        stream.Flush();
    }

    static void Write(Stream stream, Response response, bool keepAlive)
    {
        WriteRaw(stream, "HTTP/1.1 " + response.Status + (response.Status == 200 ? " OK" : response.Status == 404 ? " Not Found" : " Error") +
            "\r\nContent-Type: " + response.ContentType + "\r\nContent-Length: " + response.Body.Length +
            "\r\nConnection: " + (keepAlive ? "keep-alive" : "close") + "\r\n\r\n");
        stream.Write(response.Body, 0, response.Body.Length);
        stream.Flush();
    }
}
