using Xunit;

public class SmokeTests : SceneTest
{
    [Fact]
    public void SceneStartsOnHome()
    {
        Scene.Load();
        Assert.Equal("HomeScreen", GUIController.instance.GetActivePanelName());
    }
}
