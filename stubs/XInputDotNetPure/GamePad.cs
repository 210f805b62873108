// Stand-in for the XInputDotNetPure gamepad library: no device is here. It keeps the motor values
// that the game sets, which the host can read, and gives the pad state that the host sets.
namespace XInputDotNetPure
{
	public enum PlayerIndex { One, Two, Three, Four }

	public struct GamePadState
	{
		public bool IsConnected;
	}

	public static class GamePad
	{
		static readonly float[,] motors = new float[4, 2];
		static readonly bool[] connected = new bool[4];

		public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
		{
			motors[(int)playerIndex, 0] = leftMotor;
			motors[(int)playerIndex, 1] = rightMotor;
		}

		public static GamePadState GetState(PlayerIndex playerIndex)
		{
			return new GamePadState { IsConnected = connected[(int)playerIndex] };
		}

		// The host's part: read the motors, plug a pad in, start again.
		public static float LeftMotor(PlayerIndex p) { return motors[(int)p, 0]; }
		public static float RightMotor(PlayerIndex p) { return motors[(int)p, 1]; }
		public static void SetConnected(PlayerIndex p, bool on) { connected[(int)p] = on; }
		public static void Reset()
		{
			System.Array.Clear(motors, 0, motors.Length);
			System.Array.Clear(connected, 0, connected.Length);
		}
	}
}
