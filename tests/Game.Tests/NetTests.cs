using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>
/// The built server stand-in on a free port of 127.0.0.1, for the whole class.
/// </summary>
public class NetServerFixture : IDisposable
{
	public readonly int Port;
	// The files the server lists for download: empty, so a new device goes straight to the title. The
	// day table's row is Sunday's (power-up and combine cost 20% less), whatever the date.
	public readonly string DownloadRoot = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "download-" + Guid.NewGuid().ToString("N"))).FullName;
	readonly Process server_;

	public NetServerFixture()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		Port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();

		string dll = Path.Combine(RepoRoot(), "stubs", "Server", "bin", "Debug", "net10.0", "Server.dll");
		ProcessStartInfo psi = new ProcessStartInfo("dotnet", "\"" + dll + "\" --port " + Port + " --weekday 0 --download-root \"" + DownloadRoot + "\"");
		psi.UseShellExecute = false;
		psi.RedirectStandardOutput = true;
		psi.RedirectStandardError = true;
		server_ = Process.Start(psi);
		server_.ErrorDataReceived += (s, e) => { };
		server_.BeginErrorReadLine();
		// The server says so once it listens.
		string line;
		while ((line = server_.StandardOutput.ReadLine()) != null && !line.StartsWith("server listening")) {
		}
		if (line == null) {
			Dispose();
			throw new InvalidOperationException("the server stand-in did not start: " + dll);
		}
		// Its log is drained so it never blocks on a full pipe.
		new System.Threading.Thread(() => server_.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
	}

	public static string RepoRoot()
	{
		DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
		while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Game.sln"))) {
			dir = dir.Parent;
		}
		return dir.FullName;
	}

	public void Dispose()
	{
		try {
			server_.Kill();
		} catch (Exception) {
		}
	}
}

public class NetTests : IClassFixture<NetServerFixture>, IDisposable
{
	readonly NetServerFixture server_;

	public NetTests(NetServerFixture server)
	{
		server_ = server;
	}

	public void Dispose()
	{
		WWWManager.Debug_IsForceNetworkError = false;
		WWWManager.Debug_ForceNetworkErrorID = 0;
		EngineHost.Reset();
	}

	// A fresh start scene, as the Player builds it, on a device of its own.
	void start(string device)
	{
		EngineHost.Reset();
		string data = Path.Combine(Path.GetTempPath(), "nettests-" + device + "-" + Guid.NewGuid().ToString("N"));
		StartScene.Build("127.0.0.1:" + server_.Port, device, data);
		// The network flags are static: clear what an earlier test left.
		Main.startConnectCB();
	}

	[Fact]
	public void MainStartSignsInAndReachesLoading()
	{
		start("net-signin");

		Assert.True(StartScene.RunUntil(() => SceneBase.NowScene is Scene_Loading && SceneBase.NowScene != null && NetworkUtility.IsSuccessAccessToken, 3000));

		Assert.False(Main.IsLastNetworkError);
		Assert.Equal(0, Main.LastErrorCode);
		Assert.Contains(AppliConstants.VERSION, WWWManager.appli_versions);
		Assert.NotEqual(string.Empty, WWWManager.guide_url);
	}

	// Maintenance (7) and forced update (70) on the access_token answer while loading are left to
	// the Loading scene: the request is done and not an error.
	[Theory]
	[InlineData(7)]
	[InlineData(70)]
	public void AccessTokenErrorAtLoadingIsNotANetworkError(int error_id)
	{
		WWWManager.Debug_IsForceNetworkError = true;
		WWWManager.Debug_ForceNetworkErrorID = error_id;
		start("net-error-" + error_id);

		Assert.True(StartScene.RunUntil(() => Main.LastErrorCode == error_id && Main.IsDoneNetwork, 3000));

		Assert.False(Main.IsLastNetworkError);
	}

