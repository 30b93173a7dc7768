/*
 * Tests for the main menu and the loading screen, stepped frame by frame through Host. Menu builds
 * a level manager holding the saved level, an event system and a four-button main menu, and points
 * the ContinueButton component at the continue and new-game objects. The two menu tests run one
 * frame and check which buttons stay active, what is selected and where new game navigates upward.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
	/// <summary>The main menu: continue, new game, settings and exit buttons; returns continue, new game and exit.</summary>
	static GameObject[] Menu(string savedLevel)
	{
		Obj("Levels", null, typeof(LevelManager)).GetComponent<LevelManager>().currentLevel = savedLevel;
		Obj("EventSystem", null, typeof(EventSystem));
		var menu = Obj("MainMenu", null, typeof(MainMenu), typeof(SetFirstSelectedOnStart));
		var buttons = new[] { "ContinueButton", "NewGameButton", "SettingsButton", "ExitButton" };
		var go = System.Array.ConvertAll(buttons, name => Obj(name, menu, typeof(Button)));
		menu.GetComponent<SetFirstSelectedOnStart>().firstSelected = go[0];
		// The outer Host.Set targets what the inner call returns, so both fields land on the one
		// ContinueButton component added to go[0].
		Host.Set(Host.Set(go[0].AddComponent<ContinueButton>(), "continueButton", go[0]), "newGameButton", go[1]);
		return new[] { go[0], go[1], go[3] };
	}

	[Fact]
	public void WithoutASavedLevelContinueHidesAndNewGameIsSelectedUnderExit()
	{
		var b = Menu("");
		Host.Frame();
		Assert.False(b[0].activeSelf);
		Assert.True(b[2].activeSelf);
		// After the frame, new game has replaced continue in all three places: the current
		// selection, the event system's first selection and the menu's own firstSelected.
		Assert.Same(b[1], EventSystem.current.currentSelectedGameObject);
		Assert.Same(b[1], EventSystem.current.firstSelectedGameObject);
		Assert.Same(b[1], Object.FindAnyObjectByType<SetFirstSelectedOnStart>().firstSelected);
		Assert.Same(b[2].GetComponent<Button>(), b[1].GetComponent<Button>().navigation.selectOnUp);
	}

	[Fact]
	public void WithASavedLevelTheMenuStaysAsItIs()
	{
		var b = Menu("Level2");
		Host.Frame();
		Assert.True(b[0].activeSelf && b[2].activeSelf);
		Assert.Same(b[0], EventSystem.current.currentSelectedGameObject);
		Assert.Null(b[1].GetComponent<Button>().navigation.selectOnUp);
	}

	[Fact]
	public void TheLoadingScreenHidesItsImageAtStart()
	{
		var screen = Obj("LoadingScreen");
		// The screen is kept inactive until LoadingScreen is added; right after activation the
		// image is still enabled, and only the first frame turns it off.
		screen.SetActive(false);
		var image = Obj("Image", screen, typeof(Image)).GetComponent<Image>();
		screen.AddComponent<LoadingScreen>();
		screen.SetActive(true);
		Assert.True(image.enabled);
		Host.Frame();
		Assert.False(image.enabled);
	}
}
