// The start: does the engine's part for the boot scene and the scenes Global loads, then runs a
// short fixed input run: through the logos, New Game (normal difficulty) on the title screen, and a
// few seconds of level 1: the opening talk, walking to the training ground and a swing at a dummy.
// It prints what happens.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Program
{
	public static int Main()
	{
		Host.Reset();
		Console.WriteLine("save folder: " + Application.persistentDataPath);
		Host.Boot();
		string scene = "";
		Action report = () =>
		{
			string now = SceneManager.GetActiveScene().name;
			if (now != scene)
			{
				scene = now;
				Console.WriteLine("frame " + Time.frameCount + ": scene '" + scene + "' loaded");
			}
		};

		Host.Until(() => { report(); return Object.FindObjectOfType<MainMenu>() != null; }, "the title screen");
		Engine.Step(10);
		report();
		Host.Press("p1jump", 2);
		Console.WriteLine("title: New Game chosen");
		Engine.Step(5);
		Host.Press("p1jump", 2);
		Console.WriteLine("title: difficulty " + (Global.difficultylevel) + " chosen");
		Host.Until(() => { report(); return Object.FindObjectOfType<Turok>() != null && SceneManager.GetActiveScene().name == "newforest"; }, "level 1");
		report();

		Turok turok = Object.FindObjectOfType<Turok>();
		Host.Until(() => !turok.wakeup, "Turok up");
		Console.WriteLine("level " + Global.levelnum + ", frame " + Time.frameCount + ", Turok up at " + Where(turok));
		// The tutorial opens with a talk: interact skips each bubble until Turok may move.
		Host.Until(() => { Host.Press("p1interact", 2); Engine.Step(10); return !turok.cantcontrol; }, "the opening talk to end", 100);
		Console.WriteLine("frame " + Time.frameCount + ", the talk is over: Turok at " + Where(turok) + ", hp " + turok.hp);
		Input.SetAxis("p1lsh", 1);
		Engine.Step(50);
		Console.WriteLine("after walking right for 1 s: Turok at " + Where(turok) + ", hp " + turok.hp);
		// Down and right to the training mark; the tutorial then walks him to the first dummy.
		Input.SetAxis("p1lsh", -1);
		Input.SetAxis("p1lsv", 1);
		Host.Until(() => turok.cannormal, "the attack lesson", 1000);
		Input.SetAxis("p1lsh", 0);
		Input.SetAxis("p1lsv", 0);
		Console.WriteLine("frame " + Time.frameCount + ", at the training dummies: Turok at " + Where(turok));
		trainingdummy dummy = Object.FindObjectOfType<NewTutorial>().dummies[0];
		Host.Press("p1normal", 2);
		Engine.Step(30);
		Console.WriteLine("after a swing: the first dummy is " + (dummy.broken ? "broken" : "standing") + ", Turok at " + Where(turok) + ", hp " + turok.hp);

		Global.SavePoint();
		Engine.Step(2);
		string save = Path.Combine(Application.persistentDataPath, "TurokSave", "TurokSaveData.dat");
		Console.WriteLine(File.Exists(save) ? "save written: " + save + " (" + new FileInfo(save).Length + " bytes)" : "no save written");
		return 0;
	}

	static string Where(Turok t)
	{
		return "(" + t.X.ToString("F2") + ", " + t.Y.ToString("F2") + ")";
	}
}
