namespace Agilent.SA.Bluetooth
{
	/// <summary>
	/// Help topic ids of the Bluetooth soft panels. The values are placeholders until the help
	/// file gives these topics their ids.
	/// </summary>
	public static class HelpTopicStrings
	{
		public const int Bt_Panel_ModeSetup = 35880;
		public const int Bt_Panel_ModeSetup_RadioStd = 35881;
		public const int Bt_Panel_ModeSetup_RadioStd_BT = 35882;
		public const int Bt_Panel_ModeSetup_RadioStd_BLE = 35883;
		public const int Bt_Panel_ModeSetup_RadioStd_BLR = 35884;
		public const int Bt_Panel_ModeSetup_LEPhy = 35885;
		public const int Bt_Panel_ModeSetup_DeviceType = 35886;
	}
}
