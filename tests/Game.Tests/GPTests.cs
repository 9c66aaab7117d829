using UnityEngine;
using Xunit;

[Collection("Engine")]
public class GPTests
{
	static GP FreshGP()
	{
		EngineHost.Reset();
		return GP.Instance;
	}

	[Fact]
	public void GetMsgFillsUserCodesAndLineBreaksAndGivesEmptyForAMissingId()
	{
		FreshGP();
		UserCtrlCodeStore.Instance.setUserCtrlCode(0, 12);
		// User code 0 fills the level in message 2100000.
		Assert.Equal("Lv.12", GP.getMsg(2100000));

		UserCtrlCodeStore.Instance.setUserCtrlCode(0, 3);
		UserCtrlCodeStore.Instance.setUserCtrlCode(1, 4);
		UserCtrlCodeStore.Instance.setUserCtrlCode(2, 9);
		Assert.Equal("Some game data must be downloaded.\nFiles: 3  Wi-Fi: about 4 min  3G: about 9 min", GP.getMsg(503));

		Assert.Equal("Cancel", GP.getMsg(301));
		// An id with no message gives an empty string, not null or an exception.
		Assert.Equal(string.Empty, GP.getMsg(999));
	}

	[Fact]
	public void SaveBlocksGoUpAndComeBackThroughTheUserUpdate()
	{
		GP gp = FreshGP();
		// Start from an empty save so only the two blocks below hold data.
		GP.AC.clear();
		ACSaveDataUtil.savePlayArea(2, "bg_forest");
		ACSaveDataUtil.setAreaState(2, ACSaveData.Area.eAreaState.Show);
		// The save index of an area block is the AREA offset plus the area number, here AREA + 2.
		long area_key = (long)ACSaveData.eKeyOffset.AREA + 2;

		// The upload form of a block (as NetworkUtility packs update_save_data), answered back as user_save_data.
		string user_block = WWWManager.base64url_encode(GZip.compress(ACSaveDataUtil.toByte(0)));
		string area_block = WWWManager.base64url_encode(GZip.compress(ACSaveDataUtil.toByte(area_key)));
		string response = "{\"user_save_data\":{\"num_results\":2,\"entry\":["
			+ "{\"user_id\":1,\"save_index\":0,\"binary_data\":\"" + user_block + "\"},"
			+ "{\"user_id\":1,\"save_index\":" + area_key + ",\"binary_data\":\"" + area_block + "\"}]}}";

		// Cleared again so the asserted values can only come back through updateMasterUserData.
		GP.AC.clear();
		gp.updateMasterUserData(response);

		Assert.Equal(2, ACSaveDataUtil.getLastPlayArea());
		Assert.Equal("bg_forest", ACSaveDataUtil.getLastPlayBGName());
		Assert.Equal((int)ACSaveData.Area.eAreaState.Show, ACSaveDataUtil.getArea(2).area_state);
	}
}
