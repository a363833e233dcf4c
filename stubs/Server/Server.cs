// Stand-in for the studio's web servers and a replacement of MailChimp's list API.
// The game's HTTP clients reach it as their http_proxy target; it is bound to 127.0.0.1 only.
// Usage: dotnet run --project stubs/Server -- PORT DIR
// GET or POST for any host answers the file DIR/<host>/<path>; a POST to .../lists/<id>/members
// on a *.api.mailchimp.com host adds a member to that list (lists live in memory per run).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

public static class Server
{
    static string root;
    static readonly Dictionary<string, HashSet<string>> lists = new Dictionary<string, HashSet<string>>();
    static readonly Regex membersPath = new Regex(@"/lists/([^/]+)/members/?$");
    static readonly Regex emailForm = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s.]+$");

    public static int Main(string[] args)
    {
        if (args.Length != 2 || !int.TryParse(args[0], out int port))
        {
            Console.Error.WriteLine("usage: Server PORT DIR");
            return 2;
        }
        root = Path.GetFullPath(args[1]);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        // Console.Out is synchronized and flushes each write, so each line shows at once.
        Console.WriteLine("Listening on 127.0.0.1:" + port + " serving " + root);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            Task.Run(() => Handle(client));
        }
    }

    static void Handle(TcpClient client)
    {
        using (client)
        {
            try
            {
                Stream stream = client.GetStream();
                string[] request = ReadLine(stream)?.Split(' ');
                if (request == null || request.Length != 3)
                {
                    Respond(stream, 400, "text/plain", "Bad request\n");
                    return;
                }
                string method = request[0];
                string target = request[1];
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                string line;
                while (!string.IsNullOrEmpty(line = ReadLine(stream)))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0)
                    {
                        headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                }
                byte[] body = new byte[headers.TryGetValue("Content-Length", out string length) ? int.Parse(length, CultureInfo.InvariantCulture) : 0];
                stream.ReadExactly(body, 0, body.Length);
                int status = Answer(stream, method, target, headers, body, out string url);
                Console.WriteLine(method + " " + url + " -> " + status);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("connection dropped: " + e.Message);
            }
        }
    }

    static int Answer(Stream stream, string method, string target, Dictionary<string, string> headers, byte[] body, out string url)
    {
        string host;
        string path;
        url = target;
        if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            if (!Uri.TryCreate(target, UriKind.Absolute, out Uri uri))
            {
                return Respond(stream, 400, "text/plain", "Bad request\n");
            }
            host = uri.Host;
            path = uri.AbsolutePath;
        }
        else
        {
            headers.TryGetValue("Host", out host);
            host = (host ?? "").Split(':')[0];
            if (target.StartsWith("/"))
            {
                url = "http://" + host + target;
            }
            int query = target.IndexOf('?');
            path = query < 0 ? target : target.Substring(0, query);
        }
        host = host.ToLowerInvariant();
        if (method != "GET" && method != "POST")
        {
            return Respond(stream, 405, "text/plain", "Method not allowed\n");
        }
        Match members = membersPath.Match(path);
        if (method == "POST" && members.Success && host.EndsWith(".api.mailchimp.com"))
        {
            return AddMember(stream, Uri.UnescapeDataString(members.Groups[1].Value), headers, body);
        }
        string file = FileFor(host, Uri.UnescapeDataString(path));
        if (file == null || !File.Exists(file))
        {
            return Respond(stream, 404, "text/plain", "Not found\n");
        }
        return Respond(stream, 200, ContentType(file), File.ReadAllBytes(file));
    }

    static string FileFor(string host, string path)
    {
        if (host.Length == 0 || host.Contains('/') || host.Contains('\\') || host == "." || host == "..")
        {
            return null;
        }
        foreach (string segment in path.Split('/', '\\'))
        {
            if (segment == "..")
            {
                return null;
            }
        }
        if (path.Length == 0 || path.EndsWith("/"))
        {
            path += "index.html";
        }
        string full = Path.GetFullPath(Path.Combine(root, host, path.TrimStart('/')));
        return full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal) ? full : null;
    }

    static int AddMember(Stream stream, string listId, Dictionary<string, string> headers, byte[] body)
    {
        // Only the header's presence is checked, so any key passes; Mailchimp answers 401 to a key
        // it does not accept.
        if (!headers.ContainsKey("Authorization"))
        {
            return Respond(stream, 401, "application/json", Problem("API Key Missing", 401, null));
        }
        string email;
        string status;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(body))
            {
                JsonElement e;
                email = doc.RootElement.TryGetProperty("email_address", out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : null;
                status = doc.RootElement.TryGetProperty("status", out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : null;
            }
        }
        catch (Exception e) when (e is JsonException || e is InvalidOperationException)
        {
            return Respond(stream, 400, "application/json", Problem("Invalid Resource", 400, "The resource submitted could not be validated: the body is not JSON."));
        }
        if (email == null || !emailForm.IsMatch(email))
        {
            return Respond(stream, 400, "application/json", Problem("Invalid Resource", 400, "Please provide a valid email address."));
        }
        // Any non-empty status is accepted and echoed back; Mailchimp accepts only its fixed set
        // of member statuses (subscribed, unsubscribed, cleaned, pending, transactional) and
        // rejects others with 400.
        if (string.IsNullOrEmpty(status))
        {
            return Respond(stream, 400, "application/json", Problem("Invalid Resource", 400, "The resource submitted could not be validated: status is missing."));
        }
        lock (lists)
        {
            // Any list id is accepted and its list is made on first use; Mailchimp answers 404 for
            // a list id that does not exist.
            if (!lists.TryGetValue(listId, out HashSet<string> list))
            {
                lists[listId] = list = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            }
            if (!list.Add(email))
            {
                return Respond(stream, 400, "application/json", Problem("Member Exists", 400, email + " is already a list member."));
            }
        }
        string id = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(email.ToLowerInvariant())));
        // The answer carries only these four fields; Mailchimp's member record has many more, such
        // as timestamps and merge fields.
        var member = new Dictionary<string, string> { { "id", id }, { "email_address", email }, { "status", status }, { "list_id", listId } };
        return Respond(stream, 200, "application/json", JsonSerializer.Serialize(member));
    }

    static string Problem(string title, int status, string detail)
    {
        var problem = new Dictionary<string, object> { { "title", title }, { "status", status } };
        if (detail != null)
        {
            problem["detail"] = detail;
        }
        return JsonSerializer.Serialize(problem);
    }

    static string ContentType(string file)
    {
        switch (Path.GetExtension(file).ToLowerInvariant())
        {
            case ".png": return "image/png";
            case ".jpg": case ".jpeg": return "image/jpeg";
            case ".json": return "application/json";
            case ".xml": return "application/xml";
            case ".txt": return "text/plain";
            default: return "application/octet-stream";
        }
    }

    static int Respond(Stream stream, int status, string contentType, string body)
    {
        return Respond(stream, status, contentType, Encoding.UTF8.GetBytes(body));
    }

    static int Respond(Stream stream, int status, string contentType, byte[] body)
    {
        string reason = status switch { 200 => "OK", 400 => "Bad Request", 401 => "Unauthorized", 404 => "Not Found", _ => "Method Not Allowed" };
        string head = "HTTP/1.1 " + status + " " + reason + "\r\nContent-Type: " + contentType + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
        byte[] headBytes = Encoding.ASCII.GetBytes(head);
        stream.Write(headBytes, 0, headBytes.Length);
        stream.Write(body, 0, body.Length);
        stream.Flush();
        return status;
    }

    // Reads one line ending in LF (CR dropped) byte by byte; null at end of stream.
    static string ReadLine(Stream stream)
    {
        var bytes = new List<byte>();
        int b;
        while ((b = stream.ReadByte()) != -1 && b != '\n')
        {
            bytes.Add((byte)b);
        }
        if (b == -1 && bytes.Count == 0)
        {
            return null;
        }
        return Encoding.ASCII.GetString(bytes.ToArray()).TrimEnd('\r');
    }
}
