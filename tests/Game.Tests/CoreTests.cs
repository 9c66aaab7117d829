using Xunit;

public class CoreTests
{
	[Fact]
	public void LoginBonusParceJoinsItsBlocks()
	{
		string json = "{\"check_login_bonus\":{\"num_results\":1,\"entry\":[{\"api_result\":1,\"days\":5}]},"
			+ "\"login_bonus_gift\":{\"num_results\":2,\"entry\":[{\"present_type\":1,\"value\":100},{\"present_type\":3,\"value\":2}]}}";

		Param.Login.BonusMst bonus = Param.Login.BonusMst.parce(json);

		Assert.Equal(5, bonus.days);
		Assert.Equal(2, bonus.items.Length);
		Assert.Equal(100, bonus.items[0].value);
		Assert.Null(bonus.web_data);
		// Without a check_login_bonus block the result is null, even when a gift block is there.
		Assert.Null(Param.Login.BonusMst.parce("{\"login_bonus_gift\":{\"num_results\":0,\"entry\":[]}}"));
	}
}
