// Test harness: one game server stand-in on free ports for the whole run, and a fresh engine for each test,
// with the host's scene builders and fixed steps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class game : IDisposable
{
	public static readonly game_server.server server;
	public static readonly int master_port;
	static readonly Dictionary<FieldInfo, object> user_defaults = new Dictionary<FieldInfo, object>();

	static game()
	{
		// server_ui sets the master port it was built for
		master_port = 23466;
		// If the default master port is taken, a free one is used instead.
		try { var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, master_port); probe.Start(); probe.Stop(); }
		catch (Exception) { master_port = game_server.server.free_port(); }
		server = game_server.server.start(game_server.server.free_port(), master_port);
		// Snapshot of user_data's static fields so each test starts from the same values.
		foreach (FieldInfo f in typeof(user_data).GetFields(BindingFlags.Public | BindingFlags.Static)) user_defaults[f] = f.GetValue(null);
		scenes.register();
	}

	public game()
	{
		// Disconnects before the reset so no network session carries into the next test.
		uLink.Network.Disconnect();
		Engine.Reset();
		Engine.realtime = false;
		// Arrays are cloned so that a test writing elements cannot change the saved default.
		foreach (var d in user_defaults) d.Key.SetValue(null, d.Value is Array a ? a.Clone() : d.Value);
		user_data.server_url = "http://127.0.0.1:" + server.http_port + "/";
		// A fresh prefs file for each test, deleted in Dispose.
		PlayerPrefs.path = Path.GetTempFileName();
	}

	public void Dispose() { File.Delete(PlayerPrefs.path); }

	public static void load(string scene) { Engine.LoadLevel(scene); }
	public static void run(float seconds) { Engine.Run(seconds); }
	public static void command(string line) { Program.command(line); }
	public static string level { get { return Application.loadedLevelName; } }
	public static T find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

	// signs in as the login scene does and stays in the loaded main scene
	public static game_server.user sign_in(string name)
	{
		login.user = login.password = name;
		load("login");
		run(0.2f);
		return server.users[name];
	}
}
