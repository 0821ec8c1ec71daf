using Xunit;

public class StartupTests : AppTest
{
	[Fact]
	public void FirstRunReachesTheMenu()
	{
		FirstRunToMenu();
	}
}
