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
		ACSaveData.Area.Point point = new ACSaveData.Area.Point();
		point.id = 7;
		point.state = 2;
		point.last_quest_id = 1001;

		ACSaveData.Area.Point copy = MemoryUtil.DeepCopy(point);

		Assert.NotSame(point, copy);
		Assert.Equal(7, copy.id);
		Assert.Equal(2, copy.state);
		Assert.Equal(1001, copy.last_quest_id);
	}
}
