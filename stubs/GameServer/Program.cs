/*
 * Stand-in for the game's web server (apps.example/beanboy/php/ and the analytics collector).
 * Usage: mono GameServer.exe PORT [CONFIG]
 * Serves as an HTTP proxy on 127.0.0.1:PORT: run the game with http_proxy=http://127.0.0.1:PORT
 * and every request of the game reaches it with its URL as written. Prints each request as a
 * line ("GET http://apps.example/beanboy/php/Init.php?plt=ANDROID") and answers by path:
 *   .../Init.php       the remote settings: the Key|Value lines of CONFIG joined by commas
 *   .../CheckRank.php  ?score=N&hash=H: keeps N, answers TRUE|rank|text~null~ (FALSE for a bad score)
 *   .../Alive.php      Alive!
 *   /collect           analytics hit: prints "collect BODY", answers empty
 *   anything else      404
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

static class Program
{
	static string configPath;
	static List<int> scores = new List<int>();

	static int Main(string[] args)
	{
		int port;
		if (args.Length < 1 || !int.TryParse(args[0], out port)) {
			Console.Error.WriteLine("usage: mono GameServer.exe PORT [CONFIG]");
			return 1;
		}
		configPath = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GameServer.cfg");

		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Print("GameServer listening on 127.0.0.1:" + port);
		while (true) {
			TcpClient client = listener.AcceptTcpClient();
			new Thread(() => Serve(client)) { IsBackground = true }.Start();
		}
	}

	static void Print(string line)
	{
		lock (Console.Out) {
			Console.WriteLine(line);
			Console.Out.Flush();
		}
	}

	static void Serve(TcpClient client)
	{
		using (client) {
			try {
				NetworkStream stream = client.GetStream();
				string[] request = ReadLine(stream).Split(' ');
				if (request.Length < 2) {
					return;
				}
				string method = request[0];
				string target = request[1];
				string host = "127.0.0.1";
				int length = 0;
				string header;
				while ((header = ReadLine(stream)).Length > 0) {
					int colon = header.IndexOf(':');
					if (colon < 0) {
						continue;
					}
					string name = header.Substring(0, colon).Trim().ToLowerInvariant();
					string value = header.Substring(colon + 1).Trim();
					if (name == "host") {
						host = value;
					} else if (name == "content-length") {
						int.TryParse(value, out length);
					}
				}
				byte[] body = new byte[length];
				int read = 0;
				while (read < length) {
					int n = stream.Read(body, read, length - read);
					if (n <= 0) {
						break;
					}
					read += n;
				}

				string url = target.Contains("://") ? target : "http://" + host + target;
				Print(method + " " + url);
				Uri uri;
				string text = Uri.TryCreate(url, UriKind.Absolute, out uri) ? Handle(uri.AbsolutePath, uri.Query, Encoding.UTF8.GetString(body, 0, read)) : null;
				if (text == null) {
					Answer(stream, 404, "Not Found");
				} else {
					Answer(stream, 200, text);
				}
			} catch (Exception e) {
				Print("error " + e.Message);
			}
		}
	}

	// The answer's text, or null for 404.
	static string Handle(string path, string query, string body)
	{
		if (path.EndsWith("/Init.php")) {
			List<string> settings = new List<string>();
			foreach (string line in File.ReadAllLines(configPath)) {
				string s = line.Trim();
				if (s.Length > 0 && !s.StartsWith("#")) {
					settings.Add(s);
				}
			}
			return string.Join(",", settings);
		}
		if (path.EndsWith("/CheckRank.php")) {
			return CheckRank(query);
		}
		if (path.EndsWith("/Alive.php")) {
			return "Alive!";
		}
		if (path == "/collect") {
			Print("collect " + body);
			return string.Empty;
		}
		return null;
	}

	static string CheckRank(string query)
	{
		int score = -1;
		foreach (string pair in query.TrimStart('?').Split('&')) {
			string[] kv = pair.Split(new[] { '=' }, 2);
			if (kv.Length == 2 && kv[0] == "score" && !int.TryParse(Uri.UnescapeDataString(kv[1]), out score)) {
				score = -1;
			}
		}
		if (score < 0) {
			return "FALSE";
		}
		int rank = 1;
		int count;
		lock (scores) {
			scores.Add(score);
			foreach (int s in scores) {
				if (s > score) {
					rank++;
				}
			}
			count = scores.Count;
		}
		return "TRUE|" + rank + "|world rank: ~r~~n~of " + count + " climbers today~null~";
	}

	static string ReadLine(Stream stream)
	{
		StringBuilder sb = new StringBuilder();
		int b;
		while ((b = stream.ReadByte()) >= 0 && b != '\n') {
			if (b != '\r') {
				sb.Append((char)b);
			}
		}
		return sb.ToString();
	}

	static void Answer(Stream stream, int status, string text)
	{
		byte[] body = Encoding.UTF8.GetBytes(text);
		string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\n" +
			"Content-Type: text/plain; charset=utf-8\r\n" +
			"Content-Length: " + body.Length + "\r\n" +
			"Connection: close\r\n\r\n";
		byte[] headBytes = Encoding.ASCII.GetBytes(head);
		stream.Write(headBytes, 0, headBytes.Length);
		stream.Write(body, 0, body.Length);
		stream.Flush();
	}
}
