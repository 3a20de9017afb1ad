/*
 * Runs the game as the host joins it, in a fresh AppDomain for each run (the scripts keep their
 * state in statics), with the host's scenes, loop and typed commands, frames unpaced; and starts
 * the GameServer stand-in as a child process on a free port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public static class Run
{
	static readonly object creating = new object();

	// Runs scenario in a new AppDomain, with its save in prefs (a new file if null) and its web
	// requests sent to the server on port (0: a closed port, no server).
	public static void Fresh(CrossAppDomainDelegate scenario, string prefs = null, int port = 0)
	{
		// The domain is left to the process's end: Mono's AppDomain.Unload can deadlock. Domains are
		// made one at a time: Mono's first look-up of the default domain races (NullReferenceException).
		AppDomain domain;
		lock (creating) domain = AppDomain.CreateDomain("game", null, AppDomain.CurrentDomain.SetupInformation);
		domain.SetData("prefs", prefs ?? Path.GetTempFileName());
		domain.SetData("port", port == 0 ? Server.FreePort() : port);
		domain.SetData("scenario", scenario);
		domain.DoCallBack(Scenario);
	}

	// Assertion failures don't cross AppDomains: their text does.
	static void Scenario()
	{
		try {
			((CrossAppDomainDelegate)AppDomain.CurrentDomain.GetData("scenario"))();
		} catch (Exception e) {
			throw new Exception(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}
	}
}

// Inside the AppDomain: the host's start and commands.
public static class Play
{
	static readonly StringWriter output = new StringWriter();

	public static string Output { get { return output.ToString(); } }

	public static void Start(bool debug = false)
	{
		WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", (int)AppDomain.CurrentDomain.GetData("port"));
		Engine.Out = output;
		Engine.DebugBuild = debug;
		Engine.PrefsFile = (string)AppDomain.CurrentDomain.GetData("prefs");
		Host.paced = false;
		Scenes.Register();
		Engine.LoadScene(Scenes.Start);
	}

	public static void Do(params string[] commands)
	{
		foreach (string c in commands) {
			Host.Command(c);
		}
	}

	// Runs frames until done() holds, for at most the given seconds of wall-clock time (web
	// answers come in real time); returns done().
	public static bool Until(Func<bool> done, float seconds = 10)
	{
		var clock = Stopwatch.StartNew();
		while (!done() && clock.Elapsed.TotalSeconds < seconds) {
			Engine.Frame();
			Thread.Sleep(1);
		}
		return done();
	}
}

// The GameServer stand-in, as a child process; its lines are kept.
public sealed class Server : IDisposable
{
	readonly Process process;
	readonly List<string> lines = new List<string>();
	public readonly int Port = FreePort();

	public Server(string config = null)
	{
		string dir = AppDomain.CurrentDomain.BaseDirectory;
		process = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "GameServer.exe") + "\" " + Port
			+ (config == null ? "" : " \"" + config + "\"")) { UseShellExecute = false, RedirectStandardOutput = true });
		var started = new ManualResetEvent(false);
		process.OutputDataReceived += (s, e) => {
			if (e.Data == null) return;
			lock (lines) lines.Add(e.Data);
			started.Set();
		};
		process.BeginOutputReadLine();
		started.WaitOne(10000);
	}

	public string Output { get { lock (lines) return string.Join("\n", lines); } }

	// The output once it matches pattern, or after 30 seconds (a request's time-out): requests of a
	// finished run may still be on their way, slow on a busy machine, and the server's lines reach
	// us a little later.
	public string OutputMatching(string pattern)
	{
		var clock = Stopwatch.StartNew();
		while (!System.Text.RegularExpressions.Regex.IsMatch(Output, pattern) && clock.Elapsed.TotalSeconds < 30) {
			Thread.Sleep(20);
		}
		return Output;
	}

	public static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	public void Dispose()
	{
		try { process.Kill(); } catch (InvalidOperationException) { }
		process.Dispose();
	}
}
