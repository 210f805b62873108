/*
 * Runs Global's boot and scene flow end to end on the host and checks where each path lands: logo
 * screens, title menu, new game or continue, death and reload, next level with its save, credits,
 * and quit from the pause menu. ToTitle and ToLevel are the shared routes the later tests start
 * from. Each wait for a level reads Global's private turok field through Private, and that field
 * turning non-null is how the tests tell that Global has found the level's Turok.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Job 1: Global's boot and scene flow, from the boot object through the scenes it loads by name.</summary>
public class BootTests : HostTest
{
	static string Active { get { return SceneManager.GetActiveScene().name; } }

	/// <summary>
	/// Reads a non-public instance field of Global by name; a misspelt name makes GetField give
	/// null and the call throw.
	/// </summary>
	static T Private<T>(Global g, string field)
	{
		return (T)typeof(Global).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(g);
	}

	/// <summary>A level scene holding only what Global looks up, so the flow does not rest on the level's own jobs.</summary>
	static void PlainLevel(string name)
	{
		Engine.RegisterScene(name, () =>
		{
			Host.Make<Turok>("Turok");
			Host.Make<HUD>("HUD");
		});
	}

	Global ToTitle()
	{
		Global g = Host.Boot();
		Host.Until(() => Active == "TitleScreen", "the title screen");
		Engine.Step(5);
		return g;
	}

	Global ToLevel()
	{
		Global g = ToTitle();
		// From a fresh boot two p1jump presses start a new game, while ContinueKeepsTheSavedLevel,
		// with a save written, reaches its level with one.
		Host.Press("p1jump");
		Host.Press("p1jump");
		Host.Until(() => Private<Turok>(g, "turok") != null, "a level with Turok");
		return g;
	}

	[Fact]
	public void BootReachesTitleThenNewGameReachesLevelOneWithTurokFoundByGlobal()
	{
		Global g = Host.Boot();
		// Each logo holds for 180 steps: at 180 only unilogo shows, and at 360 ppglogo shows while
		// no MainMenu exists yet.
		Engine.Step(180);
		Assert.True(g.unilogo.activeSelf && !g.legallines.activeSelf && !g.ppglogo.activeSelf);
		Engine.Step(180);
		Assert.True(g.ppglogo.activeSelf && Object.FindObjectOfType<MainMenu>() == null);
		Host.Until(() => Active == "TitleScreen", "the title screen");
		Assert.False(g.logos.activeSelf);
		Engine.Step(5);
		Host.Press("p1jump");
		Host.Press("p1jump");
		Host.Until(() => Active == "newforest" && Private<Turok>(g, "turok") != null, "level 1 with Turok");
		Assert.Same(Object.FindObjectOfType<Turok>(), Private<Turok>(g, "turok"));
		Assert.Equal(1, Global.levelnum);
		Assert.False(Global.beatlevel1tutorial);
		Assert.False(g.loadingscreen.activeSelf);
	}

	[Fact]
	public void DeathFadesThenReloadsTheSameLevel()
	{
		Global g = ToLevel();
		Turok first = Private<Turok>(g, "turok");
		// Zero hp starts the death. Ninety steps later endsong is set while the HUD's darkalpha is
		// still 0, and the same level is then unloaded and loaded fresh with a Turok at 100 hp.
		first.hp = 0;
		Engine.Step(90);
		Assert.True(Global.endsong);
		Assert.Equal(0f, Object.FindObjectOfType<HUD>().darkalpha);
		Host.Until(() => first == null, "the level unloaded");
		Host.Until(() => Private<Turok>(g, "turok") != null, "the level reloaded");
		Assert.Equal("newforest", Active);
		Assert.Equal(100, Private<Turok>(g, "turok").hp);
	}

	[Fact]
	public void GotoLevelSavesThenLoadsTheNextLevel()
	{
		PlainLevel("newwater");
		Global g = ToLevel();
		Turok first = Private<Turok>(g, "turok");
		// Setting gotolevel writes the save file within three steps, then Global loads level 2 and
		// puts gotolevel back to 0.
		Global.gotolevel = 2;
		Engine.Step(3);
		Assert.True(File.Exists(Path.Combine(dataPath, "TurokSave", "TurokSaveData.dat")));
		Host.Until(() => first == null && Private<Turok>(g, "turok") != null, "level 2");
		Assert.Equal("newwater", Active);
		Assert.Equal(2, Global.levelnum);
		Assert.Equal(0, Global.gotolevel);
	}

	[Fact]
	public void ContinueKeepsTheSavedLevel()
	{
		PlainLevel("newjungle");
		// SavePoint saves levelnum 3, and levelnum is then set back to 1. Reading 3 again at the
		// title shows the save was loaded, and one press then opens newjungle, the scene
		// PlainLevel registered.
		Global.levelnum = 3;
		Global g = Host.Boot();
		Global.SavePoint();
		Engine.Step(1);
		Global.levelnum = 1;
		Host.Until(() => Active == "TitleScreen", "the title screen");
		Assert.Equal(3, Global.levelnum);
		Engine.Step(5);
		Host.Press("p1jump");
		Host.Until(() => Private<Turok>(g, "turok") != null, "the saved level");
		Assert.Equal("newjungle", Active);
	}

	[Fact]
	public void CreditsChosenOnTheTitleLoadThenReturnToTheTitleWhenDone()
	{
		Global g = ToTitle();
		// One p1pd press before p1jump picks the credits rather than a new game, and songs[2] is
		// then the clip on Global's AudioSource.
		Host.Press("p1pd");
		Host.Press("p1jump");
		Host.Until(() => Active == "Credits", "the credits");
		Credits c = Object.FindObjectOfType<Credits>();
		Assert.Same(g.songs[2], g.GetComponent<AudioSource>().clip);
		Assert.Null(Object.FindObjectOfType<MainMenu>());
		Host.Press("Cancel");
		Host.Until(() => Active == "TitleScreen", "the title screen again");
		Assert.True(c == null);
		Assert.NotNull(Object.FindObjectOfType<MainMenu>());
	}

	[Fact]
	public void QuitFromThePauseSavesAndReturnsToTheTitle()
	{
		// p1start opens the pause screen added to each level, and two p1pd presses with p1jump
		// pick the quit, which sets gotomainmenu at once; the flag is cleared once the title is
		// back.
		Host.LevelExtras = n => Host.Make<PauseScreen>("PauseScreen", 0, 0, p => p.volumebars = Host.Many<HUDIMAGE>(4, "volumebar"));
		Global g = ToLevel();
		Turok t = Private<Turok>(g, "turok");
		Host.Press("p1start");
		Host.Press("p1pd");
		Host.Press("p1pd");
		Host.Press("p1jump");
		Assert.True(Global.gotomainmenu);
		Host.Until(() => Active == "TitleScreen", "the title screen");
		Assert.True(t == null);
		Assert.True(File.Exists(Path.Combine(dataPath, "TurokSave", "TurokSaveData.dat")));
		Assert.False(Global.gotomainmenu);
	}
}
