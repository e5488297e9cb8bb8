/*
 * Five seconds after boot, the logo must have given way to the Title level and menu.
 */
using UnityEngine;
using Xunit;

public class StartupTests : GameTest
{
	[Fact]
	public void LogoLeadsToTheTitleMenu()
	{
		Run("seconds 5");
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.Equal(MenuGroupName.Title, Global.guiManagers[0].GetCurrentMenuGroupName());
	}
}
