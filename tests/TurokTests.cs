/*
 * Behaviour tests for the Turok player script. Each one builds him with the effects pool and a
 * HUD, or boots a level, then drives named inputs or his public script calls frame by frame. It
 * checks position, facing, hp, ammo, HUD frames, and the one-shot flags that other scripts
 * consume. Helpers wrap spawning, stick input, enemy hitboxes and jump peaks. The hud field is set
 * by Player, so tests that check the HUD must call Player first.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The player through the real Turok on the stand-in engine: in the boot scene beside the effects
/// pool and a HUD, or in a level that Global (or the scene loader) brings in.
/// </summary>
public class TurokTests : HostTest
{
	/// <summary>
	/// Set by each Player call; it stays null until Player runs.
	/// </summary>
	HUD hud;

	public TurokTests()
	{
		// A new campaign wears no armour; the statics' own default is the bear armour.
		Global.armornum = 0;
	}

	/// <summary>Turok at (x, y) with the effects pool and a HUD, his wake-up skipped.</summary>
	Turok Player(float x = 0, float y = 0, bool awake = true)
	{
		// The pool and HUD are made before Turok, so both are present on his first frame.
		Make<FXPOOL>("FXPOOL");
		hud = Make<HUD>("HUD");
		Turok t = Make<Turok>("Turok", x, y);
		// One step lets Turok start, and a second step applies SkipWakup, so the test begins with
		// him standing.
		Engine.Step(1);
		if (awake)
		{
			t.SkipWakup();
			Engine.Step(1);
		}
		return t;
	}

	static T Make<T>(string name, float x = 0, float y = 0, Action<T> setup = null) where T : Component
	{
		// Static so the static helpers below can spawn through it too.
		return Host.Make<T>(name, x, y, setup);
	}

	static void Stick(float h, float v)
	{
		// The axes keep their values until changed, which is why tests reset them with Stick(0,
		// 0).
		Input.SetAxis("p1lsh", h);
		Input.SetAxis("p1lsv", v);
	}

	/// <summary>The frame a HUD image shows (its animator time times frames + 1).</summary>
	static int Frame(HUDIMAGE i)
	{
		// Rounding absorbs float error; in these tests the arrow count shows 11 at 10 arrows and
		// 10 at 9, one above the ammo.
		return (int)Math.Round(i.GetComponent<Animator>().normalizedTime * (i.numframes + 1));
	}

	static Arrow[] Flying()
	{
		// Andar's arrows are excluded, so counts cover only Turok's shots.
		return Object.FindObjectsOfType<Arrow>().Where(a => !a.andararrow).ToArray();
	}

	static TurokAttack Hitbox()
	{
		// Null between swings, which the tests poll for.
		return Object.FindObjectOfType<TurokAttack>();
	}

	/// <summary>An enemy hitbox (a trigger box), started once and parked as its pool keeps it.</summary>
	static DinoAttack Bite(int damage, Action<DinoAttack> setup = null)
	{
		// Made at y = -500, so it touches nothing until Strike moves it; the trigger collider is
		// added in setup, before the hitbox starts.
		DinoAttack a = Make<DinoAttack>("bite", 0, -500, d =>
		{
			d.damage = damage;
			d.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
			setup?.Invoke(d);
		});
		Engine.Step(3);
		return a;
	}

	/// <summary>Sends the hitbox at (x, y) going direction d, as an enemy does each attack.</summary>
	static void Strike(DinoAttack a, float x, float y, int d)
	{
		// Reset, SetPos and SetActive run in that order, re-arming and placing the hitbox before
		// it is enabled; one step lets the contact resolve.
		a.Reset();
		a.SetPos(x, y, d);
		a.gameObject.SetActive(true);
		Engine.Step(1);
	}

	float Peak(Turok t, int hold)
	{
		// Holds jump for hold frames, then releases it, and records the highest Jumpheight. The
		// loop runs at least 3 frames so a jump that has not lifted yet is not read as a landing,
		// and it stops on landing or after 150 frames.
		float peak = 0;
		Input.SetButton("p1jump", true);
		for (int i = 0; i < 150 && (i < 3 || t.Jumpheight() > 0); i++)
		{
			Input.SetButton("p1jump", i < hold);
			Engine.Step(1);
			peak = Mathf.Max(peak, t.Jumpheight());
		}
		Input.SetButton("p1jump", false);
		// Two steps after release let the landing settle before the next jump.
		Engine.Step(2);
		return peak;
	}

	// ---- control from the input names ------------------------------------------------------

	[Fact]
	public void HoldingTheStickRightRunsHimRight()
	{
		Turok t = Player();
		Input.SetAxis("p1lsh", 1);
		Engine.Step(20);
		// Twenty frames at full right give x = 2, which is 0.1 per frame; he faces 7.
		Assert.Equal(2f, t.X, 2);
		Assert.Equal(0f, t.Y, 3);
		Assert.Equal(7, t.dir);
		Assert.True(t.hasmoved);
	}

	[Fact]
	public void DownOnTheStickIsDownALightPushWalksTheDeadZoneStandsAndMudSlows()
	{
		Turok t = Player();
		Stick(0, 1);
		Engine.Step(10);
		Assert.Equal(1, t.dir);
		// A stick value of +1 on v moves him down, facing 1: y = -0.625 after 10 frames, so the
		// vertical pace is 0.625 of the 0.1 horizontal pace.
		Assert.Equal(-1f * 0.625f, t.Y, 2);
		Stick(-0.4f, 0);
		Engine.Step(10);
		Assert.Equal(3, t.dir);
		// A push of -0.4 moves him at 0.04 per frame, so 10 frames give x = -0.4, facing 3.
		Assert.Equal(-0.4f, t.X, 2);
		Stick(0.15f, -0.15f);
		Engine.Step(10);
		// 0.15 on each axis falls in the dead zone, so neither his position nor his facing
		// changes.
		Assert.Equal(-0.4f, t.X, 2);
		Assert.Equal(3, t.dir);
		// Mud from a mudball halves his pace while it lasts.
		t.mudtime = 60;
		Stick(1, 0);
		Engine.Step(10);
		// Ten frames at full right move him only 0.5, from -0.4 to 0.1, which is half the 0.1
		// pace.
		Assert.Equal(0.1f, t.X, 2);
	}

	[Fact]
	public void HeldJumpGoesHigherThanATap()
	{
		Turok t = Player();
		float tap = Peak(t, 1);
		Assert.Equal(0f, t.Jumpheight());
		float held = Peak(t, 40);
		// A 1-frame tap peaks between 1 and 1.4; a 40-frame hold must peak at least 0.3 higher,
		// but no higher than 2.
		Assert.InRange(tap, 1f, 1.4f);
		Assert.InRange(held, tap + 0.3f, 2f);
		Assert.Equal(0f, t.Jumpheight());
	}

	[Fact]
	public void RollCarriesHimAlongTheStickInvincible()
	{
		Turok t = Player();
		Stick(-1, 1);
		// The stick is held down-left at the press and released right after; the roll keeps that
		// direction (facing 2), carrying him 1.2–1.6 left and 0.7–1 down, invincible until it ends
		// within 20 frames.
		Host.Press("p1roll");
		Stick(0, 0);
		Assert.True(t.invincible);
		Engine.Step(20);
		Assert.False(t.invincible);
		Assert.Equal(2, t.dir);
		Assert.InRange(t.X, -1.6f, -1.2f);
		Assert.InRange(t.Y, -1f, -0.7f);
	}

	[Fact]
	public void AChargedSwingAtATrainingDummyDealsTheCharge()
	{
		trainingdummy d = Make<trainingdummy>("dummy", 1.5f, 0, x => x.strength = 2);
		Turok t = Player();
		t.SetPosAndDir(0, 0, 7);
		Input.SetButton("p1normal", true);
		// A 45-frame hold puts him in melee mode; on release the hitbox carries charge 3, which
		// breaks a strength-2 dummy 1.5 ahead.
		Engine.Step(45);
		Assert.True(t.meleemode);
		Input.SetButton("p1normal", false);
		Host.Until(() => Hitbox() != null, "the hitbox", 20);
		Assert.Equal(3, Hitbox().charge);
		Engine.Step(2);
		Assert.True(d.broken);
	}

	[Fact]
	public void TapsInTheComboWindowGrowToFullStrengthAndABounceEndsTheCombo()
	{
		Turok t = Player();
		t.SetPosAndDir(0, 0, 7);
		// Each tap after the previous swing ends raises the charge by one: 1, then 2, then 3.
		for (int charge = 1; charge <= 3; charge++)
		{
			Host.Press("p1normal");
			Host.Until(() => Hitbox() != null, "swing " + charge, 20);
			Assert.Equal(charge, Hitbox().charge);
			Host.Until(() => !t.meleemode, "the swing's end", 30);
		}
		// A hard target throws the blow back: the combo ends and the hint flag is short-lived.
		trainingdummy hard = Make<trainingdummy>("hard", t.X + 1.5f, 0, x => x.strength = 3);
		Host.Press("p1normal");
		Host.Until(() => t.attackbounce, "the bounce", 30);
		Assert.False(hard.broken);
		// Charge, strength wait and bounce must all clear before a tap starts again at charge 1.
		Host.Until(() => t.attackcharge == 0 && t.attackstrengthwait <= 0 && !t.attackbounce, "the combo's end", 30);
		Host.Press("p1normal");
		Host.Until(() => Hitbox() != null, "a fresh swing", 20);
		Assert.Equal(1, Hitbox().charge);
	}

	[Fact]
	public void FiringSpendsAnArrowAndTheHudShowsIt()
	{
		Turok t = Player();
		Assert.Equal(11, Frame(hud.arrowcount));
		// Stick up-right at release: the arrow flies in direction 6 with strength 6, ammo falls
		// from 10 to 9, and the HUD frame from 11 to 10.
		Stick(1, -1);
		Input.SetButton("p1bow", true);
		Engine.Step(55);
		Assert.True(t.ChargingBow());
		Input.SetButton("p1bow", false);
		Engine.Step(1);
		Arrow a = Assert.Single(Flying());
		Assert.Equal(6, a.direction);
		Assert.Equal(6, a.strength);
		Assert.Equal(9, t.arrowammo);
		Assert.Equal(10, Frame(hud.arrowcount));
	}

	[Fact]
	public void AShortDrawLobsAWeakArrowAndNoAmmoDrawsNothing()
	{
		Turok t = Player();
		// p1bow2 is an axis: a 10-frame draw on it gives a strength-1 arrow.
		Input.SetAxis("p1bow2", 1);
		Engine.Step(10);
		Input.SetAxis("p1bow2", 0);
		Engine.Step(1);
		Assert.Equal(1, Assert.Single(Flying()).strength);
		// With no ammo the draw never starts, and the one arrow already flying stays the only one.
		t.arrowammo = 0;
		Input.SetButton("p1bow", true);
		Engine.Step(10);
		Assert.False(t.ChargingBow());
		Input.SetButton("p1bow", false);
		Engine.Step(1);
		Assert.Single(Flying());
	}

	[Fact]
	public void SwitchCyclesTheArrowKindsHeHasAndPoisonSpendsBerries()
	{
		// Flint and the level-3 poison flag unlock the fire and poison kinds; one berry pays for
		// one poison shot.
		Global.foundflint = true;
		Global.beatlevel3findpoison = true;
		Global.numberries = 1;
		Turok t = Player();
		Host.Press("p1switch");
		Assert.Equal(1, t.arrowtype);
		// Type 1 is poison, shown as HUD frame 2, one above the type.
		Assert.Equal(2, Frame(hud.arrowtype));
		Host.Press("p1bow", 30);
		Assert.True(Assert.Single(Flying()).poison);
		Assert.Equal(0, Global.numberries);
		// Out of berries he falls back to plain arrows, and the switch skips poison.
		Assert.Equal(0, t.arrowtype);
		Host.Press("p1switch");
		// With no berries the switch goes from 0 to 2 (fire, frame 3), skipping 1, and the next
		// switch wraps back to 0.
		Assert.Equal(2, t.arrowtype);
		Assert.Equal(3, Frame(hud.arrowtype));
		Host.Press("p1bow", 30);
		Assert.Contains(Flying(), a => a.fire);
		Host.Press("p1switch");
		Assert.Equal(0, t.arrowtype);
		Assert.Equal(1, Frame(hud.arrowtype));
	}

	[Fact]
	public void InteractGathersLandedArrowsInReach()
	{
		Turok t = Player();
		Host.Press("p1bow", 5);
		// The arrow lands with ammo at 9; standing on it and pressing interact picks it up,
		// bringing ammo back to 10 and the HUD frame to 11.
		Host.Until(() => Flying()[0].hit, "the arrow to land", 200);
		Arrow a = Flying()[0];
		Assert.Equal(9, t.arrowammo);
		t.SetPosAndDir(a.transform.position.x, a.transform.position.y, 0);
		Engine.Step(2);
		Host.Press("p1interact");
		Assert.Equal(10, t.arrowammo);
		Assert.Equal(11, Frame(hud.arrowcount));
		Assert.Empty(Flying());
	}

	[Fact]
	public void InteractAtAClimbTriggerClimbsOntoTheLedge()
	{
		// The trigger sits at his spawn point, so he touches it from the start; he ends the climb
		// facing 4 on climb level 2.
		Make<ClimbTrigger>("climb", 0, 0, c => { c.dir = 4; c.climblevel = 2; });
		Turok t = Player();
		Assert.True(t.touchingclimb);
		Host.Press("p1interact");
		Host.Until(() => t.startclimb, "the climb's end", 100);
		Assert.Equal(-0.45f, t.X, 2);
		// The climb leaves him at x = -0.45 and y = 2.7 scaled by the 0.625 vertical factor.
		Assert.Equal(2.7f * 0.625f, t.Y, 2);
		Assert.Equal(2, t.climblevel);
		Assert.Equal(4, t.dir);
	}

	[Fact]
	public void RunningIntoAJumpDownDropsHimToItsLevel()
	{
		// A trigger ledge 1.2 to his right, facing 7, that drops him to level 1.
		Make<JumpDown>("ledge", 1.2f, 0, j =>
		{
			j.dir = 7;
			j.climblevel = 1;
			j.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
		});
		Turok t = Player();
		// Starting on level 3 makes this ledge a drop; the fall shows as a Jumpheight above 0, and
		// he lands 2.5–4.5 along.
		t.climblevel = 3;
		Input.SetAxis("p1lsh", 1);
		Host.Until(() => t.Jumpheight() > 0, "the drop", 30);
		Input.SetAxis("p1lsh", 0);
		Host.Until(() => t.startjumpdown, "the landing", 100);
		Assert.Equal(0f, t.Jumpheight());
		Assert.Equal(1, t.climblevel);
		Assert.InRange(t.X, 2.5f, 4.5f);
	}

	[Fact]
	public void HeLiftsARockAimsItAlongTheGridAndThrowsIt()
	{
		Turok t = Player(1.6f, 0);
		t.SetPosAndDir(1.6f, 0, 7);
		// CrabArea's grid: x steps right-up, y steps right-down.
		Vector2[] grid = new Vector2[9];
		for (int i = 0; i < 9; i++)
		{
			// Cell (x, y) is index x + 3y; for example, index 5 is (2, 1) at (3.75, 0.7475).
			grid[i] = new Vector2(1.25f * (i % 3) + 1.25f * (i / 3), 0.7475f * (i % 3) - 0.7475f * (i / 3));
		}
		Rock r = Make<Rock>("rock");
		// The rock sits at cell (1, 1), grid[4] = (2.5, 0), which is 0.9 right of him; the first
		// target (2, 2) is grid[8] at (5, 0), straight along his facing.
		r.SetGrid(grid, 3, 3, new int[9], 1, 1);
		Engine.Step(2);
		Assert.True(t.touchingrock);
		Host.Press("p1interact");
		Assert.True(r.throwtarget);
		Assert.Equal((2, 2), (r.throwx, r.throwy));
		// Pushing up-left moves the target from (2, 2) to (2, 1), which is grid[5]; the rock lands
		// there, and the landing asks for a shake of 5.
		Stick(-1, -1);
		Engine.Step(2);
		Stick(0, 0);
		Assert.Equal((2, 1), (r.throwx, r.throwy));
		Host.Press("p1interact");
		Assert.True(r.thrown);
		Host.Until(() => !r.thrown, "the landing", 40);
		Assert.Equal((2, 1), (r.gx, r.gy));
		Assert.Equal(grid[5].x, r.transform.position.x, 2);
		Assert.Equal(5, t.shakecamera);
	}

	// ---- scripted calls ----------------------------------------------------------------------

	[Fact]
	public void CantMoveLocksTheStickButLetsARollAndADrawnBowFinish()
	{
		Turok t = Player();
		t.CantMove();
		Input.SetAxis("p1lsh", 1);
		Engine.Step(5);
		Assert.Equal(0f, t.X);
		Assert.True(t.cantcontrol);
		t.CanMove();
		// The stick is still held right: a roll pressed while he is free runs its course through a
		// CantMove call each frame, carrying him about 2 along.
		Host.Press("p1roll");
		for (int i = 0; i < 18; i++)
		{
			t.CantMove();
			Engine.Step(1);
		}
		Assert.InRange(t.X, 1.8f, 2.2f);
		t.CanMove();
		Input.SetAxis("p1lsh", 0);
		Input.SetButton("p1bow", true);
		Engine.Step(30);
		// A bow drawn for 30 frames before the lock still fires on release, leaving 9 arrows.
		t.CantMove();
		Input.SetButton("p1bow", false);
		Engine.Step(1);
		Assert.Single(Flying());
		Assert.Equal(9, t.arrowammo);
	}

	[Fact]
	public void APressIsKeptForAScriptThatUnlocksHimAfterHisOwnStep()
	{
		Turok t = Player();
		t.CantMove();
		Input.SetButton("p1jump", true);
		Engine.Step(1);
		// CanMove comes after the step in which jump was pressed, yet two steps later he is in the
		// air.
		t.CanMove();
		Engine.Step(2);
		Assert.True(t.Jumpheight() > 0);
	}

	[Fact]
	public void WalkReturnsTrueOnArrivalAndWaitsOutARoll()
	{
		Turok t = Player();
		t.CantMove();
		Vector2 target = new Vector2(2, 1);
		int steps = 0;
		// Walk is called once per frame until it reports arrival; (2, 1) is reached exactly, in 20
		// to 40 frames.
		while (!t.Walk(target))
		{
			Engine.Step(1);
			Assert.True(++steps < 60, "never arrived");
		}
		Assert.InRange(steps, 20, 40);
		Assert.Equal((2f, 1f), (t.X, t.Y));
		Engine.Step(1);
		// Once he has arrived, Walk keeps returning true without moving him.
		Assert.True(t.Walk(target));
		Assert.Equal((2f, 1f), (t.X, t.Y));
		// slowwalk walks the scripted steps at walking pace.
		t.slowwalk = true;
		steps = 0;
		while (!t.Walk(Vector2.zero))
		{
			Engine.Step(1);
			steps++;
		}
		// Walking back to the origin at this pace takes 55 to 80 frames.
		Assert.InRange(steps, 55, 80);
		t.Dodge(7);
		Engine.Step(1);
		float x = t.X;
		// During a roll Walk returns false and leaves x where it was.
		Assert.False(t.Walk(new Vector2(-5, 0)));
		Assert.Equal(x, t.X);
	}

	[Fact]
	public void NChargeAndNReleaseSwingAtTheChargeReached()
	{
		trainingdummy d = Make<trainingdummy>("dummy", 1.5f, 0, x => x.strength = 2);
		Turok t = Player();
		t.SetPosAndDir(0, 0, 7);
		t.CantMove();
		// NRelease with no charge built starts no swing.
		t.NRelease();
		Engine.Step(1);
		Assert.False(t.meleemode);
		t.NCharge();
		// Forty-five frames of NCharge reach charge 3 with no hitbox yet; NRelease then swings and
		// breaks the strength-2 dummy.
		Engine.Step(45);
		Assert.Null(Hitbox());
		Assert.Equal(3, t.attackcharge);
		t.NRelease();
		Host.Until(() => !t.meleemode, "the swing's end", 30);
		Assert.True(d.broken);
		Host.Until(() => t.attackcharge == 0 && t.attackstrengthwait <= 0, "the end of attack", 30);
	}

	[Fact]
	public void BowResolvesAtFullDrawAndBowShootFiresTheChargeReached()
	{
		Turok t = Player();
		t.CantMove();
		// calls counts the Bow calls, the loop test being the first; Bow(6) keeps drawing and
		// returns true only once the arrow has left at full draw.
		int calls = 1;
		while (!t.Bow(6))
		{
			Assert.True(t.ChargingBow());
			Engine.Step(1);
			Assert.True(++calls < 80, "never shot");
		}
		Assert.False(t.ChargingBow());
		Arrow a = Assert.Single(Flying());
		Assert.Equal((6, 6), (a.direction, a.strength));
		// A new Bow call starts a fresh draw and returns false; ten frames later BowShoot fires at
		// once in direction 1 with strength 1, and ammo is 10 - 2 = 8.
		Assert.False(t.Bow(1));
		Engine.Step(10);
		t.BowShoot();
		Assert.False(t.ChargingBow());
		Arrow b = Flying().Single(x => x != a);
		Assert.Equal((1, 1), (b.direction, b.strength));
		Assert.Equal(8, t.arrowammo);
	}

	[Fact]
	public void DodgeRollsTheWayAskedOncePerRoll()
	{
		Turok t = Player();
		t.CantMove();
		// Dodge returns true when it starts a roll and false while one runs, so the request toward
		// 6 is dropped and he finishes rolling toward 2.
		Assert.True(t.Dodge(2));
		Engine.Step(1);
		Assert.True(t.invincible);
		Assert.False(t.Dodge(6));
		Engine.Step(20);
		Assert.Equal(2, t.dir);
		Assert.True(t.X < -1.2f && t.Y < -0.7f);
		Assert.False(t.invincible);
	}

	[Fact]
	public void RestHealsRefillsAndRefreshesTheHud()
	{
		Turok t = Player();
		// A short run sets hasmoved, so the test can see Rest clear it.
		Input.SetAxis("p1lsh", 1);
		Engine.Step(2);
		Input.SetAxis("p1lsh", 0);
		t.hp = 30;
		t.arrowammo = 2;
		t.mudtime = 60;
		t.Rest();
		Engine.Step(1);
		// One frame after Rest: hp 100, 10 arrows, no mud, and the HUD back at frame 11.
		Assert.Equal((100, 10, 0), (t.hp, t.arrowammo, t.mudtime));
		Assert.Equal(11, Frame(hud.arrowcount));
		Assert.False(t.hasmoved);
	}

	[Fact]
	public void TheWakeUpHoldsHimUntilHeGetsUp()
	{
		Turok t = Player(awake: false);
		Assert.True(t.wakeup);
		Input.SetAxis("p1lsh", 1);
		// Without SkipWakup the wake-up keeps him at x = 0 for 50 frames despite the stick; once
		// he is up, 10 frames take him past 0.5.
		Engine.Step(50);
		Assert.Equal(0f, t.X);
		Host.Until(() => !t.wakeup, "the get-up", 100);
		Engine.Step(10);
		Assert.True(t.X > 0.5f);
	}

	[Fact]
	public void SkipWakupStandsHimUpAtOnce()
	{
		Turok t = Player(awake: false);
		// wakeupcount is set to -300 before SkipWakup is called, and he still stands and runs
		// within 10 frames.
		t.wakeupcount = -300;
		Engine.Step(5);
		t.SkipWakup();
		Input.SetAxis("p1lsh", 1);
		Engine.Step(10);
		Assert.False(t.wakeup);
		Assert.True(t.X > 0.5f);
	}

	[Fact]
	public void GroundStunHoldsHimAndAsksForAShake()
	{
		Turok t = Player();
		t.GroundStun();
		// The shake request of 10 is set at once; he is held for at least 30 frames and is past x
		// = 1 by frame 70.
		Assert.Equal(10, t.shakecamera);
		Input.SetAxis("p1lsh", 1);
		Engine.Step(30);
		Assert.Equal(0f, t.X);
		Engine.Step(40);
		Assert.True(t.X > 1);
	}

	[Fact]
	public void WindPushesHimEvenWhileLocked()
	{
		Turok t = Player();
		t.CantMove();
		for (int i = 0; i < 10; i++)
		{
			t.WindPush(0, 0.1f);
			Engine.Step(1);
		}
		// Ten pushes move him to (0.707, -0.442), which is 0.0707 and -0.0442 per frame; 0.0707 ×
		// 0.625 ≈ 0.0442.
		Assert.Equal(0.707f, t.X, 2);
		Assert.Equal(-0.442f, t.Y, 2);
		for (int i = 0; i < 10; i++)
		{
			t.WindPush2(3, 0.1f);
			Engine.Step(1);
		}
		// Ten WindPush2 calls take x from 0.707 to -0.293, exactly 1 to the left.
		Assert.Equal(-0.293f, t.X, 2);
	}

	[Fact]
	public void NoInputIgnoresTheButtonThatClosedThePause()
	{
		Turok t = Player();
		Input.SetButton("p1jump", true);
		Global.gamepaused = true;
		Engine.Step(3);
		Global.gamepaused = false;
		// A jump held across the pause is ignored after NoInput until it is released and pressed
		// again; StopJump then ends the new jump at once.
		t.NoInput();
		Engine.Step(5);
		Assert.Equal(0f, t.Jumpheight());
		Input.SetButton("p1jump", false);
		Engine.Step(1);
		Host.Press("p1jump");
		Assert.True(t.Jumpheight() > 0);
		t.StopJump();
		Assert.Equal(0f, t.Jumpheight());
	}

	// ---- being hurt --------------------------------------------------------------------------

	[Fact]
	public void AnEnemyHitboxTakesTenTimesItsDamageAndRefreshesTheHud()
	{
		Turok t = Player();
		DinoAttack a = Bite(2);
		Strike(a, 0, 0, 0);
		// Damage 2 costs 20 hp, and the hp bar's scale of 0.8 is 80/100; a second strike while
		// hittime runs does no damage.
		Assert.Equal(80, t.hp);
		Assert.True(t.hittime > 20);
		Assert.True(a.hit);
		Engine.Step(10);
		Assert.True(t.X > 0.1f && t.Y < -0.05f);
		Assert.Equal(0.8f, hud.turokhp.transform.localScale.x, 3);
		Strike(a, t.X, t.Y, 0);
		Assert.Equal(80, t.hp);
	}

	[Fact]
	public void RollingOrJumpingOverALowHitAvoidsItAndLowHittimeIsShorter()
	{
		Turok t = Player();
		// A low hit misses during a roll's invincibility and while he is more than 0.2 up; with
		// lowhittime set, a hit on the ground costs 20 and leaves hittime between 1 and 15.
		DinoAttack a = Bite(2, d => d.low = true);
		t.Dodge(7);
		Engine.Step(2);
		Assert.True(t.invincible);
		Strike(a, t.X, t.Y, 0);
		Assert.Equal(100, t.hp);
		Engine.Step(20);
		Host.Press("p1jump", 20);
		Assert.True(t.Jumpheight() > 0.2f);
		Strike(a, t.X, t.Y, 0);
		Assert.Equal(100, t.hp);
		Host.Until(() => t.Jumpheight() <= 0, "the landing", 100);
		a.lowhittime = true;
		Strike(a, t.X, t.Y, 0);
		Assert.Equal(80, t.hp);
		Assert.InRange(t.hittime, 1, 15);
	}

	[Fact]
	public void GetHitKnocksBackWithoutTouchingHp()
	{
		Turok t = Player();
		t.SetPosAndDir(0, 0, 7);
		Input.SetButton("p1bow", true);
		Engine.Step(5);
		// getHit cancels the bow draw, keeps hp at 100, pushes him left and down to x < -0.3, y <
		// -0.2, and turns him to face 6.
		t.getHit(1, 0.1f);
		Assert.False(t.ChargingBow());
		Engine.Step(20);
		Assert.Equal(100, t.hp);
		Assert.True(t.hittime > 0);
		Assert.True(t.X < -0.3f && t.Y < -0.2f);
		Assert.Equal(6, t.dir);
		// Without a direction he is pushed straight back from his facing.
		Input.SetButton("p1bow", false);
		t.SetPosAndDir(0, 0, 7);
		t.getHit(-1, 0.1f);
		Engine.Step(20);
		Assert.True(t.X < -0.5f);
		Assert.Equal(0f, t.Y, 3);
	}

	[Fact]
	public void AnArrowOfAndarsHurtsHimUnlessHeRolls()
	{
		Turok t = Player();
		// Parked at y = -50; shoot re-arms it and aims it 0.4 behind him heading 7. The first shot
		// costs 20 hp, and a roll makes the second one miss.
		Arrow a = Make<Arrow>("andararrow", 0, -50);
		Engine.Step(1);
		Action shoot = () =>
		{
			a.Reset();
			a.Add();
			a.andararrow = true;
			a.Direction(t.X - 0.4f, t.Y, 7, 40, 2);
			Engine.Step(1);
		};
		shoot();
		Assert.Equal(80, t.hp);
		Engine.Step(60);
		t.Dodge(7);
		Engine.Step(1);
		shoot();
		Assert.Equal(80, t.hp);
	}

	[Fact]
	public void DeathAtNoHpMakesGlobalRestartTheLevel()
	{
		// As on a first run (see the level test below).
		Global.beatlevel1tutorial = false;
		// Boots through Global and the title screen, then continues into level 1.
		Global global = Host.Boot();
		Host.Until(() => Object.FindObjectOfType<MainMenu>() != null, "the title screen");
		Object.FindObjectOfType<MainMenu>().continuegame = true;
		Host.Until(() => global.playinglevel, "level 1");
		Turok t = Object.FindObjectOfType<Turok>();
		t.hp = 0;
		// Sixty frames after hp 0 the same Turok is still there; within 400 more, newforest
		// restarts with a new Turok at full hp.
		Engine.Step(60);
		Assert.Same(t, Object.FindObjectOfType<Turok>());
		Host.Until(() => Object.FindObjectOfType<Turok>() != t && global.playinglevel, "the restart", 400);
		Assert.Equal("newforest", SceneManager.GetActiveScene().name);
		Assert.Equal(100, Object.FindObjectOfType<Turok>().hp);
	}

	// ---- one-shot requests ---------------------------------------------------------------------

	[Fact]
	public void TheLevelTakesTheShakeAndTheSlowMotionOfAStrongHit()
	{
		// Level 1 as on a first run: the host's scene has no collider on the wall that a beaten
		// tutorial opens.
		Global.beatlevel1tutorial = false;
		SceneManager.LoadSceneAsync("newforest", LoadSceneMode.Additive);
		Engine.Step(2);
		Turok t = Object.FindObjectOfType<Turok>();
		CameraControl cam = Object.FindObjectOfType<CameraControl>();
		// The level takes shakecamera within one frame, clearing it to 0 and turning it into a
		// camera shaketime above 5.
		t.shakecamera = 10;
		Engine.Step(1);
		Assert.Equal(0, t.shakecamera);
		Assert.True(cam.shaketime > 5);
		// HitEnemy(1) asks for no slow motion, while HitEnemy(3) sets the time scale to 0.2 on the
		// next step, by which point the request is already taken. A fresh request reads 6 once,
		// then 0.
		t.HitEnemy(1);
		Assert.Equal(0, t.SlowTime());
		t.HitEnemy(3);
		Engine.Step(1);
		Assert.Equal(0.2f, Time.timeScale);
		Assert.Equal(0, t.SlowTime());
		t.HitEnemy(3);
		Assert.Equal(6, t.SlowTime());
		Assert.Equal(0, t.SlowTime());
	}

	[Fact]
	public void TheHudTakesTheGoDarkRequestOnce()
	{
		Turok t = Player();
		t.godark = true;
		Engine.Step(1);
		// godark is cleared within a frame; the HUD then fades darkalpha up to 1 and back to 0.
		Assert.False(t.godark);
		Host.Until(() => hud.darkalpha >= 1, "full dark", 150);
		Host.Until(() => hud.darkalpha <= 0, "the fade back", 200);
	}

	// ---- armour ----------------------------------------------------------------------------------

	[Fact]
	public void ArmourComesFromTheSaveWhenHeSpawns()
	{
		Global.armornum = 2;
		Turok t = Player();
		// Armour number 2 is lizard armour: 100 hp, an invisible arrow count, and a bow that fires
		// nothing.
		Assert.True(t.lizardarmor && !t.beararmor && !t.bonearmor);
		Assert.Equal(100, t.hp);
		Assert.Equal(Global.invisible, hud.arrowcount.GetComponent<SpriteRenderer>().color);
		Host.Press("p1bow", 30);
		Assert.Empty(Flying());
		Host.Reset(dataPath);
		// After Host.Reset, armour number 1 is bear armour: 140 hp and a slower run, 1.7 in 20
		// frames instead of 2.
		Global.armornum = 1;
		t = Player();
		Assert.True(t.beararmor);
		Assert.Equal(140, t.hp);
		Input.SetAxis("p1lsh", 1);
		Engine.Step(20);
		Assert.Equal(1.7f, t.X, 2);
	}

	// ---- environment -------------------------------------------------------------------------

	[Fact]
	public void HoldingInteractEatsTheCarriedPlantWhenHurt()
	{
		Global.healingplant = true;
		Turok t = Player();
		t.hp = 40;
		// A tap, such as one that skips a speech bubble, keeps the plant.
		Host.Press("p1interact", 10);
		Assert.Equal(40, t.hp);
		// A 35-frame hold at 40 hp eats the plant: hp goes to 100 and the carried flag is cleared.
		Host.Press("p1interact", 35);
		Assert.Equal(100, t.hp);
		Assert.False(Global.healingplant);
	}

	[Fact]
	public void TheRaftCarriesHimWhileHeStandsOnIt()
	{
		Turok t = Player();
		Make<Andar>("Andar", -5, 0);
		// A 3 by 2 box under his spawn point; Andar is placed 5 to the left.
		Raft r = Make<Raft>("raft", 0, 0, x => x.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(3, 2));
		Engine.Step(2);
		Assert.True(t.onraft);
		r.xvel = 0.05f;
		Engine.Step(20);
		// Twenty frames at xvel 0.05 carry him to about x = 1; walking left for 30 frames takes
		// him off the raft.
		Assert.Equal(1f, t.X, 1);
		r.xvel = 0;
		Input.SetAxis("p1lsh", -1);
		Engine.Step(30);
		Assert.False(t.onraft);
	}

	[Fact]
	public void PressesBreakTheVinesThatHoldHim()
	{
		Turok t = Player();
		t.vinetrapped = true;
		// At vine strength 300, ten jump presses leave him held, five roll presses free him, and
		// the held stick then moves him.
		t.vinestrength = 300;
		Input.SetAxis("p1lsh", 1);
		for (int i = 0; i < 10; i++)
		{
			Host.Press("p1jump");
		}
		Assert.Equal(0f, t.X);
		Assert.True(t.vinetrapped);
		for (int i = 0; i < 5; i++)
		{
			Host.Press("p1roll");
		}
		Assert.False(t.vinetrapped);
		Engine.Step(20);
		Assert.True(t.X > 0.3f);
	}
}
