using System.Text;
using Xunit;

public class GZipTests
{
	[Fact]
	public void CompressThenDecompressGivesTheSameBytes()
	{
		byte[] data = Encoding.UTF8.GetBytes("{\"download_list\":{\"num_results\":0,\"entry\":[]}}");
		byte[] packed = GZip.compress(data);
		Assert.Equal(0x1f, packed[0]);
		Assert.Equal(data, GZip.decompress(packed));
	}
}
