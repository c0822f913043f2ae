// Plain stand-in for the video decoder's telnet console. It listens on 127.0.0.1 at the port given
// as its argument, asks each connection for a login and a password (it checks neither), shows a
// banner with "CLI", then prints each line it receives and answers with a ">" prompt.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();
while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    _ = Task.Run(() => Serve(client.GetStream()));
}

static void Serve(NetworkStream stream)
{
    using (stream)
    {
        Send(stream, "login:");
        ReadLine(stream);
        Send(stream, "Password:");
        ReadLine(stream);
        Send(stream, "\r\nDecoder CLI\r\n>");
        string line;
        while ((line = ReadLine(stream)) != null)
        {
            Console.WriteLine(line);
            Send(stream, ">");
        }
    }
}

static void Send(NetworkStream stream, string text)
{
    stream.Write(Encoding.ASCII.GetBytes(text));
}

// A line ends with a carriage return or a line feed; empty lines are skipped. Null when the
// connection closes.
static string ReadLine(NetworkStream stream)
{
    var line = new StringBuilder();
    int next;
    while ((next = stream.ReadByte()) >= 0)
    {
        if (next != '\r' && next != '\n')
            line.Append((char)next);
        else if (line.Length > 0)
            return line.ToString();
    }
    return null;
}
