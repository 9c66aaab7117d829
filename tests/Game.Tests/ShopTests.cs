using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ShopTests : IClassFixture<NetServerFixture>, IDisposable
{
	readonly NetServerFixture server_;

	public ShopTests(NetServerFixture server)
	{
		server_ = server;
	}

	public void Dispose()
	{
		EngineHost.Reset();
	}

	void startLoaded(string device)
	{
		EngineHost.Reset();
		string data = Path.Combine(Path.GetTempPath(), "shoptests-" + device + "-" + Guid.NewGuid().ToString("N"));
		StartScene.Build("127.0.0.1:" + server_.Port, device, data);
		Main.startConnectCB();
		Assert.True(StartScene.RunUntil(() => GP.Instance.PlayerData != null && !GP.Instance.IsNowLoading, 3000));
	}

	[Fact]
	public void Explore()
	{
		startLoaded("shop-explore");
		StartScene.RunUntil(() => SceneBase.NowScene is Scene_Title, 3000);
		StartScene.RunIdle();
		SceneBase.startNextScene(SceneBase.eScene.Summons, SceneBase.eFadeType.All);
		StartScene.RunIdle();
		Console.WriteLine("SCENE " + SceneBase.NowScene + " state " + (Singleton<SummonsManager>.Instance != null ? Singleton<SummonsManager>.Instance.NowState : -1));
		Console.WriteLine("MP " + GP.Instance.PlayerData.user_mp + " jewel " + GP.Instance.PlayerData.jewel + " cards " + GP.Instance.PlayerData.user_cards.Length);
		Commands.Tap("000_000_GachaListItem_01");
		StartScene.RunIdle();
		Console.WriteLine("state " + Singleton<SummonsManager>.Instance.NowState);
		Console.WriteLine(Commands.Show());
		Commands.Tap("Button_1");
		StartScene.RunIdle();
		Console.WriteLine("state " + Singleton<SummonsManager>.Instance.NowState);
		Console.WriteLine(Commands.Show());
		Commands.Tap("Button_ok");
		StartScene.RunIdle();
		Console.WriteLine("state " + Singleton<SummonsManager>.Instance.NowState);
		Console.WriteLine("MP " + GP.Instance.PlayerData.user_mp + " jewel " + GP.Instance.PlayerData.jewel + " cards " + GP.Instance.PlayerData.user_cards.Length);
		Console.WriteLine(Commands.Show());
		Commands.Tap("Panel_skip(Clone)");
		StartScene.RunIdle();
		Console.WriteLine("state " + Singleton<SummonsManager>.Instance.NowState);
		Console.WriteLine(Commands.Show());
		Commands.Tap("result_000");
		StartScene.RunIdle();
		Console.WriteLine(Commands.Show());
		Commands.Tap("BTN_ResultSell");
		StartScene.RunIdle();
		Console.WriteLine(Commands.Show());
		Commands.Tap("Button_ok");
		StartScene.RunIdle();
		Console.WriteLine("GP " + GP.Instance.PlayerData.growth_point+ " cards " + GP.Instance.PlayerData.user_cards.Length);
		Console.WriteLine(Commands.Show());
		Commands.Tap("BTN_OK");
		StartScene.RunIdle();
		Console.WriteLine("state " + Singleton<SummonsManager>.Instance.NowState);
		Console.WriteLine("GP " + GP.Instance.PlayerData.growth_point+ " cards " + GP.Instance.PlayerData.user_cards.Length);
		Console.WriteLine(Commands.Show());
	}
}
