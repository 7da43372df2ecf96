/*
 * Checks what starting the application sets up and how the current measurement changes. Start with
 * no argument opens TX. A measurement name passed to Start, or a :CONFigure command, switches both
 * the current measurement and the active view. Leaving TX resets the trigger-fail flag and the
 * data source. WB1 families build the mode without MON. Any PlatformSettings value a test changes
 * is put back by ModeTestBase.Dispose.
 */
using System.Linq;
using Agilent.SA.Application;
using Agilent.SA.Common.DR;
using Agilent.SA.Hardware;
using Agilent.SA.Measurements.AcpMeasurement;
using Agilent.SA.Measurements.TransmitAnalysisMeasurement;
using Keysight.SA.Data;
using Keysight.SA.InstConfInterfaces;
using Xunit;

namespace Agilent.SA.Bluetooth.Tests
{
	public class StartAndSwitchTests : ModeTestBase
	{
		[Fact]
		public void StartOpensTheModeInTx()
		{
			Start();

			Assert.Equal("TX", App.CurrentMeasurement.Name);
			Assert.IsType<TransmitAnalysisMeasViewContainer>(Form.View.ActiveMeasurementView);
			foreach (string name in new[] { "TX", "ACP", "OBW", "IBSP", "IBEM", "MON" })
				Assert.Equal("BTooth.1.0", App.GetMeasurement(name).Version);
			Assert.True(App.GetMeasurement("TX").Config.SupportBBIQ);
			Assert.False(App.GetMeasurement("ACP").Config.SupportBBIQ);
			Assert.True(App.DependencyResolver.Initialized);
			Assert.Contains(App.DependencyResolver.Infos, i => i is CorrectionStateDepInfo);
			Assert.Contains("Internal Preamp", App.SharingTable.Keys.Cast<string>());
			Assert.Equal("NEGATIVE", Scpi(":TRIG:SLOP?"));
		}

		[Fact]
		public void StartArgumentAndConfigureSwitchTheMeasurement()
		{
			Start("ACP");
			Assert.Equal("ACP", App.CurrentMeasurement.Name);
			Assert.IsType<AcpMeasViewContainer>(Form.View.ActiveMeasurementView);

			Scpi(":CONFigure:TX");
			Assert.Equal("TX", App.CurrentMeasurement.Name);
			Assert.IsType<TransmitAnalysisMeasViewContainer>(Form.View.ActiveMeasurementView);
		}

		[Fact]
		public void SwitchingAwayFromTxForcesTheInputsAndRefusesTheDataSource()
		{
			Start();
			// Cleared first so that the query after switching to ACP shows that the switch sets it
			// back to 1.
			Get<IBooleanParameter>("Calculate Climits Fail").Value = false;
			Scpi(":FEED:DATA CAPTurebuffer");
			Assert.Equal("CAPTUREBUFFER", Scpi(":FEED:DATA?"));

			Scpi(":CONF:ACP");

			Assert.Equal("1", Scpi(":CALCulate:CLIMits:FAIL?"));
			Assert.Equal("IQSTREAM", Scpi(":SENSe:FEED:DATA?"));
			// Outside TX the capture-buffer source is refused with error -221, and the source
			// reads IQSTREAM. Back in TX the same command returns null, meaning no error.
			Assert.Equal("-221,\"Settings conflict;Setting not available\"", Scpi(":FEED:DATA CAPT"));
			Scpi(":CONF:TX");
			Assert.Null(Scpi(":FEED:DATA CAPT"));
		}

		[Theory]
		[InlineData(ProductFamilyEnum.WB1)]
		[InlineData(ProductFamilyEnum.WB1B)]
		public void WB1FamiliesLeaveMonOut(ProductFamilyEnum family)
		{
			// Set before Start so that the application is built for this family.
			PlatformSettings.ProductFamily = family;
			Start("MON");

			Assert.Null(App.GetMeasurement("MON"));
			Assert.Equal("TX", App.CurrentMeasurement.Name);
			// -113 (undefined header) shows that the MON command is not registered at all, not
			// merely refused.
			Assert.StartsWith("-113", Scpi(":CONF:MON"));
		}
	}
}
