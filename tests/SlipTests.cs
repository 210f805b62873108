/*
 * Regression tests, each building a small scene of the game's scripts through Host, stepping
 * frames with Engine.Step and checking one observed result: a second boss health trail, the bear's
 * healing cap, the camera's pillarbox on a wide screen, and a spike plant with Andar inside it.
 * Each test sets the statics and fields it depends on before the first step.
 */
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Slips in the given scripts that gave a wrong result, each seen through the real scripts.</summary>
public class SlipTests : HostTest
{
	static Turok MakeTurok(float x, float y)
	{
		// The tag is set in the setup callback, so scripts that search by the "Turok" tag can find
		// him.
		return Host.Make<Turok>("Turok", x, y, t => t.gameObject.tag = "Turok");
	}

	[Fact]
	public void SecondVanishingBossTrailFollowsItsOwnHpEvenWhenItMatchesTheFirstTrail()
	{
		// Set before any object is made, so the HUD and Turok start up in level 6.
		Global.levelnum = 6;
		MakeTurok(0, 0);
		HUD hud = Host.Make<HUD>("HUD", 0, 0, h =>
		{
			// Both extra boss bars are wired in the setup callback, before the HUD's first frame.
			h.newbosshp2 = Host.Make<BossHP>("bosshp2");
			h.newbosshp3 = Host.Make<BossHP>("bosshp3");
		});
		// Equal max hp, but the first boss is at 60 and the second is full, so the two trails
		// start apart.
		hud.vanishing1.maxhp = hud.vanishing2.maxhp = 100;
		hud.vanishing1.hp = 60;
		hud.vanishing2.hp = 100;
		Engine.Step(1);
		hud.StartBoss2();
		Engine.Step(40);
		// A full bar is 1.2 wide: 100 of 100 hp gives a scale of 1.2 after 40 frames.
		Assert.Equal(1.2f, hud.bosshealthyellow2.transform.localScale.x, 3);
		// A hit takes the second boss to the first trail's value.
		hud.vanishing2.hp = 60;
		// The second trail should settle at 60/100 of 1.2 = 0.72, the same as the first, and still
		// have tracked its own hp to get there.
		Engine.Step(50);
		Assert.Equal(0.6f * 1.2f, hud.bosshealthyellow2.transform.localScale.x, 3);
	}

	[Fact]
	public void BearHealsOnlyUpToItsMaxHpWhileTurokIsAway()
	{
		Global.level1startedbear = true;
		MakeTurok(0, 0);
		Host.Make<Andar>("Andar", -2, 0);
		Host.Make<FXPOOL>("FXPOOL");
		Host.Make<HUD>("HUD");
		// An empty effects array, so the bear has no effects to play.
		Bear bear = Host.Make<Bear>("Bear", 0, 0, b => b.effects = new fx[0]);
		Trigger exit = Host.Make<Trigger>("exittrigger", 50, 50);
		Host.Make<BearCave>("BearCave", 0, 0, c =>
		{
			c.bear = bear;
			c.exittrigger = exit;
			c.door = Host.Thing("door", 50, -50);
			c.door.AddComponent<PolygonCollider2D>();
			c.walkpos = Host.Thing("walkpos", 3, 0);
			c.telespot = Host.Thing("telespot", 0, 5);
		});
		// Turok stands in the cave, so the fight starts; the bear is hurt, and Turok walks out.
		Engine.Step(5);
		// Bear hurt to 10 hp, then Turok leaves through the exit trigger; 60 is the cap the assert
		// expects after it heals out of sight.
		bear.hp = 10;
		exit.turokhit = true;
		Host.Until(() => bear.gone, "the bear gone");
		Engine.Step(300);
		Assert.Equal(60, bear.hp);
	}

	[Fact]
	public void CaveViewOnAWideScreenIsPillarboxedTo16By9()
	{
		// Screen is static, so the finally block restores 1920 by 1080 for the other tests.
		try
		{
			// 16:9 at a height of 1080 is 1920 wide; 1920 / 2560 = 0.75 of the width, leaving (1 -
			// 0.75) / 2 = 0.125 on each side.
			Screen.width = 2560;
			Screen.height = 1080;
			MakeTurok(0, 0);
			Host.Make<Andar>("Andar", -1, 0);
			Host.Make<Camera>("Main Camera");
			Host.Make<CameraControl>("CameraControl");
			Host.Make<HUD>("HUD");
			Host.Make<BonePile>("BonePile", 20, 20);
			Host.Make<BossMoonLizard>("BossMoonLizard", 40, 40, b => b.lizardmen = new LizardMen[0]);
			Host.Make<CaveLevel>("CaveLevel");
			Engine.Step(1);
			Rect view = Object.FindObjectOfType<Camera>().rect;
			Assert.Equal(0.75f, view.width, 3);
			Assert.Equal(0.125f, view.x, 3);
		}
		finally
		{
			Screen.width = 1920;
			Screen.height = 1080;
		}
	}

	[Fact]
	public void AndarStandingInASpikePlantNeitherSetsItOffNorThrows()
	{
		MakeTurok(30, 30);
		Host.Make<Andar>("Andar", 0, 0);
		Host.Make<SpikePlant>("SpikePlant", 0, 0);
		Engine.Step(60);
		// Turok stands far off at (30, 30), so only Andar is in the plant; after 60 frames no
		// object named thornprefab may exist.
		Assert.DoesNotContain(Engine.AllObjects(), g => g.name.StartsWith("thornprefab"));
	}
}