	// Any other error opens the error dialog of its table row; an id with no row falls back to
	// the forced return to the start.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void OtherErrorOpensTheDialogOfItsTableRow(bool in_table)
	{
		int error_id = 123456789;
		Param.Common.NetworkErrorData row = null;
		WWWManager.Debug_IsForceNetworkError = true;
		start("net-table-" + in_table);
		// Main.Start loads the error table before the logo; the token is asked for after it.
		Assert.True(StartScene.RunUntil(() => SceneBase.NowScene is Scene_Logo && SceneBase.NowScene != null, 300));
		if (in_table) {
			error_id = FirstTableErrorId(out row);
		}
		WWWManager.Debug_ForceNetworkErrorID = error_id;

		Assert.True(StartScene.RunUntil(() => Main.LastErrorCode == error_id && Main.IsLastNetworkError, 3000));
		StartScene.RunUntil(() => Singleton<StaticUI>.Instance.getCommonDialog() != null, 60);

		Assert.False(Main.IsDoneNetwork);
		Assert.NotNull(Singleton<StaticUI>.Instance.getCommonDialog());
		Param.Common.eNetworkErrorType expected = in_table ? (Param.Common.eNetworkErrorType)row.error_type : Param.Common.eNetworkErrorType.CancelNG_GotoTitle;
		Assert.Equal(expected, Main.LastErrorType);
	}

	// The first row of the game's network error table, other than 7 and 70, whose dialog differs
	// from the fallback's (and is a dialog).
	static int FirstTableErrorId(out Param.Common.NetworkErrorData row)
	{
		for (int id = 1; id < 10000; id++) {
			if (id != 7 && id != 70 && GP.Instance.getNetworkErrorData(id, out row)
				&& row.error_type != (int)Param.Common.eNetworkErrorType.CancelNG_GotoTitle
				&& row.error_type != (int)Param.Common.eNetworkErrorType.SP) {
				return id;
			}
		}
		throw new InvalidOperationException("no network error table");
	}
}

/// <summary>
/// The data download of a start: the files the server lists, with the progress bar.
/// </summary>
public class DownloadTests : IClassFixture<NetServerFixture>, IDisposable
{
	readonly NetServerFixture server_;
	readonly string data_ = Path.Combine(Path.GetTempPath(), "downloadtests-" + Guid.NewGuid().ToString("N"));

	public DownloadTests(NetServerFixture server)
	{
		server_ = server;
	}

	public void Dispose()
	{
		EngineHost.Reset();
	}

	// A start of the device on data_ to the title; the download's dialog and its closing touch are
	// tapped when the server lists files to fetch. Returns the number of files fetched.
	int startToTitle()
	{
		EngineHost.Reset();
		StartScene.Build("127.0.0.1:" + server_.Port, "download-dev", data_);
		Main.startConnectCB();
		Assert.True(StartScene.RunUntil(() => GameObject.Find("BTN_close") != null || atTitle(), 3000));
		int count = 0;
		if (GameObject.Find("BTN_close") != null) {
			count = ResourceManager.NowDownloadTotalCount;
			Assert.True(Commands.Run("tap BTN_close"));
			Assert.True(StartScene.RunUntil(() => GameObject.Find("next") != null, 3000));
			Assert.Equal("100.0%", GameObject.Find("percentage").GetComponent<UILabel>().text);
			Assert.True(Commands.Run("tap next"));
		}
		Assert.True(StartScene.RunUntil(atTitle, 3000));
		return count;
	}

	static bool atTitle()
	{
		return SceneBase.NowScene is Scene_Title && SceneBase.NowScene != null;
	}

	[Fact]
	public void FirstStartFetchesTheListedFilesThenOnlyAChangedOne()
	{
		File.WriteAllText(Path.Combine(server_.DownloadRoot, "a.json"), "{\"a\":1}");
		File.WriteAllText(Path.Combine(server_.DownloadRoot, "b.txt"), "b");
		File.WriteAllText(Path.Combine(server_.DownloadRoot, "c.unity3d"), "c");	// a bundle, which isn't unzipped

		Assert.Equal(3, startToTitle());
		Assert.True(ResourceManager.Instance.loadLocal("a.json"));
		Assert.Equal("{\"a\":1}", ResourceManager.data);
		Assert.Equal(0, startToTitle());

		string a = Path.Combine(server_.DownloadRoot, "a.json");
		File.WriteAllText(a, "{\"a\":2}");
		File.SetLastWriteTime(a, DateTime.Now.AddMinutes(1));
		Assert.Equal(1, startToTitle());
		Assert.True(ResourceManager.Instance.loadLocal("a.json"));
		Assert.Equal("{\"a\":2}", ResourceManager.data);
	}
}
