// Stands in for the game's more-stories server, which cannot be reached: it serves the
// moregames.json beside it on this machine only, so IAPServerConfig has something to sync from.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// Serves GET /moregames.json on http://127.0.0.1:port/; anything else is 404. The file is read
/// on every request, from the MoreGamesServer folder beside this assembly.
/// </summary>
public static class MoreGamesServer
{
    private static HttpListener listener;

    public static string FilePath
    {
        get
        {
            string dir = Path.GetDirectoryName(typeof(MoreGamesServer).Assembly.Location);
            return Path.Combine(dir, "MoreGamesServer", "moregames.json");
        }
    }

    public static void Start(int port)
    {
        Stop();
        listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        HttpListener current = listener;
        Task.Run(() => Serve(current));
    }

    public static void Stop()
    {
        if (listener == null) return;
        listener.Close();
        listener = null;
    }

    private static async Task Serve(HttpListener current)
    {
        while (current.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await current.GetContextAsync();
            }
            catch (Exception)
            {
                // Stop closed the listener.
                return;
            }
            Answer(context);
        }
    }

    private static void Answer(HttpListenerContext context)
    {
        HttpListenerResponse response = context.Response;
        try
        {
            if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == "/moregames.json")
            {
                byte[] body = File.ReadAllBytes(FilePath);
                response.StatusCode = 200;
                response.ContentType = "application/json";
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
            else
            {
                byte[] body = Encoding.UTF8.GetBytes("Not found");
                response.StatusCode = 404;
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
            response.Close();
        }
        catch (Exception)
        {
            // The client went away or the listener stopped mid-answer.
            response.Abort();
        }
    }
}
