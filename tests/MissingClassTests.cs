/*
 * Builds small scenes with Host.Make, putting Turok (with his HUD), the class under test and the
 * parts it reads, then drives the engine with Engine.Step or Host.Until and checks the flags,
 * animator frames, sounds and positions that result. DiveFrames records dive animation frames
 * until the watched object switches itself off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The classes written from their callers, each run by the real scripts that use it.</summary>
public class MissingClassTests : HostTest
{
	/// <summary>Turok with the HUD that every level gives him.</summary>
	static Turok MakeTurok(float x, float y)
	{
		Host.Make<HUD>("HUD");
		return Host.Make<Turok>("Turok", x, y);
	}

	/// <summary>Runs until the object is switched off, keeping the dive frames its animator shows meanwhile.</summary>
	static int[] DiveFrames(GameObject gone, Animator look, Func<bool> diving)
	{
		List<int> frames = new List<int>();
		Host.Until(() =>
		{
			// normalizedTime times 11, rounded, gives the frame number (3/11 gives frame 3); a
			// frame is kept only while diving and the object is still active.
			if (diving() && gone.activeSelf) frames.Add((int)Math.Round(look.normalizedTime * 11));
			return !gone.activeSelf;
		}, gone.name + " gone");
		return frames.ToArray();
	}

	[Fact]
	public void BonePileTouchedByTurokSetsTheLevelsBoneFlagAndSaves()
	{
		// levelnum 4 makes bone4 the flag to expect, and clearing it first means only the pile can
		// set it.
		Global.levelnum = 4;
		Global.bone4 = false;
		Turok turok = MakeTurok(0, 0);
		BonePile pile = Host.Make<BonePile>("BonePile", 0, 0);
		Engine.Step(2);
		// The pile sits on Turok, so two steps are enough for the pickup to take control from him.
		Assert.True(turok.cantcontrol);
		Host.Until(() => !pile.gameObject.activeSelf, "the bones picked up");
		Assert.True(Global.bone4);
		Assert.True(Global.newsave);
		Assert.False(turok.cantcontrol || turok.pickingup);
	}

	[Fact]
	public void SnowBlockGainsSnowOnTheGiantFlyersLowPassAndLosesItWhenItLands()
	{
		MakeTurok(0, 40);
		Host.Make<Camera>("Main Camera");
		Host.Make<CameraControl>("CameraControl");
		// The intro flyby goes high down-left from the boss's start, then low back up-right over the block.
		SnowBossBlock block = Host.Make<SnowBossBlock>("SnowBossBlock", -28 * 0.625f, -28 * 0.375f, b =>
		{
			b.gameObject.tag = "BossSnow";
			b.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
		});
		Animator look = block.GetComponent<Animator>();
		GiantFlyingHonker boss = Host.Make<GiantFlyingHonker>("GiantFlyingHonker", 0, 0, g =>
		{
			g.attackprefabs = Enumerable.Range(0, 5).Select(i => Engine.Prefab<DinoAttack>("attack" + i)).ToArray();
			g.wtrigs = Host.Many<Trigger>(4, "wtrig", 0, 60);
			g.windtrigger = Host.Make<Trigger>("windtrigger", 0, 60);
			g.bossmiddle = Host.Thing("bossmiddle", 10, 10);
			g.gamestate = "start";
		});
		Host.Until(() => boss.transform.position.x < -50, "the high pass over");
		Assert.Equal(0f, look.normalizedTime);
		Host.Until(() => boss.gamestate == "flydownmiddle", "the low pass over");
		Assert.Equal(1 / 4f, look.normalizedTime);
		Host.Until(() => boss.gamestate == "standing", "the landing");
		Assert.Equal(0f, look.normalizedTime);
	}

	[Fact]
	public void TurtlePersonsTurtleIdlesThenDivesWithItAndDisappears()
	{
		MakeTurok(0, 10);
		Host.Make<FXPOOL>("FXPOOL");
		Host.Make<Raft>("Raft", 0, 0);
		TurtlePerson person = Host.Make<TurtlePerson>("TurtlePerson", 6, 0);
		Turtle turtle = Object.FindObjectsOfType<Turtle>().Single();
		Animator look = turtle.GetComponent<Animator>();
		Engine.Step(80);
		// While idle, the turtle shows frame 1 or frame 2 of the 11.
		Assert.Contains(look.normalizedTime * 11, new[] { 1f, 2f });
		// A charge-5 attack placed on the person starts the turtle's dive.
		Host.Make<TurokAttack>("TurokAttack", person.transform.position.x, person.transform.position.y, a =>
		{
			a.gameObject.tag = "TurokAttack";
			a.gameObject.AddComponent<BoxCollider2D>();
			a.charge = 5;
		});
		int[] frames = DiveFrames(turtle.gameObject, look, () => turtle.dive);
		// Distinct checks which frames were shown and in what order, not how many steps each
		// lasted.
		Assert.Equal(new[] { 3, 4, 5, 6, 7, 8 }, frames.Distinct());
		Assert.False(person.gameObject.activeSelf);
	}

	[Fact]
	public void BlockTurtleSplashesDivesAndSwitchesItselfOff()
	{
		BlockTurtle turtle = Host.Make<BlockTurtle>("BlockTurtle", 5, 5);
		Animator look = turtle.GetComponent<Animator>();
		Engine.Step(100);
		Assert.Contains(look.normalizedTime * 11, new[] { 1f, 2f });
		turtle.dive = true;
		// One step lets the dive start before sampling, because DiveFrames is told here that every
		// frame counts as diving.
		Engine.Step(1);
		int[] frames = DiveFrames(turtle.gameObject, look, () => true);
		// Range(3, 6) gives frames 3 to 8, and each one must last exactly four samples, so 24
		// values in all.
		Assert.Equal(Enumerable.Range(3, 6).SelectMany(f => Enumerable.Repeat(f, 4)), frames);
		// The splash is a single one-shot, and it must be the first sound in the list.
		Assert.Equal(turtle.sounds[0], turtle.GetComponent<AudioSource>().oneShots.Single().Key);
	}

	[Fact]
	public void DeathlessGroundPoundKnocksAndarBack()
	{
		MakeTurok(11, 2);
		Host.Make<FXPOOL>("FXPOOL");
		Andar andar = Host.Make<Andar>("Andar", -20, -20);
		Deathless boss = Host.Make<Deathless>("Deathless", 0, 0, d =>
		{
			d.diagshockprefabs = Enumerable.Range(0, 4).Select(i => Engine.Prefab<Shockwave>("diagshock" + i)).ToArray();
			d.quakefx = Host.Many<fx>(2, "quakefx", 0, 0);
		});
		Engine.Step(5);
		// One cell toward Turok, onto the board: the landing is a ground pound, felt anywhere.
		boss.gamestate = "directjump";
		Host.Until(() => boss.gamestate == "land", "the landing");
		// Andar has not moved yet, so any later shift comes from the landing.
		Assert.Equal(new Vector3(-20, -20, 0), andar.transform.position);
		Engine.Step(20);
		// After 20 steps Andar must be more than 0.1 left of his start.
		Assert.True(andar.transform.position.x < -20.1f, "Andar at " + andar.transform.position);
	}
}
