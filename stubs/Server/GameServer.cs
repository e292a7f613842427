// Stand-in for the game's server: a small HTTP server on 127.0.0.1 that keeps each player's profile as
// user_<key>.txt files in a folder of its own, answers the profile folder look-up
// (profiles/?id=..&mode=PATH[&cc=1]; cc=1 lets a new player's folder be made as a copy of the
// starting profile), serves the files, and stores the keys a save posts (profiles/?id=..&mode=SAVE,
// one form field per key). It is the banner server too (content/...): a POST of the banner router's
// events is logged to banner-events.txt and answered with banners.txt; a GET with art=NAME gets that
// picture; both files are in its folder.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

public class GameServer : IDisposable
{
	private readonly HttpListener listener = new HttpListener();
	private readonly string folder;
	private readonly string startProfile;

	public string Url { get; private set; }

	public GameServer(string folder, string startProfile, int port = 0)
	{
		this.folder = Path.GetFullPath(folder);
		this.startProfile = startProfile;
		Directory.CreateDirectory(this.folder);
		if (port == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Url = "http://127.0.0.1:" + port + "/";
		listener.Prefixes.Add(Url);
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	private void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch (Exception)
			{
				return;
			}
			try
			{
				Answer(context);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("server: " + e.Message);
				context.Response.StatusCode = 500;
			}
			context.Response.Close();
		}
	}

	private void Answer(HttpListenerContext context)
	{
		var request = context.Request;
		var path = request.Url.AbsolutePath.Trim('/');
		var query = request.QueryString;
		string body = null;
		byte[] data = null;
		if (path == "profiles")
		{
			var id = Safe(query["id"]);
			var dir = Path.Combine(folder, id);
			if (query["mode"] == "SAVE")
			{
				string form;
				using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
				{
					form = reader.ReadToEnd();
				}
				Directory.CreateDirectory(dir);
				var fields = HttpUtility.ParseQueryString(form);
				foreach (string key in fields.AllKeys)
				{
					File.WriteAllText(Path.Combine(dir, "user_" + Safe(key) + ".txt"), fields[key]);
				}
				body = "OK";
			}
			else
			{
				if (!Directory.Exists(dir) && query["cc"] == "1")
				{
					Directory.CreateDirectory(dir);
					foreach (string file in Directory.GetFiles(startProfile))
					{
						File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
					}
				}
				body = Directory.Exists(dir) ? Url + "files/" + id + "/" : "-";
			}
		}
		else if (path.StartsWith("files/"))
		{
			var file = Path.Combine(folder, path.Substring(6));
			if (File.Exists(file) && Path.GetFullPath(file).StartsWith(folder))
			{
				data = File.ReadAllBytes(file);
			}
		}
		else if (path.StartsWith("content/"))
		{
			if (request.HttpMethod == "POST")
			{
				using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
				{
					File.AppendAllText(Path.Combine(folder, "banner-events.txt"), HttpUtility.ParseQueryString(reader.ReadToEnd())["event"] + "\n");
				}
				var list = Path.Combine(folder, "banners.txt");
				body = File.Exists(list) ? File.ReadAllText(list) : string.Empty;
			}
			else if (query["art"] != null && File.Exists(Path.Combine(folder, Safe(query["art"]))))
			{
				data = File.ReadAllBytes(Path.Combine(folder, query["art"]));
			}
		}
		if (body == null && data == null)
		{
			context.Response.StatusCode = 404;
			return;
		}
		var bytes = data ?? Encoding.UTF8.GetBytes(body);
		context.Response.ContentType = "text/plain; charset=utf-8";
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
	}

	private static string Safe(string name)
	{
		if (string.IsNullOrEmpty(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.Contains(".."))
		{
			throw new ArgumentException("bad name: " + name);
		}
		return name;
	}

	public void Dispose()
	{
		listener.Stop();
		listener.Close();
	}
}
