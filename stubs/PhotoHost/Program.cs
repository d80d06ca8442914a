// Stand-in for the picture web host that frmPhoto downloads from, which can't be reached from here.
// Usage: PhotoHost.exe <port> <folder>. It listens on 127.0.0.1 only and answers each GET with the
// bytes of the file <folder>/<path of the URL> (200), or 404 when there is no such file. It takes
// the request as an HTTP proxy receives it, with the absolute URL in the request line, so a program
// reaches it by setting http_proxy=http://127.0.0.1:<port>.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace PhotoHost
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string folder = args[1];
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Serving {0} on 127.0.0.1:{1}", folder, port);
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    try
                    {
                        Answer(client.GetStream(), folder);
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        private static void Answer(NetworkStream stream, string folder)
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            string[] requestLine = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
            }
            byte[] body = new byte[0];
            string status = "404 Not Found";
            if (requestLine.Length == 3 && requestLine[0] == "GET")
            {
                // A relative target (as a server receives it) is read against a placeholder host.
                Uri url = new Uri(new Uri("http://localhost"), requestLine[1]);
                string file = Path.Combine(folder, Uri.UnescapeDataString(url.AbsolutePath).TrimStart('/'));
                if (File.Exists(file))
                {
                    body = File.ReadAllBytes(file);
                    status = "200 OK";
                }
            }
            Console.WriteLine("{0} {1}", string.Join(" ", requestLine), status);
            byte[] head = Encoding.ASCII.GetBytes(string.Format(
                "HTTP/1.1 {0}\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n", status, body.Length));
            stream.Write(head, 0, head.Length);
            stream.Write(body, 0, body.Length);
        }
    }
}
