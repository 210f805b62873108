// The rules the encounters rest on: won fights stay won, blows counted once, difficulty, the
// bear leaving, the three-horn's crash window, and the smaller water and jungle pieces.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public partial class EncounterTests
{
	[Fact]
	public void TuroksOwnChargedSwingAndFullDrawLandOnAnEnemy()
	{
		// Turok starts three units left of the bear, which is made here without its cave; two
		// steps let both start.
		Cast(-3, 0);
		bear = Bear(0, 0);
		Engine.Step(2);
		// Turok is put one unit left of the bear, facing 7, the direction the tests' blows and
		// arrows use from the bear's left.
		turok.SetPosAndDir(At(bear).x - 1, At(bear).y, 7);
		turok.NCharge();
		// The swing is held for 45 steps before release, and 15 more steps let it land; the 57
		// below expects a full charge.
		Engine.Step(45);
		turok.NRelease();
		Engine.Step(15);
		// A full charge is the strongest blow, 3.
		Assert.Equal(57, bear.hp);
		// Turok steps four units back and draws; Until stops as soon as Bow(7) reports the full
		// draw.
		turok.SetPosAndDir(At(bear).x - 4, At(bear).y, 7);
		Host.Until(() => turok.Bow(7), "the bow is fully drawn");
		// Ten steps let the arrow fly and land, taking the bear from 57 to 51.
		Engine.Step(10);
		// A full draw is damage 6.
		Assert.Equal(51, bear.hp);
	}

	[Fact]
	public void WonFightsStayWonWhenTheLevelLoadsAgain()
	{
		// All four won flags are set before any orchestrator is made, so each starts with its
		// fight already won.
		Global.beatlevel1bear = true;
		Global.level1beatthreehorn = true;
		Global.beatlevel2crabs = true;
		Global.beatlevel3spidermen = true;
		// Turok starts at y 30, away from every arena trigger, until the loop below walks him in.
		Cast(0, 30);
		BearCave cave = Cave();
		BossThreeHorned th = ThreeHornArena(100);
		CrabArea crabs = CrabField(200);
		// Wave 1 and wave 3 hold one spider man each and wave 2 none, so the area has men of its
		// own to keep back.
		SpidermenArea spiders = SpiderPit(300, new[] { Spiderman(0) }, new Spidermen[0], new[] { Spiderman(1) });
		Engine.Step(2);
		// A won fight shows here as a hidden bear, crabs never spawned, or a door whose
		// PolygonCollider2D is a trigger, that is, passable.
		Assert.False(cave.bear.gameObject.activeSelf);
		Assert.True(th.door2.GetComponent<PolygonCollider2D>().isTrigger);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<Crab>());
		Assert.True(crabs.door.GetComponent<PolygonCollider2D>().isTrigger);
		Assert.True(spiders.door1.GetComponent<PolygonCollider2D>().isTrigger && spiders.door2.GetComponent<PolygonCollider2D>().isTrigger);
		// Turok is set on the cave (y 2), then the three-horn trigger, then the spider pit, for 20
		// steps each; none may spawn a boss, take his control or start a song.
		foreach (float x in new[] { 0f, 100f, 300f })
		{
			turok.transform.position = new Vector3(x, x == 0 ? 2 : 0, 0);
			Engine.Step(20);
		}
		Assert.Null(UnityEngine.Object.FindObjectOfType<ThreeHorn>());
		Assert.False(turok.cantcontrol);
		Assert.False(Global.playsong);
	}

	[Fact]
	public void ABlowCountsOnceAndTheNextWaitsOutTheHitWindow()
	{
		// The flag is cleared so the cave runs its fight instead of hiding the bear as in the
		// won-fights test.
		Global.beatlevel1bear = false;
		Cast(0, 5);
		Cave();
		turok.transform.position = new Vector3(0, 2, 0);
		Host.Until(() => hud.inboss2, "the bear fight starts", 3000);
		// The first two blows aim at where the bear stood when the fight began, saved once here.
		Vector2 at = bear.transform.position;
		TurokAttack a = Slash(at.x, at.y, 3);
		Assert.Equal(57, bear.hp);
		Assert.True(a.hit);
		// The same swing again, and a fresh one inside the 5 steps, are both ignored.
		a.gameObject.SetActive(true);
		Engine.Step(1);
		Slash(at.x, at.y, 3);
		Assert.Equal(57, bear.hp);
		// The extra 3 steps put the next blow past the window, and its charge of 2 takes 2, from
		// 57 to 55.
		Engine.Step(3);
		Slash(At(bear).x, At(bear).y, 2);
		Assert.Equal(55, bear.hp);
	}

	[Fact]
	public void DifficultyOneEnemiesKnockTurokBackWithoutHurting()
	{
		// Difficulty 1 reaches Cast through OnRaft.
		OnRaft(1);
		// The sawtooth gets a 2 by 2 bite box, is taken from the pool and added back 30 units
		// right of the raft.
		SawTooth st = Pooled<SawTooth>(p => Armed(p.attackprefab, 2, 2), e => e.Remove());
		st.Add();
		st.Setpos(30, 0);
		// A hittime above zero marks the knockback; hp staying at 100 shows it cost nothing.
		Host.Until(() => turok.hittime > 0, "the sawtooth bites", 3000);
		Assert.Equal(100, turok.hp);
	}

	[Fact]
	public void SawToothHeldBackCirclesWithoutLunging()
	{
		OnRaft();
		SawTooth st = Pooled<SawTooth>(p => Armed(p.attackprefab, 2, 2), e => e.Remove());
		// dontattack is set before Add, and 1500 steps later Turok has been neither knocked back
		// nor hurt.
		st.dontattack = true;
		st.Add();
		st.Setpos(raft.X + 30, raft.Y);
		Engine.Step(1500);
		Assert.Equal(0, turok.hittime);
		Assert.Equal(100, turok.hp);
	}

	[Fact]
	public void TheBearLeavesWhenTurokWalksOutHealsAndComesBack()
	{
		Global.beatlevel1bear = false;
		Cast(0, 5);
		Cave();
		turok.transform.position = new Vector3(0, 2, 0);
		Host.Until(() => hud.inboss2, "the bear fight starts", 3000);
		Slash(At(bear).x, At(bear).y, 3);
		Assert.Equal(57, bear.hp);
		// Putting Turok on the exit trigger is what sends the bear away.
		turok.transform.position = bearexit.transform.position;
		Host.Until(() => bear.gone, "the bear goes back to its den", 3000);
		Host.Until(() => !hud.inboss2, "the boss bar stops");
		// The bear goes from 57 back to 60 while Turok is away.
		Host.Until(() => bear.hp == 60, "the bear heals while Turok is away");
		turok.transform.position = new Vector3(0, 2, 0);
		Host.Until(() => hud.inboss2, "the bear comes back when Turok does");
		// When Turok returns, the leave flag is off and the fight still counts as not won.
		Assert.False(bear.leave);
		Assert.False(Global.beatlevel1bear);
	}

	[Fact]
	public void ThreeHornTakesOnlyOneHpABlowOutsideAWallCrash()
	{
		Cast(20, 5);
		ThreeHornArena(20);
		turok.transform.position = new Vector3(20, 0, 0);
		// The boss is looked up only once the VS card is gone.
		VersusGone();
		ThreeHorn th = UnityEngine.Object.FindObjectOfType<ThreeHorn>();
		// hitwall is private and read through reflection; false means the boss has not crashed
		// into a wall.
		Assert.False((bool)Get(th, "hitwall"));
		// A full-charge blow takes only 1 here, from 60 to 59.
		Slash(th.X, th.Y, 3);
		Assert.Equal(59, th.hp);
		// After six steps an arrow of strength 6 also takes only 1, from 59 to 58.
		Engine.Step(6);
		Shoot(th.X - 1, th.Y, 7, 6);
		Engine.Step(3);
		Assert.Equal(58, th.hp);
	}

	[Fact]
	public void CrabShellsBreakArrows()
	{
		Cast(0, 10);
		CrabField(0);
		Crab c = UnityEngine.Object.FindObjectsOfType<Crab>().First();
		// The arrow is shot one unit left of the crab; 3 steps bring it there, break it and leave
		// the crab alive.
		Arrow a = Shoot(At(c).x - 1, At(c).y, 7, 6);
		Engine.Step(3);
		Assert.True(a.broken);
		Assert.False(c.dead);
	}

	[Fact]
	public void MudSlowsTurokAndARollPassesThroughIt()
	{
		// At difficulty 3 the mud's hit below takes 10, from 100 to 90.
		Cast(0, 0, difficulty: 3);
		// The mudball is made at (3, 0) and sent from there along (-1, 0), toward Turok at the
		// origin.
		Mudball mud = Host.Make<Mudball>("mud", 3, 0);
		mud.New();
		mud.Direction2(3, 0, -1, 0);
		Host.Until(() => turok.mudtime > 0, "the mud hits");
		Assert.Equal(90, turok.hp);
		// Waits up to 200 steps for both the slow and the knockback to end, so the roll can start.
		Host.Until(() => turok.mudtime == 0 && turok.hittime == 0, "the mud wears off", 200);
		// Dodge(7) must start the roll, and the second mudball is launched 1.5 units right of
		// Turok, moving left into the roll.
		Assert.True(turok.Dodge(7));
		mud.New();
		mud.Direction2(turok.X + 1.5f, turok.Y, -1, 0);
		Engine.Step(30);
		// Thirty steps later the mud has neither slowed nor hurt him.
		Assert.Equal(0, turok.mudtime);
		Assert.Equal(90, turok.hp);
	}

	[Fact]
	public void FlyingHonkerCannotBeStruckWhileHigh()
	{
		Cast(0, 0);
		FlyingHonker fh = Host.Make<FlyingHonker>("FlyingHonker", 10, 5);
		// flyheight is private and read through reflection; the blow waits until the honker has
		// climbed above 3.
		Host.Until(() => (float)Get(fh, "flyheight") > 3, "the honker climbs");
		Slash(At(fh).x, At(fh).y, 3);
		Assert.False(fh.dead);
	}

	[Fact]
	public void TurtlePersonCannotBeStruckWhileSurfacing()
	{
		OnRaft();
		// The prefab needs no setup; removal only switches the copy off, and SetActive brings it
		// back.
		TurtlePerson tp = Pooled<TurtlePerson>(p => { }, e => e.gameObject.SetActive(false));
		tp.gameObject.SetActive(true);
		tp.SetPos(raft.X - 6, raft.Y + 2.5f, 1);
		// The first blow lands right after SetPos, while it is surfacing; 200 steps later it is
		// still there.
		Slash(At(tp).x, At(tp).y, 3);
		Engine.Step(200);
		Assert.True(tp.gameObject.activeSelf);
		// The same blow, once it is up, sinks it.
		Slash(At(tp).x, At(tp).y, 3);
		Host.Until(() => !tp.gameObject.activeSelf, "the turtle person sinks");
	}

	[Fact]
	public void BlockTurtleBobsUntilToldToDiveThenGoes()
	{
		// The turtle is made switched off, as the scene keeps it, and is shown after 5 steps.
		BlockTurtle bt = Off(Host.Make<BlockTurtle>("BlockTurtle", 0, 5));
		Engine.Step(5);
		bt.gameObject.SetActive(true);
		Engine.Step(30);
		Animator anim = bt.GetComponent<Animator>();
		// After 30 steps it plays its bobbing clip and is still early in it.
		Assert.Equal("blockturtle", anim.playing);
		Assert.True(anim.normalizedTime <= 2 / 11f);
		// Once told to dive, it stays for 20 steps and is gone within 10 more, with exactly one
		// sound played.
		bt.dive = true;
		Engine.Step(20);
		Assert.True(bt.gameObject.activeSelf);
		Host.Until(() => !bt.gameObject.activeSelf, "the turtle dives", 10);
		Assert.Single(bt.GetComponent<AudioSource>().oneShots);
	}
}
