/*
 * Tests that drive the Bluetooth mode's main form through the ModeTestBase helpers and check its
 * Mode Setup panel. They cover the panel's two soft keys, their value lists and data-dictionary
 * bindings, when the LE PHY parameter is enabled (radio standard and licence), and when a soft key
 * tracks its parameter's state. Each test calls Start first, because Form and Dictionary exist
 * only once the application has started.
 */
using System.Linq;
using Agilent.SA.AppCommon;
using Agilent.SA.Application;
using Agilent.SA.LogicalLicenseInterfaces;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Bluetooth.Tests
{
	public class ModeSetupTests : ModeTestBase
	{
		[Fact]
		public void ModeSetupKeyShowsRadioStandardAndDeviceBoundToTheirStates()
		{
			Start();
			Form.PressHardKey("Mode Setup");

			// IsAssignableFrom both checks and casts, so the test stops here if pressing Mode
			// Setup left some other panel current.
			SoftPanelInfo panel = Assert.IsAssignableFrom<ModeSetupPanelBaseInfo>(PanelBase.Current);
			IOneOfNMenuSoftKeyInfo[] keys = panel.SoftKeys.Cast<IOneOfNMenuSoftKeyInfo>().ToArray();
			Assert.Equal(new[] { "Radio Standard", "Device" }, keys.Select(k => k.LabelText1));
			// Assert.Equal compares the sequences element by element, so reordering the key's
			// values fails the test.
			Assert.Equal(new object[] { BtModeStateFactory.RadioStd.BT, BtModeStateFactory.RadioStd.BLE, BtModeStateFactory.RadioStd.BLR }, keys[0].Values);
			Assert.Equal(new object[] { BtModeStateFactory.DeviceType.Controller, BtModeStateFactory.DeviceType.Host, BtModeStateFactory.DeviceType.EUT }, keys[1].Values);
			// Assert.Same checks reference identity: the key must hold the dictionary's own
			// parameter instance.
			Assert.Same(Dictionary["RadioMode"], keys[0].Param);
			Assert.Same(Dictionary["DeviceType"], keys[1].Param);
		}

		[Fact]
		public void LEPhyIsEnabledOnlyForBleAndNeverShownWithoutItsLicence()
		{
			Start();
			IEnumParameter radioMode = Get<IEnumParameter>("RadioMode");
			IEnumParameter lePhy = Get<IEnumParameter>("LEPhy");
			Assert.False(lePhy.Enabled);

			radioMode.Value = BtModeStateFactory.RadioStd.BLE;
			Assert.True(lePhy.Enabled);
			radioMode.Value = BtModeStateFactory.RadioStd.BLR;
			Assert.False(lePhy.Enabled);

			// Precondition for the panel check below: without this licence the LE PHY key must be
			// absent.
			Assert.False(BluetoothUtilities.IsLicensed(BluetoothType.BluetoothFiveBasicMode));
			Form.PressHardKey("Mode Setup");
			Assert.DoesNotContain(PanelBase.Current.SoftKeys, k => k.LabelText1 == "LE PHY");
		}

		[Fact]
		public void DeviceKeyFollowsItsStateOnlyWhileThePanelIsShown()
		{
			Start();
			Form.PressHardKey("Mode Setup");
			ISoftKeyInfo deviceKey = PanelBase.Current.GetSoftKeyInfo("DeviceTypeKey");
			IEnumParameter deviceType = Get<IEnumParameter>("DeviceType");

			deviceType.Enabled = false;
			Assert.False(deviceKey.Enabled);

			// Once another panel is shown, enabling the parameter no longer reaches the key, so
			// the key stays disabled.
			Form.PressHardKey("Input/Output");
			deviceType.Enabled = true;
			Assert.False(deviceKey.Enabled);
		}
	}
}
