/*
 * Checks the start menu. PlayerAnim reads the name of the animation on track 0 of the menu
 * player's Spine skeleton, and Gauge reads the oil gauge's fill; the tests expect both to follow
 * levelsWon when StartMenu loads. Other tests drive the Play loader, the entrance after a win, the
 * reset modal, the sound slider and the order in which Escape closes panels. Several tests mark
 * TutorialComplete in the save before Boot.
 */
using Brinonor.OilHunt2;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityToolbag;
using Xunit;

namespace Tests
{
	public class MenuTests : GameTest
	{
		static string PlayerAnim()
		{
			// GetCurrent(0) returns the current entry on track 0, or null when nothing plays
			// there, in which case this line throws.
			return StartMenu.Instance.Player.SpineSprite.AnimationState.GetCurrent(0).Animation.Name;
		}

		static SpriteFill Gauge()
		{
			return "World/Oil Gauge".FindByScenePath().GetComponent<SpriteFill>();
		}

		[Fact]
		public void MenuAfterBootShowsTheSadPlayerUntilALevelIsWon()
		{
			AppManager app = Boot();
			Frames(2);
			Assert.Equal("beachSad", PlayerAnim());
			Assert.Equal(0f, Gauge().FillAmount);
			Assert.False("World/Lighthouse".FindByScenePath().activeSelf);

			// The new levelsWon shows up once StartMenu is reloaded. The test then expects an
			// animation whose name starts with beachHappy, a full gauge, and the player standing
			// at the Player Position marker.
			app.PlayerData.levelsWon.Value = 1;
			SceneManager.LoadScene("StartMenu");
			Frames(2);

			Assert.StartsWith("beachHappy", PlayerAnim());
			Assert.Equal(1f, Gauge().FillAmount);
			Assert.Equal("World/Player Position".FindByScenePath().transform.position, StartMenu.Instance.Player.transform.position);
		}

		[Fact]
		public void PlayReachesTheGameSceneAfterTheLoader()
		{
			AppManager app = Boot();
			Frames(2);
			UILevelProgress loader = StartMenu.Instance.UI.LevelProgress;

			Click("Canvas/Buttons/Play");
			bool loaderShown = false;
			for (int i = 0; i < 1200 && SceneManager.GetActiveScene().name != "Game"; i++)
			{
				// Checked on every frame, because the loader only has to be active at some point
				// before Game loads. The null check covers a menu with no loader.
				Frames(1);
				loaderShown |= loader != null && loader.gameObject.activeInHierarchy;
			}

			Assert.Equal("Game", SceneManager.GetActiveScene().name);
			Assert.True(loaderShown);
			Assert.True(app.GetParameter<bool>("UsePlayerLevel"));
			Assert.True(app.GetParameter<bool>("IsAnimating"));
		}

		[Fact]
		public void EntranceAfterAWinFillsTheGaugeAndShowsTheButtons()
		{
			new SaveManager().SetValue("TutorialComplete", true);
			AppManager app = Boot();
			app.PlayerData.levelsWon.Value = 1;
			// Set before StartMenu reloads. The assertions expect the ship to start full with the
			// buttons hidden; after 400 frames the ship must be empty, the gauge full, the buttons
			// interactive, and IsAnimating removed.
			app.SetParameter("IsAnimating", true);
			app.SetParameter("DidPlayerLose", false);
			SceneManager.LoadScene("StartMenu");
			Frames(2);
			UIStartMenu ui = StartMenu.Instance.UI;
			Balloon ship = "Balloon(Clone)".FindByScenePath().GetComponent<Balloon>();

			Assert.False(ui.ButtonRoot.activeSelf);
			Assert.Equal(1f, ship.Fill);

			Frames(400);

			Assert.Equal(1f, Gauge().FillAmount);
			Assert.Equal(0f, ship.Fill);
			Assert.True(ui.ButtonRoot.activeSelf && ui.ButtonGroup.interactable);
			Assert.Equal("World/Player Position".FindByScenePath().transform.position, StartMenu.Instance.Player.transform.position);
			Assert.False(app.HasParameter("IsAnimating"));
		}

		[Fact]
		public void ResetThroughTheModalClearsProgress()
		{
			new SaveManager().SetValue("TutorialComplete", true);
			AppManager app = Boot();
			app.PlayerData.levelsWon.Value = 3;
			// Saved first, so the reset has to clear stored progress too, which the fresh load of
			// levels below checks.
			app.DataSave();
			Frames(2);

			// Pressing Reset while the popup is closed must not open the modal. Only after Open
			// and 30 frames does Reset bring the modal up, which Yes then confirms.
			Click("Canvas/Buttons/Popup/Menu/Reset");
			Assert.False(app.Modal.IsShowing);
			Click("Canvas/Buttons/Popup/Open");
			Frames(30);
			Click("Canvas/Buttons/Popup/Menu/Reset");
			Click("App Manager/Canvas/Modal/Yes");
			Frames(2);

			Assert.Equal(0, app.PlayerData.levelsWon.Value);
			Assert.Equal(0, new SaveManager().LoadData().levels);
			Assert.Equal("beachSad", PlayerAnim());
		}

		[Fact]
		public void SoundToggleMutesAndIsSaved()
		{
			AppManager app = Boot();
			Click("Canvas/Buttons/Settings");
			GameObject toggle = "Canvas/Settings/Sounds".FindByScenePath();
			TextMeshProUGUI label = "Canvas/Settings/Sounds/Label".FindByScenePath().GetComponent<TextMeshProUGUI>();
			Assert.Equal("On", label.text);

			// Setting a Unity Slider's value raises its change event at once, so the checks below
			// run without stepping a frame.
			toggle.GetComponent<Slider>().value = 0f;

			Assert.Equal(0f, AudioListener.volume);
			Assert.False(app.PlayerData.sounds.Value);
			Assert.False(new SaveManager().LoadData().sounds);
			Assert.Equal("Off", label.text);
		}

		[Fact]
		public void EscapeClosesTheLastOpenedPanelFirst()
		{
			new SaveManager().SetValue("TutorialComplete", true);
			Boot();
			// Settings is opened, then the Store. The first Escape must close the Store, the panel
			// opened last, and the second must close Settings.
			Click("Canvas/Buttons/Settings");
			Click("Canvas/Buttons/Store");
			Frames(30);
			Input.PressKey(KeyCode.Escape);
			Frames(30);
			Assert.False("Canvas/Store".FindByScenePath().activeSelf);
			Assert.True("Canvas/Settings".FindByScenePath().activeSelf);

			Input.PressKey(KeyCode.Escape);
			Frames(1);
			Assert.False("Canvas/Settings".FindByScenePath().activeSelf);

			// Settings closed by its button under the Store: Escape still reaches the Store.
			Click("Canvas/Buttons/Settings");
			Click("Canvas/Buttons/Store");
			Frames(30);
			Click("Canvas/Settings/Close");
			Input.PressKey(KeyCode.Escape);
			Frames(30);
			Assert.False("Canvas/Store".FindByScenePath().activeSelf);
		}
	}
}
