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
	readonly Process server_;

	public NetServerFixture()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		Port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();

		string dll = Path.Combine(RepoRoot(), "stubs", "Server", "bin", "Debug", "net10.0", "Server.dll");
		ProcessStartInfo psi = new ProcessStartInfo("dotnet", "\"" + dll + "\" --port " + Port);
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
