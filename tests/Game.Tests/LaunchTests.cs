/*
 * A fresh start shows the menu with "Lvl 1" and the menu camera active in place of the main
 * camera.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class LaunchTests
{
    [Fact]
    public void LaunchShowsTheMenuWithTheLevelAndItsCamera()
    {
        SceneRun.Start();
        Assert.Equal("Lvl 1", SceneRun.Text("ScoringUI/Level"));
        Assert.True(SceneRun.Find("MenuCamera").activeInHierarchy);
        Assert.False(SceneRun.Find("MainCamera").activeInHierarchy);
    }
}
