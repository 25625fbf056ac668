/*
 * Launches the game and checks the boot path: the Boot scene first, then within World.StepUntil's
 * limit of 600 the MainMenu scene with its MainMenu component and only the Play and Settings
 * buttons.
 */
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {
	public class LaunchTests {
		[Fact]
		public void BootGoesThroughLoadingToTheMainMenu() {
			World.Launch();
			Assert.Equal("Boot", SceneManager.GetActiveScene().name);
			World.StepUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 600, "main menu");
			Assert.NotNull(World.Find<IXTADOR.Lanrirex.Menus.MainMenu>());
			Assert.Contains("buttons: Play, Settings", Commands.Screen());	// the data-table editor only in the development start
		}
	}
}
