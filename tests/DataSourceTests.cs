/*
 * Tests the Bluetooth mode's data source through ModeTestBase's Start, Scpi, Get, App and Form.
 * They switch the feed between the IQ stream and the capture buffer over SCPI and through the
 * Input/Output panel. They also store the current measurement into the capture buffer and check
 * when that buffer is freed.
 */
using System.Reflection;
using Agilent.SA.AppCommon;
using Agilent.SA.Application;
using Agilent.SA.Application.Controls;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Bluetooth.Tests
{
	public class DataSourceTests : ModeTestBase
	{
		[Fact]
		public void StoreCopiesTheTxAcquisitionIntoTheCaptureBufferUntilReleased()
		{
			Start();
			Scpi(":FEED:SOURce CAPTurebuffer");
			// The query replies with the enum name in capitals, so the "CAPTurebuffer" sent above
			// was taken as a prefix of that name.
			Assert.Equal("CAPTUREBUFFER", Scpi(":SENSe:FEED:DATA?"));

			Scpi(":SENSe:FEED:DATA:STORe");
			Assert.True(Get<IBooleanParameter>("IsCaptureBufferValid").Value);
			Assert.True(App.CaptureBuffer.Length > 0);

			// Releasing drops the buffer, a later store makes a new one, and Dispose drops it
			// again.
			App.ReleaseResources();
			Assert.Null(App.CaptureBuffer);

			Scpi(":FEED:SOUR:STOR");
			Assert.NotNull(App.CaptureBuffer);
			App.Dispose();
			Assert.Null(App.CaptureBuffer);
		}

		[Fact]
		public void StoreDoesNothingForAMeasurementWithoutIQCapture()
		{
			Start("IBSP");

			// A null reply means no SCPI error line, so the store is accepted even though nothing
			// is captured.
			Assert.Null(Scpi(":FEED:DATA:STOR"));

			Assert.False(Get<IBooleanParameter>("IsCaptureBufferValid").Value);
			Assert.Null(App.CaptureBuffer);
		}

		[Fact]
		public void InputOutputKeyOpensTheDataSourcePanel()
		{
			Start();
			Form.PressHardKey("Input/Output");
			// IOPanelInfo creates this key hidden, so Visible shows the mode has set it up.
			IBranchSoftKeyInfo branch = (IBranchSoftKeyInfo)PanelBase.Current.GetSoftKeyInfo("_dataSourceBtn");
			Assert.True(branch.Visible);
			Assert.Equal("Inputs", branch.SupplementalText);

			branch.Press();
			DataSourcePanel panel = Assert.IsType<DataSourcePanel>(PanelBase.Current);
			Assert.Equal(new[] { 3095, 3096, 3097, 3099 }, new[] { panel.HelpContext, panel.InputsButton.HelpContext,
				panel.CaptureBufferButton.HelpContext, panel.CurrentMeasToCaptureBufferButton.HelpContext });
			panel.CaptureBufferButton.Press();
			panel.CurrentMeasToCaptureBufferButton.Press();
			Assert.Equal("CAPTUREBUFFER", Scpi(":FEED:DATA?"));
			Assert.True(Get<IBooleanParameter>("IsCaptureBufferValid").Value);

			Form.PressHardKey("Input/Output");
			Assert.Equal("Capture Buffer", PanelBase.Current.GetSoftKeyInfo("_dataSourceBtn").SupplementalText);
			panel.InputsButton.Press();
			Assert.Equal("IQSTREAM", Scpi(":FEED:DATA?"));
		}

		[Fact]
		public void PanelCreatedWithoutArgumentsIsIgnored()
		{
			Start();
			MethodInfo onPanelCreated = typeof(BluetoothApplicationView).GetMethod("OnPanelCreated", BindingFlags.Instance | BindingFlags.NonPublic);

			// The test passes when the handler returns without throwing on a null sender and null
			// arguments.
			onPanelCreated.Invoke(Form.View, new object[] { null, null });
		}
	}
}
