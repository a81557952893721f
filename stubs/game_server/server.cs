// Stand-in of the game's web server (the *.php paths) and of the uLink master server: HTTP form posts, text/plain replies.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace game_server
{
	public class user
	{
		public string name, pw, last_login;
		public int id, exp, coins = 5000, gems = 60, cur_plane, max_exp, fuel = 100;
		public List<int> owned = new List<int> { 0 };
		public int[] upgrade = new int[28];
		public bool paid;
		public List<string> products = new List<string>();
	}

	public class host_entry
	{
		public string type, name, comment, ip;
		public int port, connected, limit;
	}

	class http_error : Exception
	{
		public int code;
		public http_error(int c, string m) : base(m) { code = c; }
	}

	public class server
	{
		public Dictionary<string, user> users = new Dictionary<string, user>();
		public Dictionary<string, Dictionary<string, string>> plane_stats = new Dictionary<string, Dictionary<string, string>>();
		public List<host_entry> hosts = new List<host_entry>();
		public string version = "1.0", update_url = "http://127.0.0.1/update";
		public string[][] planes;
		public string[] missions;
		public int http_port, master_port;
		HttpListener web, master;
		readonly object gate = new object();
		long last_ticks;
		static readonly string[] user_paths = { "user_data.php", "update_user.php", "unlock.php", "make.php", "cost_coin.php",
			"fight_end.php", "cost_oil.php", "mission_end.php", "pay.php" };

		public static server start(int http_port, int master_port)
		{
			var s = new server { http_port = http_port, master_port = master_port };
			s.planes = lines("planes.txt").Select(l => l.Split(',')).ToArray();
			s.missions = lines("mission_table.txt");
			s.web = s.listen(http_port, s.web_handle);
			s.master = s.listen(master_port, s.master_handle);
			return s;
		}

		static string[] lines(string file) =>
			File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, file)).Select(l => l.Trim()).Where(l => l != "").ToArray();

		public void stop()
		{
			try { web.Close(); } catch { }
			try { master.Close(); } catch { }
		}

		public static int free_port()
		{
			var t = new TcpListener(IPAddress.Loopback, 0);
			t.Start();
			int p = ((IPEndPoint)t.LocalEndpoint).Port;
			t.Stop();
			return p;
		}

		HttpListener listen(int port, Func<string, NameValueCollection, string> handler)
		{
			var l = new HttpListener();
			l.Prefixes.Add($"http://127.0.0.1:{port}/");
			l.Start();
			new Thread(() =>
			{
				while (true)
				{
					HttpListenerContext c;
					try { c = l.GetContext(); } catch { return; }
					ThreadPool.QueueUserWorkItem(_ => serve(c, handler));
				}
			}) { IsBackground = true }.Start();
			return l;
		}

		void serve(HttpListenerContext c, Func<string, NameValueCollection, string> handler)
		{
			int code = 200;
			string body;
			try
			{
				string text;
				using (var r = new StreamReader(c.Request.InputStream, Encoding.UTF8)) text = r.ReadToEnd();
				var f = HttpUtility.ParseQueryString(text);
				f.Add(c.Request.QueryString);
				string path = c.Request.Url.AbsolutePath;
				path = path.Substring(path.LastIndexOf('/') + 1);
				lock (gate) body = handler(path, f);
			}
			catch (http_error e) { code = e.code; body = e.Message; }
			catch (Exception e) { code = 500; body = e.Message; }
			try
			{
				byte[] b = Encoding.UTF8.GetBytes(body);
				c.Response.StatusCode = code;
				c.Response.ContentType = "text/plain; charset=utf-8";
				c.Response.ContentLength64 = b.Length;
				c.Response.OutputStream.Write(b, 0, b.Length);
				c.Response.Close();
			}
			catch { }
		}

		string[] plane(int id) => id >= 0 && id < planes.Length ? planes[id] : throw new http_error(404, "no plane " + id);

		static void reward(user u, int coins, int exp)
		{
			u.coins = Math.Max(0, u.coins + coins);
			u.exp += exp;
			u.max_exp = Math.Max(u.max_exp, u.exp);
		}

		string web_handle(string p, NameValueCollection f)
		{
			user u;
			switch (p)
			{
				case "login.php":
					string n = f["user_name"], pw = f["user_pw"];
					if (string.IsNullOrEmpty(n)) throw new http_error(403, "no name");
					if (!users.TryGetValue(n, out u)) users[n] = u = new user { name = n, pw = pw, id = users.Count + 1 };
					else if (u.pw != pw) throw new http_error(403, "wrong pw");
					last_ticks = Math.Max(DateTime.UtcNow.Ticks, last_ticks + 1);
					u.last_login = last_ticks.ToString();
					return u.id + "/" + u.last_login;
				case "check_version.php": return f["user_version"] == version ? "ok" : update_url;
				case "plane_data.php": return string.Join("?", planes.Select(l => string.Join(",", l)));
				case "update_plane.php":
					plane_stats[f["name"]] = f.AllKeys.Where(k => k != null).ToDictionary(k => k, k => f[k]);
					return "ok";
				case "master_list.php": return "127.0.0.1";
				case "check_paid.php": return users.TryGetValue(f["user_name"] ?? "", out u) && u.paid ? "paid" : "nopaid";
			}
			if (!user_paths.Contains(p)) throw new http_error(404, "unknown path " + p);
			if (!users.TryGetValue(f["user_name"] ?? "", out u) || u.pw != f["user_pw"]
				|| !int.TryParse(f["user_id"], out int uid) || uid != u.id) throw new http_error(403, "bad user");
			switch (p)
			{
				case "user_data.php":
					return string.Join("/", u.name, u.last_login, u.exp, u.coins, u.gems, u.cur_plane, string.Join(",", u.owned),
						string.Join(",", u.upgrade), string.Join("?", planes.Select(l => string.Join(",", l.Take(14)))), u.max_exp);
				case "update_user.php":
					int cp = int.Parse(f["user_cur_plane"]);
					if (!u.owned.Contains(cp)) return "not owned";
					u.cur_plane = cp;
					return "ok";
				case "unlock.php":
					int id = int.Parse(f["unlock_id"]);
					string[] pl = plane(id);
					if (u.owned.Contains(id)) return "owned";
					if (u.max_exp < int.Parse(pl[16])) return "no exp";
					int price = int.Parse(pl[14]);
					bool gem = pl[15] != "0";
					if ((gem ? u.gems : u.coins) < price) return "no money";
					if (gem) u.gems -= price; else u.coins -= price;
					u.owned.Add(id);
					return "ok";
				case "make.php":
					int mid = int.Parse(f["user_cur_plane"]), cost = mid * mid + 7;
					plane(mid);
					if (u.gems < cost) return "no money";
					u.gems -= cost;
					u.max_exp = Math.Max(u.max_exp, int.Parse(f["plane_exp"]));
					return "ok";
				case "cost_coin.php":
				case "fight_end.php":
					reward(u, int.Parse(f["user_jinbi"]), int.Parse(f["user_exp"]));
					return "ok";
				case "cost_oil.php":
					if (u.fuel < 2) return "nofuel";
					u.fuel -= 2;
					return "done";
				case "mission_end.php":
					int mi = int.Parse(f["user_mission_id"]);
					if (mi < 0 || mi >= missions.Length) throw new http_error(404, "no mission " + mi);
					string[] m = missions[mi].Split(';');
					reward(u, int.Parse(m[1]), int.Parse(m[2]));
					return "ok";
				default: // pay.php
					string pr = f["product"] ?? "";
					if (pr.StartsWith("coin")) u.coins += int.Parse(pr.Substring(4)) * 10;
					else if (pr.StartsWith("gem")) u.gems += int.Parse(pr.Substring(3)) / 10;
					else throw new http_error(404, "no product " + pr);
					u.products.Add(pr);
					u.paid = true;
					return "ok";
			}
		}

		static bool same(host_entry h, NameValueCollection f) => h.ip == f["ip"] && h.port == int.Parse(f["port"]);

		string master_handle(string p, NameValueCollection f)
		{
			switch (p)
			{
				case "register":
					hosts.RemoveAll(h => same(h, f));
					hosts.Add(new host_entry { type = f["type"], name = f["name"], comment = f["comment"], ip = f["ip"],
						port = int.Parse(f["port"]), connected = 1, limit = int.Parse(f["limit"]) });
					return "ok";
				case "unregister":
					hosts.RemoveAll(h => same(h, f));
					return "ok";
				case "players":
					foreach (var h in hosts.Where(h => same(h, f))) h.connected = int.Parse(f["connected"]);
					return "ok";
				case "list":
					return string.Join("\n", hosts.Where(h => h.type == f["type"])
						.Select(h => string.Join("\t", h.ip, h.port, h.name, h.comment, h.connected, h.limit)));
			}
			throw new http_error(404, "unknown path " + p);
		}

		static int Main(string[] args)
		{
			int port = 18080, mport = 23466;
			string ver = "1.0";
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port") port = int.Parse(args[++i]);
				else if (args[i] == "--master-port") mport = int.Parse(args[++i]);
				else if (args[i] == "--version") ver = args[++i];
			}
			var s = start(port, mport);
			s.version = ver;
			Console.WriteLine($"game server on http://127.0.0.1:{port}/, master on {mport}");
			var done = new ManualResetEvent(false);
			Console.CancelKeyPress += (o, e) => { e.Cancel = true; done.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (o, e) => done.Set();
			done.WaitOne();
			s.stop();
			return 0;
		}
	}
}
