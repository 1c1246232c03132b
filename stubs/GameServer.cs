// Stand-in for the game's server (cloud save and leaderboard), on 127.0.0.1: keeps in memory what players post
// (an id and named values) and answers, for a key, every player's id and value, a line each.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace GameServer;

public static class Server
{
    static Dictionary<string, Dictionary<string, string>> players = new();

    // Starts on a free loopback port and gives its address.
    public static string Start()
    {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        var address = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
        free.Stop();
        var http = new HttpListener();
        http.Prefixes.Add(address);
        http.Start();
        Task.Run(() =>
        {
            while (true)
                Answer(http.GetContext());
        });
        return address;
    }

    static void Answer(HttpListenerContext c)
    {
        var post = c.Request.HttpMethod == "POST";
        var q = post ? HttpUtility.ParseQueryString(new StreamReader(c.Request.InputStream).ReadToEnd()) : c.Request.QueryString;
        var text = "";
        lock (players)
        {
            if (post)
            {
                if (!players.ContainsKey(q["id"]))
                    players[q["id"]] = new();
                foreach (string key in q)
                    players[q["id"]][key] = q[key];
            }
            else
                text = string.Concat(players.Where(p => p.Value.ContainsKey(q["key"])).Select(p => p.Key + " " + p.Value[q["key"]] + "\n"));
        }
        c.Response.Close(Encoding.UTF8.GetBytes(text), false);
    }
}
