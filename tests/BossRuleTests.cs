/*
 * Checks single rules of the snow, cave and volcano fights with only the scripts each rule needs.
 * The tests build on BossHost's helpers: Hero sets up Turok, Strike and Kill lay Turok's hitbox on
 * a target, and Get reads private state. The asserts pin exact step counts, damage and blow
 * totals, so a change to a timing or damage value in these scripts shows up here.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The rules the snow, cave and volcano fights rest on, each through its own scripts on the host.</summary>
public class BossRuleTests : BossHost
{
	[Fact]
	public void SnowPilesUpToTheTopFrameAndMeltsAFrameAtATime()
	{
		SnowBossBlock block = Host.Make<SnowBossBlock>("SnowBossBlock", 0, 0);
		Animator anim = block.GetComponent<Animator>();
		// Five AddSnow calls still stop at 3/4, the top frame, reached by step 24. One RemoveSnow
		// then lowers it a quarter, to 2/4.
		Engine.Step(1);
		for (int i = 0; i < 5; i++) block.AddSnow();
		Engine.Step(4);
		Assert.Equal(1 / 4f, anim.normalizedTime);
		Engine.Step(20);
		Assert.Equal(3 / 4f, anim.normalizedTime);
		block.RemoveSnow();
		Engine.Step(4);
		Assert.Equal(2 / 4f, anim.normalizedTime);
	}

	[Fact]
	public void GiantFlyersPassBlowsTurokAlongCostsOneAMeleeBlowAndCannotKillIt()
	{
		Hero(0, 0, false, 4);
		Camera();
		GiantFlyingHonker gfh = Host.Make<GiantFlyingHonker>("GiantFlyingHonker", 28, 17, g =>
		{
			g.attackprefabs = Enumerable.Range(0, 5).Select(i => Engine.Prefab<DinoAttack>("attack" + i)).ToArray();
			g.windtrigger = Host.Make<Trigger>("windtrigger");
			g.wtrigs = Host.Many<Trigger>(4, "wtrig", 28, 17);
			foreach (Trigger t in g.wtrigs) t.transform.localScale = new Vector3(3, 3, 1);
		});
		Engine.Step(1);
		gfh.gamestate = "start";
		Host.Until(() => !Get<bool>(gfh, "uphigh"), "the low pass");
		// Once the pass is low, Turok is put 2 right of and 1.2 above the flyer. Its wind carries
		// him past 2.5 and lifts him above 1.4, with his body a trigger until it turns solid
		// again.
		Vector3 at = gfh.transform.position;
		turok.SetPosAndDir(at.x + 2, at.y + 1.2f, 1);
		Host.Until(() => turok.X > at.x + 2.5f, "the wind of the pass carries Turok along", 40);
		Assert.True(turok.Y > at.y + 1.4f && turok.GetComponent<CircleCollider2D>().isTrigger);
		Host.Until(() => !turok.GetComponent<CircleCollider2D>().isTrigger, "his body solid again", 60);
		// At 2 hp a charge-3 blow takes only 1, and a second blow leaves it at 1 and alive.
		gfh.hp = 2;
		Strike(gfh, 3, 4);
		Assert.Equal(1, gfh.hp);
		Strike(gfh, 3, 4);
		Assert.True(gfh.hp == 1 && !gfh.dead);
	}

	[Fact]
	public void BurningWebsLightTheirNeighboursAndTrodWebsFade()
	{
		Hero(-10, 0);
		// Webs stand at 0, 0.9 and 5. Fire at 0 lights the web 0.9 away while the burning one
		// shows frame 3, and it has not reached the web at 5 by the time the first web is gone.
		Web[] webs = new[] { 0f, 0.9f, 5f }.Select(x => Host.Make<Web>("web" + x, x, 0, w => w.tag = "Web")).ToArray();
		webs[0].onfire = true;
		Host.Until(() => webs[1].onfire, "the fire spreads", 30);
		Assert.Equal(3f, Get<float>(webs[0], "framenum"));
		Host.Until(() => !webs[0].gameObject.activeSelf, "the web burns away", 40);
		Assert.False(webs[2].onfire);
		// Turok standing on the web at 5 leaves it whole for 100 steps, and it fades within 25
		// more.
		turok.SetPosAndDir(5, 0, 7);
		Engine.Step(100);
		Assert.True(webs[2].gameObject.activeSelf);
		Host.Until(() => !webs[2].gameObject.activeSelf, "the trodden web fades", 25);
	}

	[Fact]
	public void ShockwavesHurtOnlyAnUnguardedTurokAndStopAtWalls()
	{
		Hero(4, 0);
		Shockwave prefab = Engine.Prefab<Shockwave>("shockwave");
		Func<float, int, Shockwave> wave = (x, d) =>
		{
			Shockwave w = Object.Instantiate(prefab);
			w.damage = 10;
			w.Reset();
			w.SetPos(x, 0, d);
			return w;
		};
		// Each wave deals 10, so the first takes Turok to 90. A second wave while hittime runs
		// does nothing, and invincible blocks a third one after 40 steps.
		wave(0, 7);
		Engine.Step(5);
		Assert.Equal(90, turok.hp);
		Assert.True(turok.hittime > 0);
		wave(0, 7);
		Engine.Step(5);
		Assert.Equal(90, turok.hp);
		Engine.Step(40);
		turok.invincible = true;
		wave(0, 7);
		Engine.Step(5);
		Assert.Equal(90, turok.hp);
		// A wave from -4 meets the Wall-tagged block at -2 and is gone within three steps. One
		// from -40 in direction 5 is still there after 70 steps and gone at the 71st.
		Shockwave stopped = wave(-4, 7);
		Host.Wall("wall", -2, 0).tag = "Wall";
		Engine.Step(3);
		Assert.False(stopped.gameObject.activeSelf);
		Shockwave spent = wave(-40, 5);
		Engine.Step(70);
		Assert.True(spent.gameObject.activeSelf);
		Engine.Step(1);
		Assert.False(spent.gameObject.activeSelf);
	}

	[Fact]
	public void GeysersWashDeathlessOnlyWhenItStandsOverTheirTrigger()
	{
		Hero(-10, -10, true, 6);
		Deathless deathless = Host.Make<Deathless>("Deathless", 0, 0, d =>
		{
			d.diagshockprefabs = Enumerable.Range(0, 4).Select(i => Engine.Prefab<Shockwave>("diagshock" + i)).ToArray();
			d.quakefx = new fx[0];
		});
		Engine.Step(1);
		Vector3 at = deathless.transform.position;
		GeyserHole far = Host.Make<GeyserHole>("far", at.x + 3, at.y, g => g.explodetrigger = Host.Thing("fartrigger", at.x + 3, at.y));
		GeyserHole near = Host.Make<GeyserHole>("near", at.x + 0.5f, at.y, g => g.explodetrigger = Host.Thing("neartrigger", at.x + 0.5f, at.y));
		Engine.Step(1);
		far.startwater = true;
		// The far eruption shows its water yet leaves the coat on. Under the near one the coat
		// holds for 199 steps and is gone at 200, with justcleaned set and startwater cleared.
		Host.Until(() => !far.startwater, "the far geyser erupts", 600);
		Assert.True(Get<fx>(far, "waterfx").gameObject.activeSelf && deathless.covered);
		near.startwater = true;
		Engine.Step(199);
		Assert.True(deathless.covered);
		Engine.Step(1);
		Assert.False(deathless.covered || near.startwater);
		Assert.True(deathless.justcleaned);
	}

	[Fact]
	public void OnlyABiteMeantForEveryoneKillsALizardMan()
	{
		Hero(-10, 0);
		LizardMen lizard = Host.Make<LizardMen>("lizard", 0, 0, l => l.stand = true);
		DinoAttack bite = Object.Instantiate(Engine.Prefab<DinoAttack>("bite"));
		// A plain bite does not kill the lizard man. The same bite, made active and Reset again
		// with hiteveryone set, kills it in one step.
		bite.Reset();
		bite.SetPos(0, 0, 0);
		Engine.Step(3);
		Assert.False(lizard.dead);
		bite.gameObject.SetActive(true);
		bite.Reset();
		bite.hiteveryone = true;
		bite.SetPos(0, 0, 0);
		Engine.Step(1);
		Assert.True(lizard.dead);
	}

	[Fact]
	public void WhenOneVanishingHonkerDiesTheOtherStaysFast()
	{
		Hero(-10, -10, false, 6);
		VanishingHonker[] pair = new VanishingHonker[2];
		for (int i = 0; i < 2; i++)
		{
			int n = i;
			pair[i] = Host.Make<VanishingHonker>("vanishing" + i, 0, 0, v =>
			{
				v.lizardnum = n + 1;
				v.ready = true;
				v.seetriggers = Host.Many<Trigger>(4, "see" + n, 0, 0);
				v.attacktrigger = Host.Make<Trigger>("attacktrigger" + n);
			});
		}
		pair[0].otherlizard = pair[1];
		pair[1].otherlizard = pair[0];
		Engine.Step(1);
		Strike(pair[1], 3, 4);
		// A blow on one honker sets its fasttime to 150. Twenty charge-3 blows kill the other,
		// which then loses its tag and has its collider turn trigger, while the survivor gets
		// alwaysfast.
		Assert.Equal(150, Get<int>(pair[1], "fasttime"));
		Assert.Equal(20, Kill(pair[0], () => pair[0].hp <= 0, 3, 4));
		Assert.True(Get<bool>(pair[1], "alwaysfast") && pair[0].tag == "Untagged" && pair[0].GetComponent<PolygonCollider2D>().isTrigger);
	}

	[Fact]
	public void ABoomerangIsJumpedOverHurtsOnTheGroundAndComesBackToBeCaught()
	{
		Hero(4, 0);
		BoomerangMen man = Host.Make<BoomerangMen>("man", 0, 0);
		Boomerang boom = Get<Boomerang>(man, "boom");
		Engine.Step(1);
		Host.Press("p1jump");
		Host.Until(() => turok.Jumpheight() > 0.3f, "Turok high in his jump", 20);
		// A boomerang set at Turok's spot while he is over 0.3 into his jump does him no harm, and
		// it flies back to be caught, setting rangcatch.
		boom.gameObject.SetActive(true);
		boom.Setup(turok.X, turok.Y, 0, man);
		Engine.Step(1);
		Assert.Equal(100, turok.hp);
		Host.Until(() => !boom.gameObject.activeSelf, "the boomerang is caught", 400);
		Assert.True(man.rangcatch);
		Host.Until(() => turok.Jumpheight() <= 0, "Turok lands", 100);
		Engine.Step(5);
		// The same throw at him on the ground takes 10 hp and sets goback.
		boom.gameObject.SetActive(true);
		boom.Setup(turok.X, turok.Y, 0, man);
		Engine.Step(1);
		Assert.Equal(90, turok.hp);
		Assert.True(boom.goback);
	}

	[Fact]
	public void SnowballsTurnAtTurnMarksAndVanishAfterALongFall()
	{
		Snowball ball = Object.Instantiate(Engine.Prefab<Snowball>("snowball"));
		Func<string, float, GameObject> mark = (tag, x) =>
		{
			// Each mark is a wall tagged with the given name, laid on a slope of -0.6, so the turn
			// mark at x 3 sits at y -1.8.
			GameObject g = Host.Wall(tag, x, -x * 0.6f);
			g.tag = tag;
			return g;
		};
		mark("Snowballturn", 3);
		ball.Add();
		ball.Setup(0.5f, 0, 0.2f, 1);
		Host.Until(() => ball.dir == 0, "the ball turns", 60);
		float x = ball.transform.position.x;
		Engine.Step(3);
		Assert.True(ball.transform.position.x < x);
		// The fall mark goes 2 left of and 1.2 below the ball after it turns, and the ball then
		// drops below y -25 and deactivates.
		mark("Snowballfall", -3).transform.position = new Vector3(ball.transform.position.x - 2, ball.transform.position.y - 1.2f, 0);
		Host.Until(() => !ball.gameObject.activeSelf, "the ball falls away", 200);
		Assert.True(ball.transform.position.y < -25);
	}

	[Fact]
	public void LavaBlocksHoldUnderAJumpAndBreakUnderfoot()
	{
		Hero(-1.5f, 0);
		LavaBlock block = Host.Make<LavaBlock>("block", 0, 0);
		// After 40 steps Turok runs right and jumps. Passing over the block in the air leaves it
		// whole, and it starts crumbling only when he lands within 1 of its middle.
		Engine.Step(40);
		Input.SetAxis("p1lsh", 1);
		Host.Press("p1jump");
		Host.Until(() => turok.X > -0.2f, "Turok over the block", 30);
		Input.SetAxis("p1lsh", 0);
		Assert.True(turok.Jumpheight() > 0);
		Assert.False(Get<bool>(block, "crumbling"));
		Host.Until(() => Get<bool>(block, "crumbling"), "Turok lands on the block", 60);
		Assert.True(Mathf.Abs(turok.X) < 1 && turok.Jumpheight() <= 0);
	}

	[Fact]
	public void MoonLizardCallsItsLizardsByItsHealthAndClearsThemWhenItFalls()
	{
		Global.difficultylevel = 3;
		Hero(0, -10, true, 5);
		Camera();
		LizardMen[] lizards = Reinforcements();
		MoonLizard ml = Host.MoonLizardDen(0, 0, lizards).moonlizard;
		// Gives one character per reinforcement, 1 if active. As hp drops to 79, 55 and 31,
		// lizards 0, 2 and 5 are called, then 6 and 7 come 201 steps apart.
		Func<string> up = () => string.Concat(lizards.Select(l => l.gameObject.activeSelf ? "1" : "0"));
		Engine.Step(2);
		turok.SetPosAndDir(13.6f, 0.1f, 5);
		Host.Until(() => Global.playsong, "the fight's song");
		Assert.Equal("00000000", up());
		ml.hp = 79;
		Engine.Step(1);
		Assert.Equal("10000000", up());
		ml.hp = 55;
		Engine.Step(1);
		Assert.Equal("10100000", up());
		ml.hp = 31;
		Engine.Step(1);
		Assert.Equal("10100100", up());
		Engine.Step(201);
		Assert.Equal("10100110", up());
		Engine.Step(201);
		Assert.Equal("10100111", up());
		// With lizard 0 killed and the moon lizard at 0 hp, the other called lizards are
		// deactivated, and only the killed one stays active.
		Kill(lizards[0], () => lizards[0].dead, 3, 4);
		ml.hp = 0;
		Host.Until(() => !ml.gameObject.activeSelf, "the moon lizard is cleared away");
		Assert.Equal("10000000", up());
	}

	[Fact]
	public void BlowsPassUnderTheSpiderInItsJump()
	{
		Hero(20, -10);
		Spider spider = Host.Make<Spider>("Spider", 0, 0, sp =>
		{
			for (int i = 0; i < 3; i++) sp.gameObject.AddComponent<PolygonCollider2D>().isTrigger = true;
			sp.topleft = Host.Thing("topleft", -2, 0);
		});
		// While jumpframe is between 7 and 9, a charge-3 blow leaves the spider at 160. After
		// frame 11 the same blow takes 3.
		Func<int> frame = () => Get<int>(spider, "jumpframe");
		Engine.Step(1);
		spider.gamestate = "start";
		Host.Until(() => frame() >= 7 && frame() <= 9, "the spider in the air");
		Strike(spider, 3, 0);
		Assert.Equal(160, spider.hp);
		Host.Until(() => frame() > 11, "the spider lands");
		Strike(spider, 3, 0);
		Assert.Equal(157, spider.hp);
	}
}
