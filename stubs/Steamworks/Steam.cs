// Stand-in for the Steam client and the Steamworks.NET binding: no Steam client runs here. It acts
// as a running client on this machine for one user: it keeps the achievements that are set, stores
// them on StoreStats, and answers a stats request through the registered callbacks, which the
// engine stand-in delivers once a frame.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public enum EResult { k_EResultOK = 1 }

	public struct CSteamID
	{
		public ulong m_SteamID;
		public CSteamID(ulong id) { m_SteamID = id; }
		public override string ToString() { return m_SteamID.ToString(); }
	}

	public struct UserStatsReceived_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
		public CSteamID m_steamIDUser;
	}

	/// <summary>The client: its user, its achievements and the callbacks it has to answer.</summary>
	public static class SteamClient
	{
		internal const string PersonaName = "Player";
		internal const ulong AppID = 480;
		internal const ulong UserID = 76561197960265728UL;
		internal static readonly HashSet<string> set = new HashSet<string>();
		internal static readonly HashSet<string> stored = new HashSet<string>();
		internal static readonly List<Delegate> callbacks = new List<Delegate>();
		internal static readonly Queue<Action> pending = new Queue<Action>();

		public static IEnumerable<string> Achievements { get { return set; } }
		public static IEnumerable<string> StoredAchievements { get { return stored; } }

		/// <summary>Delivers the answers waiting for their callbacks, as SteamAPI.RunCallbacks does each frame.</summary>
		internal static void RunCallbacks()
		{
			while (pending.Count > 0)
			{
				pending.Dequeue()();
			}
		}

		public static void Reset()
		{
			set.Clear();
			stored.Clear();
			callbacks.Clear();
			pending.Clear();
			SteamManager.running = true;
		}
	}

	public static class SteamUserStats
	{
		public static bool SetAchievement(string pchName)
		{
			if (string.IsNullOrEmpty(pchName))
			{
				return false;
			}
			SteamClient.set.Add(pchName);
			return true;
		}

		public static bool StoreStats()
		{
			SteamClient.stored.UnionWith(SteamClient.set);
			return true;
		}

		public static bool RequestCurrentStats()
		{
			UserStatsReceived_t answer = new UserStatsReceived_t
			{
				m_nGameID = SteamClient.AppID,
				m_eResult = EResult.k_EResultOK,
				m_steamIDUser = new CSteamID(SteamClient.UserID)
			};
			foreach (Delegate d in SteamClient.callbacks)
			{
				if (d is Callback<UserStatsReceived_t>.DispatchDelegate dd)
				{
					SteamClient.pending.Enqueue(() => dd(answer));
				}
			}
			return true;
		}
	}

	public static class SteamFriends
	{
		public static string GetPersonaName()
		{
			return SteamClient.PersonaName;
		}
	}

	public class Callback<T>
	{
		public delegate void DispatchDelegate(T param);
		public static Callback<T> Create(DispatchDelegate func)
		{
			SteamClient.callbacks.Add(func);
			return new Callback<T>();
		}
	}
}

/// <summary>
/// Stand-in for the SteamManager script that a Steamworks.NET project carries: it reports whether
/// the client is running. Here the stand-in client always runs unless the host says otherwise.
/// </summary>
public static class SteamManager
{
	internal static bool running = true;
	public static bool Initialized { get { return running; } }
	public static void SetRunning(bool on) { running = on; }
}
