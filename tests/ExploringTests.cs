/*
 * Checks how the selection panels react when a garrisoned civilian explores a building over 30
 * seconds of play. The selected building's panel should switch from the unexplored panel to the
 * explored one, and deselecting should hide both panels.
 */
using UnityEngine;
using Xunit;

public class ExploringTests : SceneFixture
{
    [Fact]
    public void BuildingExploredWhileSelectedSwitchesToTheExploredPanelAndLeavesNoneAfterDeselecting()
    {
        var scene = StartLevel();
        scene.selector.SelectGameObject(scene.warehouse);
        Assert.True(scene.unexploredPanel.activeSelf);

        scene.Garrison(scene.warehouse, "Civilian");
        Run(30);

        Assert.True(scene.warehouse.GetComponent<BuildingState>().explored);
        Assert.False(scene.unexploredPanel.activeSelf);
        Assert.True(scene.exploredPanel.activeSelf);
        scene.selector.OnDeselectCurrent();
        Assert.False(scene.unexploredPanel.activeSelf);
        Assert.False(scene.exploredPanel.activeSelf);
    }

    [Fact]
    public void BuildingExploredWhileAnotherIsSelectedLeavesThatBuildingsPanel()
    {
        var scene = StartLevel();
        scene.selector.SelectGameObject(scene.living);
        // The living building is the one selected, so exploring the warehouse must leave the
        // unexplored panel showing instead of swapping it.
        scene.Garrison(scene.warehouse, "Civilian");
        Run(30);

        Assert.True(scene.warehouse.GetComponent<BuildingState>().explored);
        Assert.True(scene.unexploredPanel.activeSelf);
        Assert.False(scene.exploredPanel.activeSelf);
    }
}
