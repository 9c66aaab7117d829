// Stand-in for the game server: the program, its settings, and http/https on one port of 127.0.0.1.
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Server
{
	public class Settings
	{
		public int Port = 18800;
		public bool Maintenance;
		public string Version = "1.0.0";   // the app version announced at sign-in
		public string DataRoot;      // folder holding Master/*.json
		public string DownloadRoot;  // the files listed for download (default DataRoot/Master)
		public int Weekday = -1;     // the day table's row, 0 Sunday to 6 Saturday (default today's)

		public static Settings parse(string[] args)
		{
			Settings s = new Settings();
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--port": s.Port = int.Parse(args[++i]); break;
					case "--maintenance": s.Maintenance = true; break;
					case "--version": s.Version = args[++i]; break;
					case "--data-root": s.DataRoot = args[++i]; break;
					case "--download-root": s.DownloadRoot = args[++i]; break;
					case "--weekday": s.Weekday = int.Parse(args[++i]); break;
					default: throw new ArgumentException("unknown setting " + args[i]);
				}
			}
			if (s.DataRoot == null)
			{
				s.DataRoot = findDataRoot();
			}
			s.DownloadRoot ??= Path.Combine(s.DataRoot, "Master");
			return s;
		}

		// The repo's src/Resources, looked for upward from the program's base directory.
		static string findDataRoot()
		{
			DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
			while (dir != null)
			{
				string candidate = Path.Combine(dir.FullName, "src", "Resources");
				if (File.Exists(Path.Combine(dir.FullName, "src", "Game.csproj")))
				{
					return candidate;
				}
				dir = dir.Parent;
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "src", "Resources");
		}
	}

	public static class Program
	{
		static Api api;
		static X509Certificate2 certificate;
		static readonly object gate = new object();

		public static void Main(string[] args)
		{
			Settings settings = Settings.parse(args);
			// Listening first: a client that comes during the start waits in the backlog.
			TcpListener listener = new TcpListener(IPAddress.Loopback, settings.Port);
			listener.Start();
			Master master = Master.load(settings.DataRoot);
			api = new Api(settings, master);
			certificate = makeCertificate();

			Console.WriteLine("server listening on 127.0.0.1:" + settings.Port + " (http and https), data " + settings.DataRoot + ", download " + settings.DownloadRoot
				+ ", " + master.TableCount + " master blocks, version " + settings.Version + (settings.Maintenance ? ", maintenance" : ""));
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				Task.Run(() => serve(client));
			}
		}

		// Self-signed certificate for 127.0.0.1 and localhost, made at start.
		static X509Certificate2 makeCertificate()
		{
			using RSA rsa = RSA.Create(2048);
			CertificateRequest req = new CertificateRequest("CN=127.0.0.1", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			SubjectAlternativeNameBuilder san = new SubjectAlternativeNameBuilder();
			san.AddIpAddress(IPAddress.Loopback);
			san.AddDnsName("localhost");
			req.CertificateExtensions.Add(san.Build());
			req.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
			req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
			using X509Certificate2 cert = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
			// SslStream needs the key in a loadable form on Linux: go through PKCS#12.
			return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
		}

		static void serve(TcpClient client)
		{
			try
			{
				using (client)
				{
					client.ReceiveTimeout = 30000;
					Stream stream = client.GetStream();
					byte[] first = new byte[1];
					if (client.Client.Receive(first, 0, 1, SocketFlags.Peek) < 1)
					{
						return;
					}
					if (first[0] == 0x16)
					{
						SslStream ssl = new SslStream(stream, false);
						ssl.AuthenticateAsServer(certificate, false, false);
						stream = ssl;
					}
					handle(stream);
					stream.Flush();
					stream.Dispose();
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("connection failed: " + e.GetType().Name + ": " + e.Message);
			}
		}

		static void handle(Stream stream)
		{
			string head = readHead(stream);
			if (head == null)
			{
				return;
			}
			string[] lines = head.Split("\r\n");
			string[] request_line = lines[0].Split(' ');
			string path = request_line.Length > 1 ? request_line[1] : "/";
			int content_length = 0;
			bool expect_continue = false;
			for (int i = 1; i < lines.Length; i++)
			{
				int colon = lines[i].IndexOf(':');
				if (colon <= 0) continue;
				string name = lines[i].Substring(0, colon).Trim().ToLowerInvariant();
				string value = lines[i].Substring(colon + 1).Trim();
				if (name == "content-length") content_length = int.Parse(value);
				if (name == "expect" && value.ToLowerInvariant() == "100-continue") expect_continue = true;
			}
			// HttpWebRequest (Mono) asks before it sends the body.
			if (expect_continue && content_length > 0)
			{
				stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
				stream.Flush();
			}
			byte[] body = new byte[content_length];
			int got = 0;
			while (got < content_length)
			{
				int n = stream.Read(body, got, content_length - got);
				if (n <= 0) break;
				got += n;
			}

			if (path.EndsWith(".png"))
			{
				// A banner picture: a 1x1 PNG.
				byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==");
				stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: image/png\r\nContent-Length: " + png.Length + "\r\nConnection: close\r\n\r\n"));
				stream.Write(png);
				return;
			}
			if (path.StartsWith("/download/"))
			{
				// A pack at the address get_signed_url gave.
				byte[] data;
				lock (gate)
				{
					data = api.downloadData(WebUtility.UrlDecode(path.Substring("/download/".Length)));
				}
				stream.Write(Encoding.ASCII.GetBytes((data != null ? "HTTP/1.1 200 OK\r\nContent-Type: application/octet-stream" : "HTTP/1.1 404 Not Found")
					+ "\r\nContent-Length: " + (data?.Length ?? 0) + "\r\nConnection: close\r\n\r\n"));
				if (data != null) stream.Write(data);
				return;
			}
			int q = path.IndexOf('?');
			string query = q >= 0 ? path.Substring(q + 1) : "";
			if (q >= 0) path = path.Substring(0, q);
			string api_name = path.TrimEnd('/');
			api_name = api_name.Substring(api_name.LastIndexOf('/') + 1);

			Dictionary<string, string> post = parseForm(query);
			foreach (var kv in parseForm(Encoding.UTF8.GetString(body, 0, got)))
			{
				post[kv.Key] = kv.Value;
			}

			string answer;
			lock (gate)
			{
				answer = api.answer(api_name, post);
			}
			byte[] payload = Encoding.UTF8.GetBytes(answer);
			string response_head = "HTTP/1.1 200 OK\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: " + payload.Length + "\r\nConnection: close\r\n\r\n";
			stream.Write(Encoding.ASCII.GetBytes(response_head));
			stream.Write(payload);
		}

		// Reads up to and including the blank line that ends the headers.
		static string readHead(Stream stream)
		{
			List<byte> bytes = new List<byte>();
			while (true)
			{
				int b = stream.ReadByte();
				if (b < 0) return bytes.Count > 0 ? Encoding.ASCII.GetString(bytes.ToArray()) : null;
				bytes.Add((byte)b);
				int n = bytes.Count;
				if (n >= 4 && bytes[n - 4] == '\r' && bytes[n - 3] == '\n' && bytes[n - 2] == '\r' && bytes[n - 1] == '\n')
				{
					return Encoding.ASCII.GetString(bytes.ToArray(), 0, n - 4);
				}
			}
		}

		// application/x-www-form-urlencoded: a repeated key keeps its last value.
		static Dictionary<string, string> parseForm(string text)
		{
			Dictionary<string, string> ret = new Dictionary<string, string>();
			foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = eq >= 0 ? pair.Substring(0, eq) : pair;
				string value = eq >= 0 ? pair.Substring(eq + 1) : "";
				ret[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
			}
			return ret;
		}
	}
}
