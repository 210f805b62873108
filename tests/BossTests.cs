/*
 * Runs the snow, cave and volcano encounters on the host, with each orchestrator and its arena
 * parts made by hand: walls for doors, bare things for positions, triggers and invisible walls.
 * Each test walks Turok in, waits on the Global flags the fight sets (playsong, songnum, beat
 * flags, newsave, endsong), asserts exact blow counts from Kill, and checks which doors open.
 * BossHost holds the shared setup: Turok, Andar and the HUD set by Hero, one hitbox that Strike
 * reuses, and a tag rule that keeps Enemy tags off by default.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The snow, cave and volcano encounters, the hazards and the legacy scripts, run on the stand-in
/// host with the real Turok: each enemy and its orchestrator made as their scene holds them.
/// </summary>
public abstract class BossHost : HostTest
{
	/// <summary>
	/// Set by Hero; andar stays null unless Hero is asked for it.
	/// </summary>
	protected Turok turok;
	protected Andar andar;
	protected HUD hud;
	/// <summary>
	/// Made from turok.attackprefab on the first Strike and reused for every blow after, so a test
	/// must call Hero before striking.
	/// </summary>
	TurokAttack hitbox;

	/// <summary>The enemies go untagged here: Andar's arrows at "Enemy" men can hit Turok too, and these tests keep them out of Turok's fights.</summary>
	protected BossHost()
	{
		// The current TagOf is captured before being replaced so the new rule can defer to it; a
		// lambda calling Engine.TagOf itself would call back into the new rule endlessly. Only
		// types whose tag would be Enemy change, to none, and the tests that need that tag set it
		// by hand.
		Func<Type, string> tags = Engine.TagOf;
		Engine.TagOf = t => tags(t) == "Enemy" ? null : tags(t);
	}

	/// <summary>
	/// The level's standing parts, one step run: the effects pool, the versus sounds, the HUD, Turok awake, and Andar if asked.
	/// </summary>
	protected Turok Hero(float x, float y, bool withAndar = false, int level = 1)
	{
		Global.armornum = 0;
		Global.levelnum = level;
		Host.Make<FXPOOL>("FXPOOL");
		Host.Make<VSsounds>("VSsounds");
		hud = Host.Make<HUD>("HUD");
		turok = Host.Make<Turok>("Turok", x, y);
		turok.SkipWakup();
		if (withAndar) andar = Host.Make<Andar>("Andar", x - 1, y, a => a.tag = "Andar");
		Engine.Step(1);
		return turok;
	}

	/// <summary>The eight lizard men the moon lizard calls in, waiting off to the side.</summary>
	protected static LizardMen[] Reinforcements()
	{
		return Enumerable.Range(0, 8).Select(i => Host.Make<LizardMen>("lizard" + i, 5 + i, 20)).ToArray();
	}

	protected CameraControl Camera()
	{
		Host.Make<Camera>("Main Camera");
		return Host.Make<CameraControl>("CameraControl", 0, 0, c => c.turok = turok);
	}

	/// <summary>Turok's hitbox of the given charge (1 to 3) laid on the target, then the steps it lives and wait more.</summary>
	protected void Strike(Component target, int charge = 1, int wait = 10)
	{
		if (hitbox == null) hitbox = Object.Instantiate(turok.attackprefab);
		// Reset readies the reused hitbox. SetCharge takes the charge less one, so Strike(target,
		// 3) sets 2, and the hitbox faces direction 7 on the target's spot.
		hitbox.Reset();
		hitbox.SetCharge(charge - 1);
		hitbox.SetPos(target.transform.position.x, target.transform.position.y, 7);
		hitbox.gameObject.SetActive(true);
		// Strike(target, 3, 4) runs 6 steps, and Strike(target, 3, 0) just 2.
		Engine.Step(2 + wait);
	}

	/// <summary>Strikes while ready (by default always) until the target is dead or most blows are struck; the blows struck.</summary>
	protected int Kill(Component target, Func<bool> dead, int charge = 1, int wait = 10, Func<bool> ready = null, int most = 300)
	{
		// n counts the blows. With most at its default 300, a target that never dies returns 300,
		// as PalePeopleCannotDieAndTheirTouchKillsUnlessLit asserts.
		int n = 0;
		while (!dead() && n < most)
		{
			if (ready != null) Host.Until(ready, "a moment to strike " + target.name);
			Strike(target, charge, wait);
			n++;
		}
		return n;
	}

	protected static T Get<T>(object o, string field)
	{
		// Searches only the object's own type, so a private field declared on a base class is not
		// found, GetField gives null and the call throws.
		return (T)o.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(o);
	}
}

public class BossTests : BossHost
{
	[Fact]
	public void BoomerangMenFightInWavesAndTheWinSaves()
	{
		Hero(0, -6, true);
		// The jump-in men are tagged Enemy by hand, since the constructor's rule would leave them
		// untagged.
		BoomerangMen[] jumpin = Enumerable.Range(0, 6).Select(i => Host.Make<BoomerangMen>("jumpin" + i, 10 + i, 10, b => b.tag = "Enemy")).ToArray();
		BoomerangGroup group = Host.Make<BoomerangGroup>("BoomerangGroup", 0, 0, g =>
		{
			g.boomerangprefab = Engine.Prefab<BoomerangMen>("boomerangmen");
			g.boomerangprefab2 = Engine.Prefab<BoomerangMen>("boomerangmen2");
			g.boomerangprefab3 = Engine.Prefab<BoomerangMen>("boomerangmen3");
			g.entrance = Host.Wall("entrance", 0, -8);
			g.exit = Host.Wall("exit", 0, 8);
			g.jumpinmen = jumpin;
			g.invisiblewalls = Host.Many<InvisibleWall>(2, "wall", -5, 5);
		});
		// The fight plays song 12, and the first boomerang hit takes 10.
		Engine.Step(2);
		turok.SetPosAndDir(0, 0, 7);
		Host.Until(() => Global.playsong, "the fight's song");
		Assert.Equal(12, Global.songnum);
		Host.Until(() => turok.hp < 100, "a boomerang hits Turok");
		Assert.Equal(90, turok.hp);
		// The first fighting man that is not a jump-in dies to 5 charge-2 blows.
		BoomerangMen first = Object.FindObjectsOfType<BoomerangMen>().First(b => b.fight && !jumpin.Contains(b));
		Assert.Equal(5, Kill(first, () => first.dead, 2));
		// Each pass refills Turok's hp, kills every fighting man with charge-3 blows and steps 20,
		// until the boomerang men are marked beaten. The win then saves, ends the song and opens
		// the exit.
		while (!Global.beatlevel4boomerangmen)
		{
			turok.hp = 100;
			foreach (BoomerangMen b in Object.FindObjectsOfType<BoomerangMen>().Where(b => b.fight && !b.dead)) Kill(b, () => b.dead, 3);
			Engine.Step(20);
		}
		Assert.True(Global.newsave && Global.endsong && group.exit.GetComponent<PolygonCollider2D>().isTrigger);
	}

	[Fact]
	public void SnowmanRisesForTheFightAndThrownSnowballsHurt()
	{
		// The snowman fight starts with level4snowmenstart. Its lunge takes 10, and it dies to 5
		// charge-2 blows.
		Global.difficultylevel = 2;
		Hero(-20, 0, true);
		Camera();
		Host.Make<SnowmanGroup>("SnowmanGroup", 0, 0, g =>
		{
			g.snowmanprefab = Engine.Prefab<Snowman>("snowman");
			g.entrance = Host.Wall("entrance", 0, -8);
			g.exit = Host.Wall("exit", 0, 8);
		});
		Engine.Step(2);
		turok.SetPosAndDir(0, 0, 7);
		Host.Until(() => Global.level4snowmenstart, "the fight starts");
		Snowman snowman = Object.FindObjectOfType<Snowman>();
		Assert.True(snowman.fight);
		Host.Until(() => turok.hp < 100, "the snowman's lunge lands");
		Assert.Equal(90, turok.hp);
		Assert.Equal(5, Kill(snowman, () => snowman.dead, 2));

		// Turok is moved off and 50 steps pass before a thrower with startdelay -1 is made. Its
		// snowball takes 40, from 90 to 50.
		turok.SetPosAndDir(-20, -20, 7);
		Engine.Step(50);
		Host.Make<Snowthrower>("Snowthrower", -10, -14, t => { t.startdelay = -1; t.snowballprefab = Engine.Prefab<Snowball>("snowball"); });
		Host.Until(() => turok.hp < 90, "a snowball rolls into Turok", 800);
		Assert.Equal(50, turok.hp);
	}

	[Fact]
	public void GiantFlyerSnowsWindsAndDiesOnlyLanded()
	{
		Hero(0, -8, true, 4);
		Camera();
		SnowBossBlock block = Host.Make<SnowBossBlock>("SnowBossBlock", 10, 6, b => { b.tag = "BossSnow"; b.gameObject.AddComponent<BoxCollider2D>(); });
		BossGiantFlying boss = Host.GiantFlyerArena(0, -4, hud);
		GiantFlyingHonker gfh = hud.giantflying;
		Engine.Step(2);
		turok.SetPosAndDir(0, -4, 5);
		Host.Until(() => Global.playsong, "the fight's song");
		// The fight plays song -3, sets startedgiantflying and makes Turok a snowjumper, and a low
		// pass takes 20.
		Assert.Equal(-3, Global.songnum);
		Assert.True(Global.startedgiantflying && turok.snowjumper);
		Host.Until(() => turok.hp < 100, "a low pass hurts Turok");
		Assert.Equal(80, turok.hp);
		Host.Until(() => Get<int>(block, "snow") > 0, "the low pass snows on the block");
		// With Turok at (3, 0) when the flyer lands, the landing clears the block's snow to 0 and
		// pushes him past x 5.
		turok.SetPosAndDir(3, 0, 3);
		Host.Until(() => gfh.gamestate == "standing", "the boss lands");
		Assert.Equal(0, Get<int>(block, "snow"));
		Assert.True(turok.X > 5, "the landing wind pushes Turok away: " + turok.X);
		// Each of the 40 charge-3 blows waits for the flyer to be standing.
		Assert.Equal(40, Kill(gfh, () => gfh.dead, 3, 4, () => gfh.gamestate == "standing"));
		Host.Until(() => Global.beatlevel4giantflying, "the talk after the win", 3000);
		Assert.True(boss.endlevel && Global.newsave && Global.endsong);
	}

	[Fact]
	public void LizardMenLockTheRoomUntilBothDie()
	{
		Global.difficultylevel = 2;
		Hero(0, -10, false, 5);
		Camera();
		// Lizards 0 and 1 stand at x -2 and 2, y 4, for the first room; lizards 2 and 3 stand at x
		// 6 and 10, y 30, for the group's room.
		LizardMen[] lizards = Enumerable.Range(0, 4).Select(i => Host.Make<LizardMen>("lizard" + i, -2 + i * 4, i < 2 ? 4 : 30, l => l.stand = true)).ToArray();
		InvisibleWall[] walls = Host.Many<InvisibleWall>(2, "wall", -5, 5);
		FirstLizardMen first = Host.Make<FirstLizardMen>("FirstLizardMen", 0, 0, f =>
		{
			f.lizard1 = lizards[0];
			f.lizard2 = lizards[1];
			f.door = Host.Wall("door", -8, 0).GetComponent<PolygonCollider2D>();
			f.door2 = Host.Wall("door2", 8, 0).GetComponent<PolygonCollider2D>();
			f.door3 = Host.Wall("door3", 0, 8).GetComponent<PolygonCollider2D>();
			f.invisiblewalls = walls;
		});
		Engine.Step(2);
		turok.SetPosAndDir(0, -1, 5);
		Host.Until(() => Global.playsong, "the fight's song");
		Assert.Equal(-8, Global.songnum);
		// While the first pair fights, the door is shut (not a trigger) and the walls are on.
		// Lizard 0 dies to 5 charge-2 blows.
		Assert.False(first.door.isTrigger);
		Assert.True(walls[0].active);
		Host.Until(() => turok.hp < 100, "a lizard's lunge lands");
		Assert.Equal(90, turok.hp);
		Assert.Equal(5, Kill(lizards[0], () => lizards[0].dead, 2));
		Kill(lizards[1], () => lizards[1].dead, 3);
		Engine.Step(2);
		Assert.True(Global.level5beatfirstlizardmen && Global.newsave && Global.endsong);
		Assert.True(first.door.isTrigger && !walls[0].active);

		// Both flags are cleared so the second room's asserts see only what LizardMenGroup sets.
		Global.playsong = Global.endsong = false;
		LizardMenGroup group = Host.Make<LizardMenGroup>("LizardMenGroup", 4, 34, g =>
		{
			g.lizardmen = new[] { lizards[2], lizards[3] };
			g.door = Host.Wall("gdoor", -4, 40);
			g.door2 = Host.Wall("gdoor2", 12, 40);
			// The group runs with door3 null and an empty wall array.
			g.door3 = null;
			g.invisiblewalls = new InvisibleWall[0];
		});
		Engine.Step(1);
		turok.SetPosAndDir(4, 34, 5);
		Engine.Step(2);
		// Two steps after Turok enters at (4, 34), the song plays, lizard 2 fights and the door is
		// shut. Once both are dead, door2 opens.
		Assert.True(Global.playsong && lizards[2].fight && !group.door.GetComponent<PolygonCollider2D>().isTrigger);
		foreach (LizardMen l in group.lizardmen) Kill(l, () => l.dead, 3);
		Engine.Step(2);
		Assert.True(Global.endsong && group.door2.GetComponent<PolygonCollider2D>().isTrigger);
	}

	[Fact]
	public void MoonLizardBitesCallsLizardsAndFreesAndar()
	{
		Hero(0, -10, true, 5);
		Camera();
		Global.andargone = andar.trappedbylizardmen = true;
		BossMoonLizard boss = Host.MoonLizardDen(0, 0, Reinforcements());
		MoonLizard ml = boss.moonlizard;
		Engine.Step(2);
		turok.SetPosAndDir(13.6f, 0.1f, 5);
		Host.Until(() => Global.playsong, "the fight's song");
		Assert.Equal(-2, Global.songnum);
		Assert.Same(ml, hud.moonlizard);
		Assert.False(boss.door.GetComponent<PolygonCollider2D>().isTrigger);
		// Turok is put back on the attack trigger every 60 frames until a bite takes 10.
		Host.Until(() =>
		{
			if (Time.frameCount % 60 == 0) turok.SetPosAndDir(ml.attacktrigger.transform.position.x, ml.attacktrigger.transform.position.y, 3);
			return turok.hp < 100;
		}, "the moon lizard's bite lands");
		Assert.Equal(90, turok.hp);
		// Twenty charge-3 blows take hp to 0. After the talk and the walk, the game saves, Andar
		// is freed in both flags and the door opens.
		Assert.Equal(20, Kill(ml, () => ml.hp <= 0, 3, 4));
		Host.Until(() => Global.level5beatmoonlizard, "the talk and the walk to camp", 3000);
		Assert.True(Global.newsave && !Global.andargone && !andar.trappedbylizardmen);
		Assert.True(boss.door.GetComponent<PolygonCollider2D>().isTrigger);
	}

	[Fact]
	public void SpiderWebsBurnFromFireArrowsAndItsDeathOpensTheWay()
	{
		Hero(20, -10, false, 5);
		Camera();
		Spider spider = Host.Make<Spider>("Spider", 0, 0, sp =>
		{
			for (int i = 0; i < 3; i++) sp.gameObject.AddComponent<PolygonCollider2D>().isTrigger = true;
			sp.topleft = Host.Thing("topleft", -2, 0);
			sp.webprefab.tag = "Web";
		});
		hud.spider = spider;
		BossSpider boss = Host.Make<BossSpider>("BossSpider", 7.5f, -1, b =>
		{
			b.spider = spider;
			b.door = Host.Wall("door", 0, -15);
			b.door2 = Host.Wall("door2", 30, -15);
			b.invisiblewalls = Host.Many<InvisibleWall>(2, "wall", -5, 5);
		});
		Engine.Step(2);
		turok.SetPosAndDir(7.5f, -1, 5);
		Host.Until(() => Global.playsong, "the fight's song");
		Assert.Equal(-7, Global.songnum);
		Host.Until(() => Object.FindObjectOfType<Web>() != null, "a web ball lands as a web");
		Web web = Object.FindObjectOfType<Web>();
		Host.Until(() => turok.hp < 100, "the spider lands on Turok");
		Assert.Equal(90, turok.hp);

		// A draw of 25 flies 0.172 a step for 50 steps before it lands: 5.375 along x.
		bool left = spider.transform.position.x < web.transform.position.x;
		// left tells which side of the web the spider is on. Turok stands 5.375 beyond the web on
		// that side, facing 3 when the spider is left and 7 when it is right.
		turok.SetPosAndDir(web.transform.position.x + (left ? 5.375f : -5.375f), web.transform.position.y, left ? 3 : 7);
		turok.arrowtype = 2;
		// After 20 steps, 25 Bow calls one step apart make the draw of 25 measured above, then
		// BowShoot fires with arrowtype 2.
		Engine.Step(20);
		for (int i = 0; i < 25; i++)
		{
			turok.Bow(left ? 3 : 7);
			Engine.Step(1);
		}
		turok.BowShoot();
		Host.Until(() => web.onfire, "the fire arrow lights the web", 100);
		Host.Until(() => !web.gameObject.activeSelf, "the web burns away", 100);

		// Blows wait until jumpframe is below 7 or above 11, which skips the frames where
		// BlowsPassUnderTheSpiderInItsJump shows blows passing under and the ones before landing.
		// It takes 54 blows, then the win sets gotolevel 4, saves, opens both doors and hides the
		// boss hp bar.
		Assert.Equal(54, Kill(spider, () => spider.dead, 3, 4, () => Get<int>(spider, "jumpframe") < 7 || Get<int>(spider, "jumpframe") > 11));
		Host.Until(() => Global.level5beatspider, "the talk after the win", 1000);
		Assert.Equal(4, Global.gotolevel);
		Assert.True(Global.newsave && Global.endsong);
		Assert.True(boss.door.GetComponent<PolygonCollider2D>().isTrigger && boss.door2.GetComponent<PolygonCollider2D>().isTrigger);
		Assert.False(hud.newbosshp.gameObject.activeSelf);
	}

	[Fact]
	public void PalePeopleCannotDieAndTheirTouchKillsUnlessLit()
	{
		Hero(0, 0, false, 6);
		PalePeople pale = Host.Make<PalePeople>("PalePeople", 12, 0);
		// A Light-tagged thing with a 3 by 3 box lights the pale one's spot.
		GameObject light = Host.Thing("light", 12, 0);
		light.tag = "Light";
		light.AddComponent<BoxCollider2D>().size = new Vector2(3, 3);
		Engine.Step(2);
		Strike(pale, 3, 1);
		Assert.True(Get<bool>(pale, "hit"));
		// Each blow sets hit, yet Kill reaches its 300-blow limit without dead ever being set.
		Assert.Equal(300, Kill(pale, () => Get<bool>(pale, "dead"), 3, 4));
		// Inside the light Turok is unharmed on its spot. With the light off and Turok 4 away, its
		// touch takes all 100 hp.
		turok.SetPosAndDir(12, 0, 3);
		Engine.Step(5);
		Assert.Equal(100, turok.hp);
		light.SetActive(false);
		turok.SetPosAndDir(pale.transform.position.x + 4, 0, 3);
		Host.Until(() => turok.hp <= 0, "the pale one reaches Turok", 300);
		Assert.Equal(0, turok.hp);
	}

	[Fact]
	public void MistHiddenMenComeInFiveWavesAndTheMistThickens()
	{
		Global.beatlevel6misthidden = false;
		Hero(0, -10, true, 6);
		Camera();
		MistHiddenMen[] men = Enumerable.Range(0, 9).Select(i => Host.Make<MistHiddenMen>("hidden" + i, -4 + i, 3)).ToArray();
		Mist[] mist = Enumerable.Range(0, 2).Select(i => Host.Make<Mist>("mist" + i, i * 4, 0, m => m.middle = true)).ToArray();
		MistHiddenGroup group = Host.Make<MistHiddenGroup>("MistHiddenGroup", 0, 0, g =>
		{
			g.door1 = Host.Wall("door1", -10, 0);
			g.door2 = Host.Wall("door2", 10, 0);
			g.twalkpos = Host.Thing("twalkpos", 0, -2);
			g.invisiblewalls = Host.Many<InvisibleWall>(2, "wall", -5, 5);
			g.hiddenmen = men;
			g.middlemist = mist;
		});
		Engine.Step(2);
		// The men wait inactive until Turok enters. Then song -8 plays, and only men[0] fights;
		// its spear takes 10, and it dies to 6 charge-2 blows, after which men 1 and 2 fight
		// together.
		Assert.False(men[0].gameObject.activeSelf);
		turok.SetPosAndDir(0, 0, 5);
		Host.Until(() => Global.playsong, "the fight's song");
		Assert.Equal(-8, Global.songnum);
		Assert.True(men[0].fight && !men[1].gameObject.activeSelf);
		Host.Until(() => turok.hp < 100, "a hidden man's spear lands");
		Assert.Equal(90, turok.hp);
		Assert.Equal(6, Kill(men[0], () => men[0].dead, 2));
		Engine.Step(2);
		Assert.True(men[1].fight && men[2].fight);
		// Waves run while the group's gamestate starts with fight. Each pass refills hp and kills
		// every active fighting man with charge-3 blows.
		while (Get<string>(group, "gamestate").StartsWith("fight"))
		{
			turok.hp = 100;
			foreach (MistHiddenMen m in men.Where(m => m.fight && !m.dead && m.gameObject.activeSelf)) Kill(m, () => m.dead, 3);
			Engine.Step(2);
		}
		// At the end men[5] has not fought, the mist's nexta is 1, door1 is open and the song has
		// ended; the save follows the talk.
		Assert.False(men[5].fight);
		Assert.True(mist[0].nexta == 1f && group.door1.GetComponent<PolygonCollider2D>().isTrigger && Global.endsong);
		Host.Until(() => Global.beatlevel6misthidden, "the talk after the win", 1000);
		Assert.True(Global.newsave);
	}

	[Fact]
	public void VanishingHonkersFadeFightAndBothMustDie()
	{
		Global.level6beatvanishing = false;
		Hero(-10, -10, true, 6);
		Camera();
		VanishingHonker[] pair = new VanishingHonker[2];
		for (int i = 0; i < 2; i++)
		{
			int n = i;
			pair[i] = Host.Make<VanishingHonker>("vanishing" + i, 0, 0, v =>
			{
				v.lizardnum = n + 1;
				v.seetriggers = Host.Many<Trigger>(4, "see" + n, 0, 0);
				v.attacktrigger = Host.Make<Trigger>("attacktrigger" + n);
			});
		}
		pair[0].otherlizard = pair[1];
		pair[1].otherlizard = pair[0];
		hud.vanishing1 = pair[0];
		hud.vanishing2 = pair[1];
		VanishingArea area = Host.Make<VanishingArea>("VanishingArea", 10, 0, a =>
		{
			a.door = Host.Wall("door", 0, -15);
			a.door2 = Host.Wall("door2", 30, -15);
			a.lizard1 = pair[0];
			a.lizard2 = pair[1];
			a.invisiblewalls = Host.Many<InvisibleWall>(2, "wall", -5, 5);
		});
		Engine.Step(2);
		turok.SetPosAndDir(10, 0, 5);
		Host.Until(() => Global.playsong, "the fight's song");
		Assert.Equal(-2, Global.songnum);
		// ready is not set by hand here, yet both honkers are ready once the song plays, with
		// newalpha 0.
		Assert.True(pair[0].ready && pair[1].ready && pair[0].newalpha == 0);
		Host.Until(() => pair[0].gamestate != "wait", "the fight starts");
		Assert.False(area.door.GetComponent<PolygonCollider2D>().isTrigger);
		Host.Until(() =>
		{
			if (Time.frameCount % 60 == 0) turok.SetPosAndDir(pair[0].attacktrigger.transform.position.x, pair[0].attacktrigger.transform.position.y, 3);
			return turok.hp < 100;
		}, "a vanishing honker's bite lands");
		// The bite takes 20. Turok is then moved to (-10, -10) before the blows.
		Assert.Equal(80, turok.hp);
		turok.SetPosAndDir(-10, -10, 3);
		// After 20 blows kill one honker, 50 steps pass with the other still alive and the door
		// still shut. Only the second death ends the song and opens door2.
		Assert.Equal(20, Kill(pair[0], () => pair[0].hp <= 0, 3, 4));
		Engine.Step(50);
		Assert.True(pair[1].hp > 0 && area.door.GetComponent<PolygonCollider2D>().isTrigger == false);
		Kill(pair[1], () => pair[1].hp <= 0, 3, 4);
		Engine.Step(2);
		Assert.True(Global.endsong && area.door2.GetComponent<PolygonCollider2D>().isTrigger);
		Host.Until(() => Global.level6beatvanishing, "the talk after the win", 1000);
		Assert.True(Global.newsave);
	}

	[Fact]
	public void LavaBlocksCrumbleInAChainAndTheCrossingEndsInCamp()
	{
		Hero(0, -6, true, 6);
		Camera();
		// Blocks stand 1.5 apart at 20, 21.5 and 23, with one more at 27. Falls stand at 20 and
		// 25; after two steps the fall at 20 is inactive and the one at 25 active.
		LavaBlock[] blocks = new[] { 20f, 21.5f, 23f, 27f }.Select(x => Host.Make<LavaBlock>("block" + x, x, 0)).ToArray();
		LavaFall[] falls = new[] { 20f, 25f }.Select(x => Host.Make<LavaFall>("fall" + x, x, 0)).ToArray();
		GameObject camp2 = Host.Thing("camp2", 40, 0, false);
		Host.Make<LavaArea>("LavaArea", 10, 0, a =>
		{
			a.andarrunpos = Host.Thing("andarrunpos", 30, 0);
			a.yellpos = Host.Thing("yellpos", 30, 1);
			a.andaracrosspos = Host.Thing("andaracrosspos", 30, 0);
			a.crosstrigger = Host.Make<Trigger>("crosstrigger", 32, 0);
			a.camp2 = camp2;
		});
		Engine.Step(2);
		Assert.False(falls[0].gameObject.activeSelf);
		Assert.True(falls[1].gameObject.activeSelf);

		turok.SetPosAndDir(10, 0, 7);
		// Turok at 10 starts Andar's crossing, and once level6startedlava is set he has control.
		Host.Until(() => Global.level6startedlava, "Andar crosses first", 3000);
		Assert.False(turok.cantcontrol);
		// Turok stands two steps on the first block, then moves off. Block 23 still stands 99
		// steps later and is gone at 101, the first three gone with their falls shown, while the
		// block at 27 stays.
		turok.SetPosAndDir(20, 0, 7);
		Engine.Step(2);
		turok.SetPosAndDir(26, -4, 7);
		Engine.Step(99);
		Assert.True(blocks[2].gameObject.activeSelf);
		Engine.Step(2);
		Assert.True(blocks.Take(3).All(b => !b.gameObject.activeSelf && Get<GameObject>(b, "fall").activeSelf) && blocks[3].gameObject.activeSelf);

		// At 30 hp Turok reaches the cross trigger at 32. The camp restores him to 100, sets
		// campsite 2 and moves him to camp2 at (40, 0).
		turok.hp = 30;
		turok.SetPosAndDir(32, 0, 7);
		Host.Until(() => Global.newsave, "the camp after the crossing", 1000);
		Assert.True(Global.level6setupcamp && camp2.activeSelf && turok.hp == 100);
		Assert.Equal(2, Global.level6campsite);
		Assert.Equal(new Vector3(40, 0, 0), turok.transform.position);
	}

	[Fact]
	public void DeathlessLosesItsCoatInTheGeysersAndItsDeathRollsTheCredits()
	{
		Hero(-10, -10, true, 6);
		Camera();
		Deathless deathless = Host.Make<Deathless>("Deathless", 0, 0, d =>
		{
			for (int i = 0; i < 3; i++) d.gameObject.AddComponent<PolygonCollider2D>();
			foreach (PolygonCollider2D c in d.GetComponents<PolygonCollider2D>()) c.isTrigger = false;
			d.diagshockprefabs = Enumerable.Range(0, 4).Select(i => Engine.Prefab<Shockwave>("diagshock" + i)).ToArray();
			d.quakefx = new fx[0];
		});
		hud.deathless = deathless;
		Engine.Step(1);
		// spots is read after one step, and a geyser hole goes on each spot with its explode
		// trigger there.
		GeyserHole[] holes = Get<Vector2[]>(deathless, "spots").Select((p, i) => Host.Make<GeyserHole>("geyser" + i, p.x, p.y, g => g.explodetrigger = Host.Thing("explode" + i, p.x, p.y))).ToArray();
		BossDeathless boss = Host.Make<BossDeathless>("BossDeathless", -4, 0, b =>
		{
			b.door = Host.Wall("door", -20, 0);
			b.door2 = Host.Wall("door2", 30, 0);
			b.geyserholes = holes;
			b.invisiblewall = Host.Make<InvisibleWall>("wall");
			b.invisiblewall2 = Host.Make<InvisibleWall>("wall2");
			b.campos = Host.Thing("campos", 8, 0);
			b.endpos = Host.Thing("endpos", 30, 10);
			b.exitpos = Host.Thing("exitpos", 40, 10);
			b.walkpos = Host.Thing("walkpos", -4, 0);
			b.endtrigger = Host.Make<Trigger>("endtrigger", 26, 10);
		});
		Engine.Step(2);
		turok.SetPosAndDir(-4, 0, 7);
		Host.Until(() => Global.playsong, "the fight's song", 3000);
		Assert.Equal(-6, Global.songnum);
		// When song -6 plays, the boss is covered, every hole has startwater set and the invisible
		// wall is up.
		Assert.True(deathless.covered && holes.All(h => h.startwater) && boss.invisiblewall.active);
		Func<bool> grounded = () => Get<float>(deathless, "jumpheight") <= 0.2f;
		Host.Until(grounded, "the boss on the ground");
		// A grounded blow on the coat bounces Turok and leaves hp at 120. Standing on spots[5],
		// Turok then loses 20.
		Strike(deathless, 3, 0);
		Assert.True(turok.attackbounce);
		Assert.Equal(120, deathless.hp);
		Vector2 middle = Get<Vector2[]>(deathless, "spots")[5];
		turok.SetPosAndDir(middle.x, middle.y, 7);
		int before = turok.hp;
		Host.Until(() => turok.hp < before, "a shockwave or charge hurts Turok");
		Assert.Equal(20, before - turok.hp);
		Host.Until(() => !deathless.covered, "a geyser washes the coat off", 3000);
		Host.Until(() => Global.level6seedeathless, "Turok sees the coat gone", 1000);
		// After a geyser washes off the coat and Turok has seen it, 40 charge-3 blows, each while
		// uncovered and grounded, take hp to 0.
		Assert.Equal(40, Kill(deathless, () => deathless.hp <= 0, 3, 4, () => !deathless.covered && grounded()));
		Host.Until(() => Global.beatlevel6deathless, "the talk after the win", 2000);
		Assert.True(boss.door.GetComponent<PolygonCollider2D>().isTrigger && !boss.invisiblewall.active);
		// After the talk the door opens and the wall is down. Walking to the end trigger at (26,
		// 10) leads to the credits.
		turok.SetPosAndDir(26, 10, 7);
		Host.Until(() => Global.gotocredits, "the walk out to the credits", 3000);
		Assert.True(Global.gamecredits && Global.endsong);
	}

	[Fact]
	public void OldDeathlessBouncesBlowsWhileCoveredAndChargesTurok()
	{
		Global.difficultylevel = 2;
		Hero(-10, -10, true, 6);
		OldDeathless old = Host.Make<OldDeathless>("OldDeathless", 0, 0, d =>
		{
			// The old boss's collider is made solid. Its charge takes 10, and a covered blow
			// bounces off with hp still 1400.
			d.GetComponent<PolygonCollider2D>().isTrigger = false;
			d.quakefx = new fx[0];
		});
		Engine.Step(1);
		old.gamestate = "start";
		Vector2 middle = Get<Vector2[]>(old, "spots")[5];
		turok.SetPosAndDir(middle.x, middle.y, 7);
		Func<bool> grounded = () => Get<float>(old, "jumpheight") <= 0.2f;
		Host.Until(() => turok.hp < 100, "the old boss's charge hurts Turok");
		Assert.Equal(90, turok.hp);
		Host.Until(grounded, "the boss on the ground");
		Strike(old, 3, 0);
		Assert.True(turok.attackbounce);
		Assert.Equal(1400, old.hp);
		// The cover returns when its clean time runs out, so it is taken off before each blow.
		Assert.Equal(471, Kill(old, () => old.hp <= 0, 3, 4, () => { old.covered = false; return grounded(); }, 500));
		Host.Until(() => old.gamestate == "dead", "the old boss falls");
	}

	[Fact]
	public void HazardsSprayArmAndPushTurokBack()
	{
		Hero(0, 0);
		Host.Make<Geyser>("Geyser", 0, 0, g => g.waterprefab = Engine.Prefab<GeyserWater>("water"));
		Func<int> drops = () => Object.FindObjectsOfType<GeyserWater>().Length;
		int made = Time.frameCount;
		Host.Until(() => drops() > 0, "the geyser sprays");
		// The first drops come 61 frames after the geyser is made, two of them. Twenty-nine steps
		// later there are 60, as two a step gives: 2 + 29 × 2 = 60.
		Assert.Equal(61, Time.frameCount - made);
		Assert.Equal(2, drops());
		Engine.Step(29);
		Assert.Equal(60, drops());
		Host.Until(() => drops() == 0, "the drops land", 200);
		Assert.True(turok.hittime == 0 && turok.hp == 100);

		SpikePlant plant = Host.Make<SpikePlant>("SpikePlant", 10, 0);
		// Turok stands 0.3 from the plant, and for 20 steps he is neither hit nor moved. Then the
		// 16 spikes come out within 5 steps and push him past 10.6 without costing hp.
		turok.SetPosAndDir(10.3f, 0, 3);
		Engine.Step(20);
		Assert.Equal(0, turok.hittime);
		Assert.Equal(10.3f, turok.X);
		Host.Until(() => turok.hittime > 0, "the thorns come out", 5);
		Assert.Equal(16, Get<System.Collections.Generic.List<GameObject>>(plant, "spikes").Count);
		Engine.Step(10);
		Assert.True(turok.X > 10.6f, "the thorns push him back: " + turok.X);
		Assert.Equal(100, turok.hp);

		Host.Make<ThornBarrier>("ThornBarrier", 20, 0);
		// Turok starts 0.8 short of the barrier and runs right after 40 steps. Once he is hit, it
		// pushes him back below 19.5.
		turok.SetPosAndDir(19.2f, 0, 7);
		Engine.Step(40);
		Input.SetAxis("p1lsh", 1);
		Host.Until(() => turok.hittime > 0, "Turok runs into the thorn barrier", 30);
		Input.SetAxis("p1lsh", 0);
		Engine.Step(5);
		Assert.True(turok.X < 19.5f, "the barrier pushes him back: " + turok.X);
	}

	[Fact]
	public void SwordGuyRunsOnItsOwnPadAndRectanglesTouchAndDraw()
	{
		// With controldevice 1 the guy reads the p2 axes, so p1lsh does nothing. p2lsh and p2lsv
		// at 1 for 10 steps move it to (1, -1), so a positive vertical moves it down.
		SwordGuy guy = Host.Make<SwordGuy>("SwordGuy", 0, 0, g => g.controldevice = 1);
		Input.SetAxis("p1lsh", -1);
		Engine.Step(5);
		Assert.Equal(Vector3.zero, guy.transform.position);
		Input.SetAxis("p2lsh", 1);
		Input.SetAxis("p2lsv", 1);
		Engine.Step(10);
		Assert.Equal(1f, guy.transform.position.x, 3);
		Assert.Equal(-1f, guy.transform.position.y, 3);
		// After its 15 steps it draws at sorting order 60 and plays knight at normalized time
		// 6/72.
		Assert.Equal(60, guy.GetComponent<SpriteRenderer>().sortingOrder);
		Animator anim = guy.GetComponent<Animator>();
		Assert.Equal("knight", anim.playing);
		Assert.Equal(6 / 72f, anim.normalizedTime, 4);

		Rectangle a = ScriptableObject.CreateInstance<Rectangle>(), b = ScriptableObject.CreateInstance<Rectangle>();
		a.Set(0, 0, 1, 1);
		b.Set(1, 1, 2, 2);
		// A rectangle set at (1, 1) counts as touching a in either order, while one set at (1.01,
		// 0) does not.
		Assert.True(a.Intersects(b) && b.Intersects(a));
		b.Set(1.01f, 0, 1, 1);
		Assert.False(a.Intersects(b) || b.Intersects(a));
		// Draw makes four red lines that are still there after 9 steps and gone at the tenth.
		a.Draw();
		Func<LineRenderer[]> lines = () => Object.FindObjectsOfType<LineRenderer>();
		Engine.Step(9);
		Assert.Equal(4, lines().Length);
		Assert.True(lines().All(l => l.startColor == Color.red));
		Engine.Step(1);
		Assert.Empty(lines());
	}
}
