// Replacement for the free chest's time server: answers every HTTP GET with the current Unix time in seconds, as plain text, on 127.0.0.1.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public static class TimeServer
{
    static TcpListener listener;

    // Starts listening on 127.0.0.1; port 0 picks a free one. Returns the port.
    public static int Start(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        _ = Accept(listener);
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    public static void Stop()
    {
        listener?.Stop();
        listener = null;
    }

    static async Task Accept(TcpListener server)
    {
        try
        {
            while (true)
                _ = Answer(await server.AcceptTcpClientAsync());
        }
        catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
        {
        }
    }

    static async Task Answer(TcpClient client)
    {
        using (client)
        {
            var stream = client.GetStream();
            var request = new StringBuilder();
            var buffer = new byte[1024];
            int read;
            while (!request.ToString().Contains("\r\n\r\n") && (read = await stream.ReadAsync(buffer)) > 0)
                request.Append(Encoding.ASCII.GetString(buffer, 0, read));
            var body = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            var response = "HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body;
            await stream.WriteAsync(Encoding.ASCII.GetBytes(response));
        }
    }

    // Usage: TimeServer [port]  (default 8080); runs until the process is ended.
    static void Main(string[] args)
    {
        var port = Start(args.Length > 0 ? int.Parse(args[0]) : 8080);
        Console.WriteLine("Time server on http://127.0.0.1:" + port + "/");
        Thread.Sleep(Timeout.Infinite);
    }
}
