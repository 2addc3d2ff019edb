// Stand-in for the game's servers, on 127.0.0.1 only. The center service (HTTP, port 8003) prints
// each request line and answers every request, whatever its path, with servers.json (the game's
// URL reaches it through http_proxy=http://127.0.0.1:8003, so the target is an absolute URL). The
// game server (TCP, port 8004) accepts the game's connections and prints each frame received
// (4-byte big-endian length, then UTF-8 "name\nJSON body") as one line. It keeps no state: it
// answers the profile and rank requests with profile.json and ranks.json, a buy request with
// UnlockSuccess and a use request with UseSuccess (each carrying the request's body), in the
// same frame format.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

byte[] serverList = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "servers.json"));
var center = new TcpListener(IPAddress.Loopback, 8003);
var game = new TcpListener(IPAddress.Loopback, 8004);
center.Start();
game.Start();
Console.WriteLine("center service on 127.0.0.1:8003, game server on 127.0.0.1:8004");

new Thread(() =>
{
    while (true)
    {
        TcpClient client = game.AcceptTcpClient();
        new Thread(() => ReadFrames(client)).Start();
    }
}) { IsBackground = true }.Start();

while (true)
{
    using (TcpClient client = center.AcceptTcpClient())
    using (NetworkStream stream = client.GetStream())
    {
        var reader = new StreamReader(stream, Encoding.ASCII);
        string line = reader.ReadLine();
        if (line == null)
        {
            continue; // a probe that only checks that the port listens
        }
        Console.WriteLine(line);
        while (!string.IsNullOrEmpty(reader.ReadLine()))
        {
        }
        stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: "
            + serverList.Length + "\r\nConnection: close\r\n\r\n"));
        stream.Write(serverList);
    }
}

static void ReadFrames(TcpClient client)
{
    Console.WriteLine("game connection from " + client.Client.RemoteEndPoint);
    using (client)
    {
        try
        {
            NetworkStream stream = client.GetStream();
            byte[] length = new byte[4];
            while (true)
            {
                stream.ReadExactly(length);
                byte[] frame = new byte[BinaryPrimitives.ReadInt32BigEndian(length)];
                stream.ReadExactly(frame);
                string text = Encoding.UTF8.GetString(frame);
                int newline = text.IndexOf('\n');
                string name = text.Substring(0, newline);
                Console.WriteLine(name + " " + text.Substring(newline + 1));
                string reply = name switch
                {
                    "c2s_player_profile" => "s2c_player_profile\n" + File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "profile.json")),
                    "c2s_rank_svc_team_rank" => "s2c_rank_svc_team_rank\n" + File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ranks.json")),
                    "c2s_aircraft_buy_aircraft" => "UnlockSuccess" + text.Substring(newline),
                    "c2s_aircraft_use_aircraft" => "UseSuccess" + text.Substring(newline),
                    _ => null,
                };
                if (reply != null)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(reply);
                    BinaryPrimitives.WriteInt32BigEndian(length, bytes.Length);
                    stream.Write(length);
                    stream.Write(bytes);
                }
            }
        }
        catch (IOException)
        {
            Console.WriteLine("game connection closed");
        }
    }
}
