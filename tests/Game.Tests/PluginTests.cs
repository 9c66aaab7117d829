using Xunit;

public class PluginTests
{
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
		// The array must be a new one, not shared with the source.
		Assert.NotSame(result.bounus_idxs, copy.bounus_idxs);
		Assert.Equal(new int[] { 4, 0, 7 }, copy.bounus_idxs);
	}
}
