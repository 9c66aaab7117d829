using System.Collections;
using System.Text;
using MiniJSON;
using Xunit;

public class PluginTests
{
	[Fact]
	public void MiniJsonRapReadsValuesParsedByMiniJson()
	{
		string text = "{\"user_id\":1234,\"rate\":1.5,\"is_new\":true,\"name\":\"Alice\",\"ids\":[3,4,5],"
			+ "\"blob\":\"" + System.Convert.ToBase64String(Encoding.UTF8.GetBytes("a?b>c")).Replace('+', '-').Replace('/', '_') + "\"}";
		IDictionary json = Json.Deserialize(text) as IDictionary;

		Assert.Equal(1234, MiniJsonRap.getInt(json, "user_id"));
		Assert.Equal(1.5f, MiniJsonRap.getFloat(json, "rate"));
		Assert.True(MiniJsonRap.getBool(json, "is_new"));
		Assert.Equal("Alice", MiniJsonRap.getString(json, "name"));
		Assert.Equal(3, MiniJsonRap.getIList(json, "ids").Count);
		Assert.Equal("a?b>c", Encoding.UTF8.GetString(MiniJsonRap.getBase64URLBytes(json, "blob")));
		Assert.Equal(-1, MiniJsonRap.getInt(json, "missing"));
	}

	[Fact]
	public void MemoryUtilDeepCopyGivesAnEqualButSeparateObject()
	{
		Param.Battle.InQuestResultData result = new Param.Battle.InQuestResultData();
		result.area_id = 3;
		result.quest_id = 1002;
		result.bounus_idxs = new int[] { 4, 0, 7 };

		Param.Battle.InQuestResultData copy = MemoryUtil.DeepCopy(result);

		Assert.NotSame(result, copy);
		Assert.Equal(3, copy.area_id);
		Assert.Equal(1002, copy.quest_id);
		Assert.NotSame(result.bounus_idxs, copy.bounus_idxs);
		Assert.Equal(new int[] { 4, 0, 7 }, copy.bounus_idxs);
	}
}
