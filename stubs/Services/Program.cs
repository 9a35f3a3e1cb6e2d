// Stand-in for the game's online services: serves ServicesHandler over HTTP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;

public static class Program
{
    // dotnet run --project stubs/Services [-- --port N --data FILE]
    public static int Main(string[] args)
    {
        int port = 8765;
        string data = "services-data.json";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--data") data = args[i + 1];
            else { Console.Error.WriteLine("usage: Services [--port N] [--data FILE]"); return 2; }
        }

        var handler = new ServicesHandler(Path.GetFullPath(data), ServicesHandler.KeyFromSetting());
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("Services listening on http://127.0.0.1:" + port + "/ (data " + Path.GetFullPath(data) + ")");

        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            try
            {
                var fields = new Dictionary<string, string>();
                Add(fields, context.Request.Url.Query.TrimStart('?'));
                if (context.Request.HasEntityBody)
                    using (var reader = new StreamReader(context.Request.InputStream, context.Request.ContentEncoding))
                        Add(fields, reader.ReadToEnd());

                ServiceResponse response = handler.Handle(context.Request.Url.AbsolutePath, fields);
                context.Response.StatusCode = response.Status;
                context.Response.ContentType = response.ContentType;
                context.Response.ContentLength64 = response.Body.Length;
                context.Response.OutputStream.Write(response.Body, 0, response.Body.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("request failed: " + e.Message);
            }
            finally
            {
                context.Response.Close();
            }
        }
    }

    // Fields of a url-encoded query or form body; later ones win.
    static void Add(Dictionary<string, string> fields, string encoded)
    {
        var parsed = HttpUtility.ParseQueryString(encoded);
        foreach (string name in parsed.AllKeys)
            if (name != null) fields[name] = parsed[name];
    }
}
