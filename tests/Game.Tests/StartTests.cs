using Xunit;

public class StartTests
{
    [Fact]
    public void LocalStartShowsTheStatsBar()
    {
        var scene = Play.Start();

        Assert.Equal("100", Play.Text("Essence"));
        Assert.Equal("10", Play.Text("Juice"));
        Play.NoErrors();
    }
}
