// XInputDotNetPure (the driver of a gamepad: a device this machine lacks): a plain stand-in that keeps
// the motors' last values where the host can read them.
namespace XInputDotNetPure
{
    public enum PlayerIndex { One }

    public static class GamePad
    {
        public static float LeftMotor { get; private set; }
        public static float RightMotor { get; private set; }

        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            LeftMotor = leftMotor;
            RightMotor = rightMotor;
        }
    }
}
