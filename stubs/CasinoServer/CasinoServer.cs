// Stand-in for the game's online casino server: the HTTP side. A small HTTP/1.1 listener on
// 127.0.0.1 that takes both absolute-form requests (the game sends those when HTTP_PROXY
// points here) and origin-form ones, with Content-Length and chunked bodies, one per connection.
// Every answer is HTTP 200 with a text body; CasinoServer.Protocol.cs makes the body.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CasinoServer
{
    public sealed partial class CasinoServer : IDisposable
    {
        const int MaxLine = 16 * 1024;
        const int MaxBody = 1024 * 1024;

        readonly object runLock = new object();
        readonly List<TcpClient> connections = new List<TcpClient>();
        TcpListener listener;
        Thread acceptThread;
        volatile int port;

        /// <summary>Port 0 picks a free port at the first Start; Port then tells which.</summary>
        public CasinoServer(int port)
        {
            if (port < 0 || port > 65535)
                throw new ArgumentOutOfRangeException("port");
            this.port = port;
        }

        /// <summary>The port listened on (the chosen one after Start with port 0).</summary>
        public int Port
        {
            get { return port; }
        }

        public void Start()
        {
            lock (runLock)
            {
                if (listener != null)
                    return;
                // A restart binds the port chosen before, so HTTP_PROXY stays valid.
                TcpListener l = new TcpListener(IPAddress.Loopback, port);
                l.Start();
                listener = l;
                port = ((IPEndPoint)l.LocalEndpoint).Port;
                acceptThread = new Thread(() => AcceptLoop(l));
                acceptThread.IsBackground = true;
                acceptThread.Name = "CasinoServer accept";
                acceptThread.Start();
            }
        }

        /// <summary>Stops listening and closes open connections. The state is kept.</summary>
        public void Stop()
        {
            TcpListener l;
            Thread t;
            TcpClient[] open;
            lock (runLock)
            {
                if (listener == null)
                    return;
                l = listener;
                t = acceptThread;
                open = connections.ToArray();
                listener = null;
                acceptThread = null;
                connections.Clear();
            }
            l.Stop();
            foreach (TcpClient c in open)
                c.Close();
            t.Join();
        }

        public void Dispose()
        {
            Stop();
        }

        void AcceptLoop(TcpListener l)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = l.AcceptTcpClient();
                }
                catch (Exception)
                {
                    lock (runLock)
                    {
                        if (listener != l)
                            return;
                    }
                    continue; // a transient accept error
                }
                lock (runLock)
                {
                    if (listener != l)
                    {
                        client.Close();
                        return;
                    }
                    connections.Add(client);
                }
                Thread t = new Thread(() => Serve(client));
                t.IsBackground = true;
                t.Start();
            }
        }

        // One connection, one request: the answer says Connection: close, so a client never
        // holds a connection that a Stop would leave dead.
        void Serve(TcpClient client)
        {
            try
            {
                client.NoDelay = true;
                NetworkStream net = client.GetStream();
                // Reads only: a BufferedStream cannot switch to writing on a non-seekable stream.
                Stream input = new BufferedStream(net);
                string[] start;
                Dictionary<string, string> headers;
                if (ReadHead(input, out start, out headers))
                {
                    byte[] body = ReadBody(input, net, headers);
                    byte[] reply = Encoding.UTF8.GetBytes(Answer(start[1], body));
                    string head = "HTTP/1.1 200 OK\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: "
                        + reply.Length.ToString(CultureInfo.InvariantCulture) + "\r\nConnection: close\r\n\r\n";
                    byte[] headBytes = Encoding.ASCII.GetBytes(head);
                    net.Write(headBytes, 0, headBytes.Length);
                    net.Write(reply, 0, reply.Length);
                }
            }
            catch (Exception)
            {
                // A malformed request or a dropped connection: just close it.
            }
            finally
            {
                lock (runLock)
                {
                    connections.Remove(client);
                }
                client.Close();
            }
        }

        // Request line (method, target, version) and headers; false at a clean end of stream.
        static bool ReadHead(Stream s, out string[] start, out Dictionary<string, string> headers)
        {
            start = null;
            headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string line = ReadLine(s);
            while (line != null && line.Length == 0)
                line = ReadLine(s);
            if (line == null)
                return false;
            start = line.Split(' ');
            if (start.Length != 3 || !start[2].StartsWith("HTTP/1.", StringComparison.Ordinal))
                throw new InvalidDataException("bad request line");
            while ((line = ReadLine(s)) != null && line.Length > 0)
            {
                int colon = line.IndexOf(':');
                if (colon <= 0)
                    throw new InvalidDataException("bad header");
                string name = line.Substring(0, colon).Trim();
                string value = line.Substring(colon + 1).Trim();
                string old;
                headers[name] = headers.TryGetValue(name, out old) ? old + ", " + value : value;
            }
            if (line == null)
                throw new InvalidDataException("truncated head");
            return true;
        }

        static byte[] ReadBody(Stream input, Stream output, Dictionary<string, string> headers)
        {
            string te, cl, expect;
            bool chunked = headers.TryGetValue("Transfer-Encoding", out te) && te.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0;
            int length = 0;
            if (!chunked && headers.TryGetValue("Content-Length", out cl)
                && (!int.TryParse(cl, NumberStyles.None, CultureInfo.InvariantCulture, out length) || length > MaxBody))
                throw new InvalidDataException("bad Content-Length");
            if ((chunked || length > 0) && headers.TryGetValue("Expect", out expect)
                && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
            {
                byte[] cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                output.Write(cont, 0, cont.Length);
            }
            if (!chunked)
                return ReadExactly(input, length);

            MemoryStream body = new MemoryStream();
            while (true)
            {
                string sizeLine = ReadLine(input);
                int semi = sizeLine == null ? -1 : sizeLine.IndexOf(';');
                int size;
                if (sizeLine == null || !int.TryParse(semi < 0 ? sizeLine : sizeLine.Substring(0, semi), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out size)
                    || size < 0 || body.Length + size > MaxBody)
                    throw new InvalidDataException("bad chunk");
                if (size == 0)
                    break;
                byte[] chunk = ReadExactly(input, size);
                body.Write(chunk, 0, chunk.Length);
                ReadLine(input);
            }
            string trailer;
            while ((trailer = ReadLine(input)) != null && trailer.Length > 0)
            {
            }
            return body.ToArray();
        }

        // A CRLF (or LF) terminated line as Latin-1; null at the end of the stream.
        static string ReadLine(Stream s)
        {
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                int b = s.ReadByte();
                if (b < 0)
                {
                    if (sb.Length == 0)
                        return null;
                    throw new EndOfStreamException();
                }
                if (b == '\n')
                    break;
                if (sb.Length >= MaxLine)
                    throw new InvalidDataException("line too long");
                sb.Append((char)b);
            }
            if (sb.Length > 0 && sb[sb.Length - 1] == '\r')
                sb.Length--;
            return sb.ToString();
        }

        static byte[] ReadExactly(Stream s, int count)
        {
            byte[] data = new byte[count];
            s.ReadExactly(data, 0, count);
            return data;
        }
    }
}
