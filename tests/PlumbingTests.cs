/*
 * Drives gameplay components through a stepped host and checks what each one does frame by frame.
 * It covers hitboxes and the Trigger that latches contacts, Turok's arrows and how walls, water,
 * lava, enemy hitboxes and pits end them, and pooled effects. It also covers the companion Andar
 * following, fighting, hopping and climbing, ledges and climb blockers, and scenery that sorts,
 * hides, drifts or fades. Each test builds objects with Host.Make, often through Tagged so
 * collision code can tell them apart by tag, advances time with Engine.Step or Host.Until, and
 * asserts on fields and renderers. Bite and Shot put a hitbox or an arrow into the started, reset
 * and placed state it needs before it acts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlumbingTests : HostTest
{
	/// <summary>
	/// xUnit makes a new instance of the class for each test, so this runs before every test and
	/// each one begins from a new campaign.
	/// </summary>
	public PlumbingTests()
	{
		Stage.NewCampaign();
	}

	/// <summary>
	/// Sets the tag before the caller's setup runs, so setup already sees the final tag; setup may
	/// be null.
	/// </summary>
	static T Tagged<T>(string tag, float x, float y, System.Action<T> setup = null) where T : Component
	{
		return Host.Make<T>(tag, x, y, c => { c.tag = tag; setup?.Invoke(c); });
	}

	/// <summary>An enemy's hitbox from its pool: placed, reset and switched on as an enemy does (it has started already).</summary>
	static DinoAttack Bite(float x, float y, int dir, int damage, bool low = false)
	{
		// Made 50 units below the spot it will act at, so it touches nothing while its own startup
		// runs during the two steps; the trigger BoxCollider2D lets it report overlaps.
		DinoAttack d = Tagged<DinoAttack>("DinoAttack", x, y - 50, a =>
		{
			a.damage = damage;
			a.low = low;
			a.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
		});
		Engine.Step(2);
		// Reset clears any earlier hit before SetPos moves it into place and it is switched on,
		// the same order the reuse further down follows.
		d.Reset();
		d.SetPos(x, y, dir);
		d.gameObject.SetActive(true);
		return d;
	}

	/// <summary>
	/// Matches on the start of the name, so every live instance of one effect kind is counted
	/// together.
	/// </summary>
	static fx[] Effects(string name) { return Object.FindObjectsOfType<fx>().Where(f => f.name.StartsWith(name)).ToArray(); }

	/// <summary>
	/// FindObjectsOfType skips inactive objects, so an arrow that has been hidden drops out of this
	/// list.
	/// </summary>
	static Arrow[] Flying() { return Object.FindObjectsOfType<Arrow>(); }

	[Fact]
	public void TuroksSwingLandsOnAnEnemyTriggerForTwoSteps()
	{
		// A normal swing must land within 30 steps with strength 1 and type 1; the single
		// TurokAttack it spawns is gone two steps later, and both contact flags on the trigger
		// read false.
		Stage.Player();
		Trigger enemy = Host.Make<Trigger>("enemy", 1.2f, -0.4f);
		Engine.Step(1);
		Host.Press("p1normal");
		Host.Until(() => enemy.hitbyturok, "the swing landing", 30);
		Assert.Equal(1, enemy.hitstrength);
		Assert.Equal(1, enemy.hittype);
		Assert.Single(Object.FindObjectsOfType<TurokAttack>());
		Engine.Step(2);
		Assert.Empty(Object.FindObjectsOfType<TurokAttack>());
		Assert.False(enemy.hitbyturok);
		Assert.False(enemy.touchingturok);
	}

	[Fact]
	public void EnemyHitboxHurtsTurokOnceThenParksItself()
	{
		// The bite sits on Turok's start, so one step takes hp from 100 to 80 for damage 2 and
		// leaves hittime above 20; the next step parks the hitbox inactive below y -900.
		Turok turok = Stage.Player();
		DinoAttack bite = Bite(0, 0, 1, 2);
		Engine.Step(1);
		Assert.Equal(80, turok.hp);
		Assert.True(bite.hit && turok.hittime > 20);
		Engine.Step(1);
		Assert.False(bite.gameObject.activeSelf);
		Assert.True(bite.transform.position.y < -900);
		// Placed again straight onto Turok, it leaves hp at 80 over two steps.
		bite.Reset();
		bite.SetPos(turok.X, turok.Y, 1);
		bite.gameObject.SetActive(true);
		Engine.Step(2);
		Assert.Equal(80, turok.hp);
	}

	[Fact]
	public void LowHitboxMissesTurokInTheAir()
	{
		// Three steps into a jump Turok is airborne, so a hitbox with low set placed on him takes
		// no hp.
		Turok turok = Stage.Player();
		Engine.Step(1);
		Host.Press("p1jump");
		Engine.Step(3);
		Bite(turok.X, turok.Y, 1, 2, true);
		Engine.Step(1);
		Assert.Equal(100, turok.hp);
	}

	[Fact]
	public void TriggerLatchesContactsUntilItsOwnerResetsIt()
	{
		// Turok starts at y 5, clear of the trigger; the WallCheck box overlaps the trigger, so
		// the first step sets inwall.
		Turok turok = Stage.Player(0, 5);
		Trigger t = Host.Make<Trigger>("enemy", 0, 0);
		Tagged<BoxCollider2D>("WallCheck", 0, 0.9f);
		Engine.Step(1);
		Assert.True(t.inwall);
		turok.SetPosAndDir(0, 0.5f, 1);
		// While invincible, the contact shows as touchingturok and turokairhit but not turokhit;
		// once he is vulnerable the next step sets turokhit.
		turok.invincible = true;
		Engine.Step(1);
		Assert.True(t.touchingturok && t.turokairhit && !t.turokhit);
		turok.invincible = false;
		Engine.Step(1);
		Assert.True(t.turokhit);
		// Reset clears the hit latches but leaves touchingturok and inwall set while the contacts
		// go on.
		t.Reset();
		Assert.False(t.turokhit || t.turokairhit || t.hitbyturok);
		Assert.True(t.touchingturok && t.inwall);
		// With canthit set, an arrow overlapping the trigger marks neither itself nor the trigger.
		t.canthit = true;
		Arrow a = Host.Make<Arrow>("Arrow", 0, 0, x => x.tag = "Arrow");
		Engine.Step(1);
		Assert.False(a.hitenemy || t.hitbyturok);
		t.canthit = false;
		// Moved away for a step and back, the arrow makes contact again with canthit cleared; this
		// time both latch, the arrow is set to be destroyed and the trigger records hittype 2.
		a.transform.position = new Vector3(3, 0, 0);
		Engine.Step(1);
		a.transform.position = Vector3.zero;
		Engine.Step(1);
		Assert.True(a.hitenemy && a.destroy && t.hitbyturok && t.hittype == 2);
	}

	[Fact]
	public void JumpKicksUpDustAndLandingThatPlayOutAndHide()
	{
		// With Turok at (2, 1), the jump press spawns exactly one jumpfx at his position with
		// sortingOrder -61.
		Stage.Player(2, 1);
		Engine.Step(1);
		Host.Press("p1jump");
		fx dust = Effects("jumpfx").Single();
		Assert.StartsWith("jumpfx", dust.name);
		Assert.Equal(new Vector3(2, 1, 0), dust.transform.position);
		Assert.Equal(-61, dust.GetComponent<SpriteRenderer>().sortingOrder);
		// The landing must spawn a landfx within 60 steps; six steps later both effects are
		// inactive, which drops them from FindObjectsOfType.
		Host.Until(() => Effects("landfx").Any(), "the landing", 60);
		Engine.Step(6);
		Assert.Empty(Effects("jumpfx").Concat(Effects("landfx")));
	}

	[Fact]
	public void EffectsPoolPlaysThreeOfAKindAndSizesBySlashCharge()
	{
		// Four requests for slashfx1 leave three live, so that kind has at most three instances;
		// an arrow effect of 110 picks arrowfx3 and one of 50 picks arrowfx2.
		FXPOOL pool = Host.Make<FXPOOL>("FXPOOL", 0, 0, p => p.slashfx1prefab.numframes = 4);
		for (int i = 0; i < 4; i++) pool.Slashfx(1, i, 0, 0);
		pool.Slashfx(2, 0, 0, 0);
		pool.Slashfx(3, 0, 0, 0);
		pool.Arrowfx(110, 0, 0, 0);
		pool.Arrowfx(50, 0, 0, 0);
		string[] names = Object.FindObjectsOfType<fx>().Select(f => f.name).ToArray();
		Assert.Equal(3, names.Count(n => n.StartsWith("slashfx1")));
		Assert.Single(names, n => n.StartsWith("slashfx2"));
		Assert.Single(names, n => n.StartsWith("slashfx3"));
		Assert.Single(names, n => n.StartsWith("arrowfx3"));
		Assert.Single(names, n => n.StartsWith("arrowfx2"));
		fx slash = Object.FindObjectsOfType<fx>().First(f => f.name.StartsWith("slashfx1"));
		// With numframes set to 4, the slash is at 2/5 of its animation after five steps, stays
		// active through step 19 and goes inactive on step 20.
		Engine.Step(5);
		Assert.Equal(2 / 5f, Stage.Frame(slash), 4);
		Engine.Step(14);
		Assert.True(slash.gameObject.activeSelf);
		Engine.Step(1);
		Assert.False(slash.gameObject.activeSelf);
	}

	[Fact]
	public void FootPrintFadesOverItsLastTicksThenHides()
	{
		// Order(100) gives sortingOrder -400, and SetDir(2) flips the sprite on both axes.
		FootPrint fp = Host.Make<FootPrint>("print", 0, 0, f => f.life = 200);
		fp.New(1, 2);
		fp.Order(100);
		fp.SetDir(2);
		SpriteRenderer sr = fp.GetComponent<SpriteRenderer>();
		Assert.True(sr.flipX && sr.flipY);
		Assert.Equal(-400, sr.sortingOrder);
		// With life 200 the checks fit a linear fade over the last 120 ticks: alpha 1 at tick 80,
		// (200 - 140) / 120 = 0.5 at tick 140, and the print hides exactly on tick 200.
		Engine.Step(80);
		Assert.Equal(1f, sr.color.a);
		Engine.Step(60);
		Assert.Equal(0.5f, sr.color.a, 3);
		Engine.Step(59);
		Assert.True(fp.gameObject.activeSelf);
		Engine.Step(1);
		Assert.False(fp.gameObject.activeSelf);
	}

	[Fact]
	public void FallingObjectDropsToTheGroundAndRestsFadedOrVanishesOverAFall()
	{
		// Both start one unit up; the one placed over the ArrowFall box goes inactive instead of
		// landing.
		ObjectFall rock = Host.Make<ObjectFall>("stick", 0, 0, o => o.height = 1);
		ObjectFall over = Host.Make<ObjectFall>("stick2", 10, 0, o => o.height = 1);
		Tagged<BoxCollider2D>("ArrowFall", 10, 0);
		rock.SetPos(0, 0);
		over.SetPos(10, 0);
		// Ten steps in, the rock has dropped to y 0.55; when height reaches 0 it rests at alpha
		// 0.7 with sortingOrder -100 and stays active.
		Engine.Step(10);
		Assert.Equal(0.55f, rock.transform.position.y, 3);
		Host.Until(() => rock.height == 0, "the landing", 30);
		Assert.Equal(0.7f, Stage.Alpha(rock), 3);
		Assert.Equal(-100, rock.GetComponent<SpriteRenderer>().sortingOrder);
		Assert.True(rock.gameObject.activeSelf);
		Assert.False(over.gameObject.activeSelf);
	}

	[Fact]
	public void SparkDriftsUpFadingThenStartsAgainWhereItBegan()
	{
		// The spark must rise above y 1.2, fade fully, then return to its starting point (3, 1)
		// and be close to fully visible six steps later; the step limits are bounds, not exact
		// timings.
		Spark s = Host.Make<Spark>("spark", 3, 1);
		Engine.Step(1);
		Host.Until(() => s.transform.position.y > 1.2f, "a rise", 600);
		Host.Until(() => Stage.Alpha(s) == 0, "the fade", 12500);
		Host.Until(() => s.transform.position.y == 1, "the restart", 310);
		Assert.Equal(3f, s.transform.position.x);
		Engine.Step(6);
		Assert.True(Stage.Alpha(s) > 0.99f);
	}

	/// <summary>
	/// Built far off at (-100, -100) so it touches nothing before Direction places it; kind runs
	/// after Reset and Add and before Direction, so any flags it sets are in place when
	/// UpdateStrength works out strength from them and the damage.
	/// </summary>
	static Arrow Shot(float x, float y, int dir, float charge, int damage, System.Action<Arrow> kind = null)
	{
		Arrow a = Tagged<Arrow>("Arrow", -100, -100);
		a.Reset();
		a.Add();
		kind?.Invoke(a);
		a.Direction(x, y, dir, charge, damage);
		a.UpdateStrength();
		return a;
	}

	[Fact]
	public void FullyDrawnArrowFliesAtAnEnemyAndLandsItsStrength()
	{
		// Facing dir 7 with the bow held for 55 steps; two steps after release one arrow is out at
		// x 0.722 × 0.625 = 0.45125 and ammo has dropped to 9.
		Turok turok = Stage.Player();
		Trigger enemy = Host.Make<Trigger>("enemy", 6, 0);
		turok.SetPosAndDir(0, 0, 7);
		Input.SetButton("p1bow", true);
		Engine.Step(55);
		Input.SetButton("p1bow", false);
		Engine.Step(2);
		Arrow a = Flying().Single();
		Assert.Equal(0.722f * 0.625f, a.transform.position.x, 3);
		Assert.Equal(9, turok.arrowammo);
		// The arrow must reach the enemy six units away within 20 steps with strength 6, hitting
		// the enemy rather than the ground; the arrowfx1 effect follows a step later and the arrow
		// is gone 10 steps after that.
		Host.Until(() => enemy.hitbyturok, "the arrow landing", 20);
		Assert.Equal(6, enemy.hitstrength);
		Assert.True(a.hitenemy && !a.hitground);
		Engine.Step(1);
		Assert.Single(Effects("arrowfx1"));
		Engine.Step(10);
		Assert.Empty(Flying());
	}

	[Fact]
	public void WeakShotLobsNearbyAndTurokPicksItBackUp()
	{
		// Ten steps of draw give a shot that lands between x 0.2 and 0.4; a step later it is
		// within pickup range, and interact returns it to ammo, taking it from 9 to 10, and hides
		// the arrow.
		Turok turok = Stage.Player();
		turok.SetPosAndDir(0, 0, 7);
		Input.SetButton("p1bow", true);
		Engine.Step(10);
		Input.SetButton("p1bow", false);
		Engine.Step(2);
		Arrow a = Flying().Single();
		Host.Until(() => a.hitground, "the lob landing", 30);
		Assert.InRange(a.transform.position.x, 0.2f, 0.4f);
		Engine.Step(1);
		Assert.True(a.inrange);
		Assert.Equal(9, turok.arrowammo);
		Host.Press("p1interact");
		Assert.Equal(10, turok.arrowammo);
		Assert.False(a.gameObject.activeSelf);
	}

	[Fact]
	public void StrengthIsTheDamagePlusFiveForPoisonOneForFireAndTwoForAndar()
	{
		// Damage 3 in each case: poison gives 3 + 5 = 8, fire 3 + 1 = 4, and no flag leaves 3; an
		// Andar arrow comes out at 2 even with poison set.
		Stage.Player();
		Assert.Equal(8, Shot(0, 0, 7, 40, 3, a => a.poison = true).strength);
		Assert.Equal(4, Shot(0, 0, 7, 40, 3, a => a.fire = true).strength);
		Assert.Equal(2, Shot(0, 0, 7, 40, 3, a => { a.andararrow = true; a.poison = true; }).strength);
		Assert.Equal(3, Shot(0, 0, 7, 40, 3).strength);
	}

	[Fact]
	public void WallStopsAnArrowWaterSwallowsItAndLavaBurnsItAway()
	{
		// Turok is parked at y 50, away from every arrow; each arrow flies along its own row into
		// the wall, the water strip or the lava strip.
		Stage.Player(0, 50);
		Tagged<BoxCollider2D>("Wall", 3, 0);
		Tagged<BoxCollider2D>("Water", 3, 10, b => b.size = new Vector2(30, 1));
		Tagged<BoxCollider2D>("Lava", 3, 20, b => b.size = new Vector2(30, 1));
		Arrow walled = Shot(0, 0, 7, 40, 3);
		Arrow wet = Shot(0, 10, 7, 10, 3);
		Arrow burnt = Shot(0, 20, 7, 10, 3);
		// The water arrow must disappear within 40 steps, leaving one splashback effect.
		Host.Until(() => !wet.gameObject.activeSelf, "the splash", 40);
		Assert.Single(Effects("splashback"));
		// The walled arrow stops between x 2 and 2.6, short of the wall at 3, and stays put and
		// visible for 20 more steps.
		Assert.True(walled.hit);
		float x = walled.transform.position.x;
		Assert.InRange(x, 2f, 2.6f);
		Engine.Step(20);
		Assert.Equal(x, walled.transform.position.x);
		Assert.True(walled.gameObject.activeSelf);
		// The lava arrow is hidden with fire set; reused on a row clear of lava, it lands with
		// fire off and stays shown.
		Assert.False(burnt.gameObject.activeSelf);
		Assert.True(burnt.fire);
		burnt.Reset();
		burnt.Add();
		burnt.Direction(0, 30, 7, 10, 3);
		Engine.Step(40);
		Assert.True(burnt.hitground && !burnt.fire && burnt.gameObject.activeSelf);
	}

	[Fact]
	public void EnemyHitboxBreaksAnArrowUnlessItLetsArrowsThrough()
	{
		// A hitbox one unit ahead breaks the arrow on the first step, and the broken arrow hides
		// 11 steps later; with arrowthrough set, the next arrow passes unbroken.
		Stage.Player(0, 50);
		Bite(1, 0, 1, 1);
		Arrow a = Shot(0, 0, 7, 40, 3);
		Engine.Step(1);
		Assert.True(a.broken);
		Engine.Step(11);
		Assert.False(a.gameObject.activeSelf);
		DinoAttack through = Bite(1, 0, 1, 1);
		through.arrowthrough = true;
		Arrow b = Shot(0, 0, 7, 40, 3);
		Engine.Step(1);
		Assert.False(b.broken);
	}

	[Fact]
	public void AndarsArrowHurtsTurokOnlyWhileFlyingAndNotThroughARoll()
	{
		// Andar's arrow flying through Turok at x 2 takes hp from 100 to 80; a second one while he
		// is invincible leaves it at 80.
		Turok turok = Stage.Player(2, 0);
		Engine.Step(1);
		Shot(0, 0, 7, 40, 1, a => a.andararrow = true);
		Engine.Step(5);
		Assert.Equal(80, turok.hp);
		turok.invincible = true;
		Shot(0, 0, 7, 40, 1, a => a.andararrow = true);
		Engine.Step(5);
		Assert.Equal(80, turok.hp);
	}

	[Fact]
	public void ArrowOverAFallSinksBelowGroundFadingThenGoes()
	{
		// Over the ArrowFall box the arrow's height goes below zero without a hit, and it hides
		// within 40 more steps.
		Stage.Player(0, 50);
		Tagged<BoxCollider2D>("ArrowFall", 0, 0, b => b.size = new Vector2(4, 4));
		Arrow a = Shot(0, 0, 7, 10, 1);
		Engine.Step(30);
		Assert.True(a.height < 0 && !a.hit);
		Host.Until(() => !a.gameObject.activeSelf, "the arrow gone", 40);
	}

	static Andar Companion(float x, float y, System.Action<Andar> setup = null)
	{
		// Tags the arrow prefab Arrow, the tag collision code checks for Turok's arrows, so shots
		// Andar fires are picked up the same way.
		return Tagged<Andar>("Andar", x, y, a => { a.arrowprefab.tag = "Arrow"; setup?.Invoke(a); });
	}

	[Fact]
	public void AndarFollowsTurokAlongHisWaypoints()
	{
		// Turok stands at (19, 1) near the last of three waypoints ten units apart; with
		// followturok set, Andar is running toward waypoint 1 after 65 steps, his index turns to 2
		// once he is within a unit of x 10, and he ends within a Manhattan distance of 1.9 from
		// Turok.
		Turok turok = Stage.Player(19, 1);
		GameObject[] spots = { Host.Thing("spot0", 0, 0), Host.Thing("spot1", 10, 0), Host.Thing("spot2", 20, 0) };
		Andar andar = Companion(0, 0, a => { a.levelnum = 6; a.andarpositions = spots; a.followturok = true; });
		Engine.Step(65);
		Assert.Equal(1, andar.andarposnum);
		Assert.True(andar.X > 0.3f && andar.runningto);
		Host.Until(() => andar.andarposnum == 2, "the next waypoint", 300);
		Assert.InRange(andar.X, 9, 11);
		Host.Until(() => Mathf.Abs(turok.X - andar.X) + Mathf.Abs(turok.Y - andar.Y) < 1.9f, "Andar beside Turok", 200);
	}

	[Fact]
	public void InBattleAndarShootsAtAnEnemyOnADiagonal()
	{
		Stage.Player(0, 20);
		Andar andar = Companion(0, 0, a => { a.battlemode = true; a.battlesize = 0; a.andarpositions = new GameObject[0]; });
		// The enemy sits at (4.29, -2.57), diagonal from Andar; his arrow must land within 600
		// steps with strength 2 and leave him facing dir 0.
		Trigger enemy = Tagged<Trigger>("Enemy", 4.29f, -2.57f);
		Host.Until(() => enemy.hitbyturok, "Andar's arrow", 600);
		Assert.Equal(2, enemy.hitstrength);
		Assert.Equal(0, andar.dir);
		// With dontattack set and the trigger's latches cleared by Reset, 400 steps pass without
		// another hit.
		andar.dontattack = true;
		enemy.Reset();
		Engine.Step(400);
		Assert.False(enemy.hitbyturok);
	}

	[Fact]
	public void HitAndarTurnsFromTheBlowStaggersAndCanBeKnockedOut()
	{
		Turok turok = Stage.Player(0, 20);
		// A bite with dir 0 turns Andar to dir 2, and after 20 steps he has moved to x 0.2.
		Andar andar = Companion(0, 0);
		Engine.Step(1);
		Bite(0, 0, 0, 1);
		Engine.Step(1);
		Assert.Equal(2, andar.dir);
		Engine.Step(20);
		Assert.Equal(0.2f, andar.X, 3);
		// A second bite with knockout set kills him within two steps; a charge-2 TurokAttack at
		// his spot then sets shakecamera 5 and a SlowTime of 6.
		Bite(0.2f, 0, 3, 1);
		andar.knockout = true;
		Engine.Step(2);
		Assert.True(andar.dead);
		Tagged<TurokAttack>("TurokAttack", 0.2f, 0, t => t.SetCharge(2));
		Engine.Step(1);
		Assert.Equal(5, turok.shakecamera);
		Assert.Equal(6, turok.SlowTime());
	}

	[Fact]
	public void AndarHopsEachLogInHisWayAndLandsWithDust()
	{
		Stage.Player(0, 20);
		// Logs at x 2 and 6 lie on the way to x 9; for each, Andar must start a hop, still be
		// airborne 12 steps later, land with a landfx, and end up past 2.5 and then 6.5.
		Andar andar = Companion(0, 0);
		Tagged<Log>("Log", 2, 0);
		Tagged<Log>("Log", 6, 0);
		Engine.Step(1);
		andar.Runto(new Vector2(9, 0));
		for (int log = 0; log < 2; log++)
		{
			Host.Until(() => andar.jumping, "the hop", 50);
			Engine.Step(12);
			Assert.True(andar.jumping);
			Host.Until(() => Effects("landfx").Any(), "the landing", 60);
			Engine.Step(1);
			Assert.False(andar.jumping);
			Assert.True(andar.X > 2.5f + 4 * log);
		}
	}

	[Fact]
	public void TurokClimbsALedgeFromAClimbTrigger()
	{
		// On contact the climb trigger hands its dir 6 and climblevel 2 to Turok; after interact
		// he holds x 0 for 70 steps, then startclimb marks the end at (0.45, 1.6875).
		Turok turok = Stage.Player();
		Host.Make<ClimbTrigger>("climb", 0, 0, c => { c.dir = 6; c.climblevel = 2; });
		Engine.Step(2);
		Assert.True(turok.touchingclimb);
		Assert.Equal((6, 2), (turok.climbdir, turok.climblevel));
		Host.Press("p1interact");
		Engine.Step(70);
		Assert.Equal(0f, turok.X);
		Host.Until(() => turok.startclimb, "the climb done", 20);
		Assert.Equal(0.45f, turok.X, 3);
		Assert.Equal(1.6875f, turok.Y, 3);
		// One step after the climb he no longer touches the trigger and climbdir is back to -1.
		Engine.Step(1);
		Assert.False(turok.touchingclimb);
		Assert.Equal(-1, turok.climbdir);
	}

	[Fact]
	public void AndarClimbsWhenHeRunsIntoAClimbTriggerFacingIt()
	{
		Stage.Player(0, 20);
		// Andar at (1, -1) runs toward (-2, 1) through a trigger with dir 4; reaching it sets his
		// dir to 4 and touchingclimb, and the climb ends more than one unit higher and 0.45
		// further left.
		Andar andar = Companion(1, -1);
		Host.Make<ClimbTrigger>("climb", 0, 0, c => c.dir = 4);
		Engine.Step(1);
		andar.Runto(new Vector2(-2, 1));
		Host.Until(() => andar.dir == 4, "Andar climbing", 60);
		Assert.True(andar.touchingclimb);
		float x = andar.X, y = andar.Y;
		Host.Until(() => andar.dir == 4 && andar.Y > y + 1, "the climb done", 120);
		Assert.Equal(x - 0.45f, andar.X, 2);
	}

	[Fact]
	public void ClimbBlockerBouncesWeakSwingsAndBreaksToAFullChargeFromAbove()
	{
		// Turok stands above the blocker facing it; a plain swing bounces off, leaving the blocker
		// up and the climb trigger blocked.
		Turok turok = Stage.Player(0, 1);
		ClimbTrigger climb = Host.Make<ClimbTrigger>("climb", 5, 0);
		ClimbBlocker blocker = Host.Make<ClimbBlocker>("blocker", 0, 0.4f, b =>
		{
			b.climbtrigger = climb;
			b.wall = Host.Thing("wall", 0, 2);
			b.wall.AddComponent<PolygonCollider2D>();
		});
		turok.SetPosAndDir(0, 1, 1);
		Engine.Step(1);
		Host.Press("p1normal");
		Host.Until(() => turok.attackbounce, "the bounce", 30);
		Assert.True(blocker.gameObject.activeSelf && climb.blocked);
		Engine.Step(40);
		// Holding normal for 45 steps gives the swing that breaks it: the climb is unblocked,
		// level1clearedclimb is set, the wall's polygon collider becomes a trigger and six
		// ObjectFall pieces appear.
		Host.Press("p1normal", 45);
		Host.Until(() => !blocker.gameObject.activeSelf, "the break", 30);
		Assert.True(Global.level1clearedclimb && !climb.blocked);
		Assert.True(blocker.wall.GetComponent<PolygonCollider2D>().isTrigger);
		Assert.Equal(6, Object.FindObjectsOfType<ObjectFall>().Length);
	}

	[Fact]
	public void BlockedClimbTriggerGrantsNoClimbButLeavingStillClears()
	{
		// While blocked the trigger never sets touchingclimb, but leaving it still resets the
		// climbdir of 6 set beforehand to -1.
		Turok turok = Stage.Player(3, 0);
		ClimbTrigger climb = Host.Make<ClimbTrigger>("climb", 0, 0, c => { c.dir = 4; c.blocked = true; });
		turok.climbdir = 6;
		turok.SetPosAndDir(0, 0, 1);
		Engine.Step(2);
		Assert.False(turok.touchingclimb);
		turok.SetPosAndDir(3, 0, 1);
		Engine.Step(2);
		Assert.Equal(-1, turok.climbdir);
	}

	[Fact]
	public void DropOffALedgeSetsTheLevelAndClimbLevelTriggerStartsAClimbLevel()
	{
		Turok turok = Stage.Player(0, 1);
		// The JumpDown gets its own trigger BoxCollider2D; holding p1lsv at 1 until Turok leaves
		// the ground starts the drop, and landing takes climblevel from 2 to 0.
		JumpDown ledge = Tagged<JumpDown>("JumpDown", 0, 0, j =>
		{
			j.dir = 1;
			j.wall = Host.Thing("wall");
			j.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
		});
		turok.climblevel = 2;
		Input.SetAxis("p1lsv", 1);
		Host.Until(() => turok.Jumpheight() > 0, "the drop", 30);
		Input.SetAxis("p1lsv", 0);
		Host.Until(() => turok.startjumpdown, "the landing", 60);
		Assert.Equal(0, turok.climblevel);
		// LowerLevel tags the wall Wall and SameLevel sets it back to Untagged.
		ledge.LowerLevel();
		Assert.Equal("Wall", ledge.wall.tag);
		ledge.SameLevel();
		Assert.Equal("Untagged", ledge.wall.tag);
		// With Turok moved onto a ClimbLevelTrigger three units below, one step starts a climb and
		// sets climblevel 3.
		Host.Make<ClimbLevelTrigger>("level", turok.X, turok.Y - 3, c => c.climblevel = 3);
		turok.SetPosAndDir(turok.X, turok.Y - 3, 1);
		Engine.Step(1);
		Assert.True(turok.startclimb);
		Assert.Equal(3, turok.climblevel);
	}

	[Fact]
	public void WallsAndLogsLetTurokThroughOnlyWhileHeIsInTheAir()
	{
		// The JumpableWall sits far off at (10, 10), so its collider changes with Turok's jump
		// even without contact.
		Turok turok = Stage.Player(0, 1);
		JumpableWall wall = Host.Make<JumpableWall>("wall", 10, 10);
		Log log = Host.Make<Log>("Log", 0, 0);
		CompositeCollider2D cc = wall.GetComponent<CompositeCollider2D>();
		PolygonCollider2D lc = log.GetComponent<PolygonCollider2D>();
		SpriteRenderer lsr = log.GetComponent<SpriteRenderer>();
		Engine.Step(3);
		Assert.False(cc.isTrigger || lc.isTrigger);
		Assert.Equal(20, lsr.sortingOrder);
		// The jump press turns both colliders into triggers at once and drops the log's
		// sortingOrder from 20 to -30.
		Host.Press("p1jump");
		Assert.True(cc.isTrigger && lc.isTrigger);
		Assert.Equal(-30, lsr.sortingOrder);
		// At touchdown the wall is still a trigger; both are solid again two steps later, and with
		// Turok below the log its sortingOrder is -20.
		Host.Until(() => turok.Jumpheight() == 0, "the landing", 60);
		Assert.True(cc.isTrigger);
		Engine.Step(2);
		Assert.False(cc.isTrigger || lc.isTrigger);
		turok.SetPosAndDir(0, -1, 1);
		Engine.Step(1);
		Assert.Equal(-20, lsr.sortingOrder);
	}

	[Fact]
	public void ShowDeciderHidesBackgroundFarFromTheCameraAndShowsItAgain()
	{
		Turok turok = Stage.Player();
		Host.Make<CameraControl>("CameraControl", 0, 0, c => c.turok = turok);
		// Forty background objects within ten units of Turok, one background object at x 60 and
		// one non-background object at x 60.
		BackgroundObject[] near = Enumerable.Range(0, 40).Select(i => Host.Make<BackgroundObject>("tree" + i, i % 10, 0, b => b.background = true)).ToArray();
		BackgroundObject far = Host.Make<BackgroundObject>("far", 60, 0, b => b.background = true);
		BackgroundObject fore = Host.Make<BackgroundObject>("fore", 60, 0);
		ShowDecider sd = Host.Make<ShowDecider>("ShowDecider");
		// The preloader stays up for 89 steps and goes down on the 90th; 60 steps later only the
		// far background object is hidden.
		Engine.Step(89);
		Assert.True(sd.preloader.activeSelf);
		Engine.Step(1);
		Assert.False(sd.preloader.activeSelf);
		Engine.Step(60);
		Assert.False(far.gameObject.activeSelf);
		Assert.True(fore.gameObject.activeSelf && near.All(b => b.gameObject.activeSelf));
		// Moving Turok beside it brings it back within 1500 steps.
		turok.SetPosAndDir(60, 0, 7);
		Host.Until(() => far.gameObject.activeSelf, "the far object shown", 1500);
	}

	[Fact]
	public void SceneryDrawsLowerInFrontWithItsPartsStackedAbove()
	{
		// The two children get sortingOrders one and two above the parent's -115, so the parts
		// draw over it; after MovePos(0, -1) the parent is at -55.
		BackgroundObject tree = Host.Make<BackgroundObject>("tree", 0, 2, b =>
		{
			b.yoff = 5;
			for (int i = 0; i < 2; i++) Host.Thing("leaves" + i).transform.SetParent(b.transform);
		});
		Assert.Equal(new[] { -115, -114, -113 }, new[] { tree.transform }.Concat(tree.transform.Cast<Transform>()).Select(t => t.GetComponent<SpriteRenderer>().sortingOrder));
		tree.MovePos(0, -1);
		Assert.Equal(-55, tree.GetComponent<SpriteRenderer>().sortingOrder);
		// A block at y 1, a cactus at y -1 and a ground block at y 1 sort at -60, 60 and -1060.
		block b1 = Host.Make<block>("block", 0, 1);
		cactus c1 = Host.Make<cactus>("cactus", 0, -1);
		groundblock g1 = Host.Make<groundblock>("ground", 0, 1);
		Host.Make<LizardWalls>("walls", 0, 1, w => w.type = 1);
		LizardWalls high = Host.Make<LizardWalls>("walls2", 5, 1, w => w.type = 2);
		Engine.Step(1);
		Assert.Equal((-60, 60, -1060), (b1.GetComponent<SpriteRenderer>().sortingOrder, c1.GetComponent<SpriteRenderer>().sortingOrder, g1.GetComponent<SpriteRenderer>().sortingOrder));
		// The x 0 column, shared by the block and the type-1 walls, holds blockprefab sprites at y
		// 2, 3 and 6, with one blockprefab2 at y 3 sorted at -58; the type-2 walls at x 5 build
		// four and are themselves invisible.
		float[] ys = Engine.Sprites().Where(r => r.gameObject.name.StartsWith("blockprefab") && r.transform.position.x == 0).Select(r => r.transform.position.y).OrderBy(y => y).ToArray();
		Assert.Equal(new[] { 2f, 3f, 6f }, ys);
		Assert.Single(Engine.Sprites(), r => r.gameObject.name.StartsWith("blockprefab2") && r.transform.position.y == 3 && r.sortingOrder == -58);
		Assert.Equal(4, Engine.Sprites().Count(r => r.transform.position.x == 5 && r.gameObject.name.StartsWith("blockprefab")));
		Assert.Equal(0f, Stage.Alpha(high));
	}

	[Fact]
	public void CaveEntranceSwapsSceneryAndShadeTriggerMasksTurokShadow()
	{
		// InCave at x 0 shows the inside objects and hides the outside ones, and the type-1 InCave
		// at x 5 swaps them back; ShadeTrigger at 0 makes Turok's shade visible only inside a
		// mask, and the type-1 one at 5 sets no masking.
		Turok turok = Stage.Player(0, 10);
		GameObject outside = Host.Thing("outside"), inside = Host.Thing("inside", 0, 0, false);
		Host.Make<InCave>("in", 0, 0, c => { c.outobjects = outside; c.inobjects = inside; });
		Host.Make<InCave>("out", 5, 0, c => { c.type = 1; c.outobjects = outside; c.inobjects = inside; });
		Host.Make<ShadeTrigger>("mask", 0, 0);
		Host.Make<ShadeTrigger>("nomask", 5, 0, s => s.type = 1);
		Engine.Step(1);
		turok.SetPosAndDir(0, 0, 1);
		Engine.Step(1);
		Assert.True(inside.activeSelf && !outside.activeSelf);
		Assert.Equal(SpriteMaskInteraction.VisibleInsideMask, turok.shade.GetComponent<SpriteRenderer>().maskInteraction);
		turok.SetPosAndDir(5, 0, 1);
		Engine.Step(1);
		Assert.True(outside.activeSelf && !inside.activeSelf);
		Assert.Equal(SpriteMaskInteraction.None, turok.shade.GetComponent<SpriteRenderer>().maskInteraction);
	}

	[Fact]
	public void InvisibleWallShowsWhileTouchedOnlyOnceActive()
	{
		// While inactive, the wall stays at alpha 0 with sortingOrder 50 even with Turok on it;
		// once active it reaches between 0.66 and 0.7 in 20 steps and returns to 0 within 24 steps
		// after he leaves.
		Turok turok = Stage.Player();
		InvisibleWall wall = Host.Make<InvisibleWall>("wall", 0, 0.5f);
		Engine.Step(20);
		Assert.Equal(0f, Stage.Alpha(wall));
		Assert.Equal(50, wall.GetComponent<SpriteRenderer>().sortingOrder);
		wall.active = true;
		Engine.Step(20);
		Assert.InRange(Stage.Alpha(wall), 0.66f, 0.7f);
		turok.SetPosAndDir(0, 5, 1);
		Engine.Step(24);
		Assert.Equal(0f, Stage.Alpha(wall));
	}

	[Fact]
	public void CloudsAndMistBobAroundTheirHeightAndMiddleMistFadesInToItsMark()
	{
		// Over 600 steps the plain cloud dips below and rises above its start of 3 by at most
		// about a unit, the boss cloud stays between 1.89 and 2.51 at sortingOrder -2190, and the
		// middle mist stays within a unit of 5 and ends at its nexta alpha of 0.3.
		Cloud cloud = Host.Make<Cloud>("cloud", 0, 3);
		Cloud boss = Host.Make<Cloud>("bosscloud", 0, 3, c => c.bosscloud = true);
		Mist mist = Host.Make<Mist>("mist", 0, 5, m => { m.middle = true; m.nexta = 0.3f; });
		float low = 9, high = -9;
		for (int i = 0; i < 600; i++)
		{
			Engine.Step(1);
			low = Mathf.Min(low, cloud.transform.position.y);
			high = Mathf.Max(high, cloud.transform.position.y);
			Assert.InRange(mist.transform.position.y, 3.99f, 6.01f);
			Assert.InRange(boss.transform.position.y, 1.89f, 2.51f);
		}
		Assert.InRange(low, 1.99f, 2.99f);
		Assert.InRange(high, 3.01f, 4.01f);
		Assert.Equal(-2190, boss.GetComponent<SpriteRenderer>().sortingOrder);
		Assert.InRange(Stage.Alpha(mist), 0.3f, 0.31f);
	}

	[Fact]
	public void WaterDripFallsSplashesAndRepeatsUnlessTheCameraIsFarAbove()
	{
		Turok turok = Stage.Player(0, 0);
		Host.Make<CameraControl>("CameraControl", 0, 0, c => c.turok = turok);
		// With waittime 10, after 43 steps the drip sits 20 units above its base at y 22,
		// invisible; 10 steps later it is fully shown.
		WaterDrip drip = Host.Make<WaterDrip>("drip", 0, 2, d => d.waittime = 10);
		AudioSource source = drip.GetComponent<AudioSource>();
		Engine.Step(43);
		Assert.Equal(22f, drip.transform.position.y);
		Assert.Equal(0f, Stage.Alpha(drip));
		Engine.Step(10);
		Assert.Equal(1f, Stage.Alpha(drip));
		// It falls back to y 2 and the splash plays one sound, with the animation at 2/8.
		Host.Until(() => source.oneShots.Count == 1, "the splash", 80);
		Assert.Equal(2f, drip.transform.position.y);
		Assert.Equal(2 / 8f, Stage.Frame(drip));
		// With Turok moved 10 units above the drip, 400 steps give only one more splash and leave
		// the drip at its base.
		turok.SetPosAndDir(0, 12, 1);
		Engine.Step(400);
		Assert.True(drip.transform.position.y == 2 && source.oneShots.Count == 2);
	}

	[Fact]
	public void RipplesAndOceanEffectsDriftDiagonallyAndWrapBack()
	{
		// The ripple moves 0.01 left and 0.00625 up each step, so (10, 0) becomes (9, 0.625) after
		// 100 steps; by step 250 it has wrapped back near x 10.
		WaterRipple ripple = Host.Make<WaterRipple>("ripple", 10, 0);
		GameObject wave = Host.Thing("wave", 0, 0);
		Host.Make<OceanEffects>("ocean", 0, 0, o => { o.watereffects = new[] { wave }; o.move = true; });
		Engine.Step(100);
		Assert.Equal(9f, ripple.transform.position.x, 3);
		Assert.Equal(0.625f, ripple.transform.position.y, 3);
		Engine.Step(150);
		Assert.InRange(ripple.transform.position.x, 9.9f, 10f);
		// The wave moved by OceanEffects is at x -5 after 250 steps and between 61.9 and 62 after
		// 1000 more.
		Assert.Equal(-5f, wave.transform.position.x, 2);
		Engine.Step(1000);
		Assert.InRange(wave.transform.position.x, 61.9f, 62f);
	}

	[Fact]
	public void BushRustlesOnceAndLeavesDropWhereEnemiesPass()
	{
		// Both audio sources get a clip so playback can be checked; an Enemy-tagged box on the
		// bush starts the rustle within a step.
		AudioSource rustle = Host.Make<BushShake>("bush", 0, 0).GetComponent<AudioSource>();
		rustle.clip = new AudioClip();
		LeafTrigger tree = Host.Make<LeafTrigger>("tree", 10, 0, t => t.GetComponent<AudioSource>().clip = new AudioClip());
		GameObject enemy = Tagged<BoxCollider2D>("Enemy", 0, 0).gameObject;
		Engine.Step(1);
		Assert.True(rustle.isPlaying);
		// Moved to the leaf tree, the enemy brings four ObjectFall leaves within 5 steps with one
		// sound, and 30 after 60 more; the rustle has ended by then and does not start again when
		// the enemy comes back to the bush.
		enemy.transform.position = new Vector3(10, 0, 0);
		Engine.Step(5);
		Assert.Equal(4, Object.FindObjectsOfType<ObjectFall>().Length);
		Assert.Single(tree.GetComponent<AudioSource>().oneShots);
		Engine.Step(60);
		Assert.Equal(30, Object.FindObjectsOfType<ObjectFall>().Length);
		Assert.False(rustle.isPlaying);
		enemy.transform.position = Vector3.zero;
		Engine.Step(2);
		Assert.False(rustle.isPlaying);
	}
}
