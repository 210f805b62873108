/*
 * Holds one player's saved state as public int fields: settings, collected items, per-level
 * progress markers, campsite choices and a few counters. The Serializable attribute lets the class
 * be serialized as one object. Each field starts at 0 unless the code gives it a value: levelnum
 * and difficultylevel start at 1, the four settings at 5, and each campsite index at 1.
 */
using UnityEngine;
using System;


[System.Serializable]
public class SaveData
{
	//settings
	public int levelnum = 1;
	/// <summary>
	/// The four 5-valued settings give a new save a middle starting value; the scale they use is
	/// set by the code that reads them.
	/// </summary>
	public int difficultylevel = 1;
	public int rumblesetting = 5;
	public int bgmsetting = 5;
	public int sfxsetting = 5;
	public int shakesetting = 5;

	//items collected
	public int armornum;
	/// <summary>
	/// Item and progress markers are plain ints rather than bools; their values mean whatever the
	/// code that reads and writes them decides.
	/// </summary>
	public int foundflint;
	public int bone1;
	public int bone2;
	public int bone3;
	public int bone4;
	public int bone5;
	public int bone6;
	public int camprest;
	public int firstclimb;

	//level1
	public int beatlevel1tutorial;
	/// <summary>
	/// The level groups below follow one pattern: each level has started, beat and setup markers in
	/// these fields, named per level.
	/// </summary>
	public int beatlevel1singlecaveman;
	public int beatlevel1bear;
	public int beatlevel1cavemen;
	public int beatlevel1hallofsmall;
	public int level1setupcampsite;
	public int level1clearedclimb;
	public int level1startedbear;
	public int level1beatthreehorn;


	//level2
	public int startedlevel2;
	public int beatlevel2findtomahawk;
	public int beatlevel2beforeboss;
	public int beatlevel2crabs;
	public int level2setupcamp2;
	public int level2startedturtlepeople;
	public int level2starteddolphins;
	public int beatlevel2turtlepeople;
	public int beatlongneck;

	//level3
	public int beatlevel3findpoison;
	public int beatlevel3monkeymen;
	public int beatlevel3chase;
	public int beatlevel3spidermen;
	public int level3andarcaptured;
	public int level3setupcampsite;
	public int level3beatkillerhonker;
	public int startedlevel3;
	public int startedlevel3spidermen;
	public int andargone;

	//level4
	public int startedlevel4;
	public int beatlevel4boomerangmen;
	public int beatlevel4snowmen;
	public int level4setupcampsite;
	public int level4andarclimb;
	public int level4snowmenstart;
	public int level4tracks;
	public int beatlevel4giantflying;
	public int startedgiantflying;
	public int starteddeepsnow;

	//level5
	public int startedlevel5;
	public int level5setupcampsite;
	public int level5beatmoonlizard;
	public int level5beatfirstlizardmen;
	public int level5beatspider;
	public int gotflintstones;
	public int firstdark;
	public int firstplant;
	public int level5gotskin;
	public int gotlizardarmor;

	//level6
	public int startedlevel6;
	public int level6mist;
	public int beatlevel6misthidden;
	public int level6beatvanishing;
	public int level6setupcamp;
	public int level6seedeathless;
	public int beatlevel6deathless;
	public int level6startedlava;
	public int gotbonearmor;

	//campsites
	public int level1campsite = 1;
	/// <summary>
	/// Each level has its own campsite index, so progress through one level does not change the
	/// starting campsite of another.
	/// </summary>
	public int level2campsite = 1;
	public int level3campsite = 1;
	public int level4campsite = 1;
	public int level5campsite = 1;
	public int level6campsite = 1;
	/// <summary>
	/// These two are counters kept alongside the campsite data instead of among the collected
	/// items.
	/// </summary>
	public int healingplant;
	public int numberries;
}
