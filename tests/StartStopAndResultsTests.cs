/*
 * Tests for start-up and shutdown side effects, result and initiate commands, and save/recall
 * registration. At start the preamp external gain is selected and amplitude corrections come on.
 * Closing the form turns the corrections off again. The AmpcorAllowed and MPAdapterAmpcorAllowed
 * platform flags, set before Start, decide the measurement configuration, the dependency
 * resolver's entries and which parameters are enabled. Other tests check the OBW results commands
 * with no data, the preselector-centre command and the Bluetooth save/recall panels.
 */
using System.Linq;
using Agilent.SA.Application;
using Agilent.SA.Application.Controls;
using Agilent.SA.Common.DR;
using Agilent.SA.Hardware;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Types;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Bluetooth.Tests
{
	public class StartStopAndResultsTests : ModeTestBase
	{
		[Fact]
		public void StartSelectsThePreampGainAndClosingTurnsCorrectionsOff()
		{
			Start();

			Assert.True(Get<IRelativeAmplitudeParameter>("ExtGainPreampDb").Enabled);
			// Only the preamp gain stays enabled; each of the other four external-gain entries
			// must be disabled.
			foreach (string key in new[] { "ExtGainMsDb", "ExtGainBtsDb", "ExtGainMsLossDb", "ExtGainBtsLossDb" })
				Assert.False(Get<IRelativeAmplitudeParameter>(key).Enabled);
			Assert.Equal(ExtGain.Preamp, Get<IEnumParameter>("ExtGainEnum").Value);
			Assert.True(App.AmplitudeCorrectionsOn);

			// The form is shown and then closed; corrections must be off afterwards.
			Form.Show();
			Form.Close();
			Assert.False(App.AmplitudeCorrectionsOn);
		}

		[Theory]
		[InlineData(true, false)]
		[InlineData(false, true)]
		public void CorrectionsFollowWhatThePlatformAllows(bool ampcor, bool mpAdapter)
		{
			PlatformSettings.AmpcorAllowed = ampcor;
			PlatformSettings.MPAdapterAmpcorAllowed = mpAdapter;
			Start();

			Assert.Equal(ampcor, App.GetMeasurement("IBEM").Config.SupportAmpcor);
			Assert.Equal(mpAdapter, App.GetMeasurement("TX").Config.SupportMPAdapterAmpcor);
			Assert.Equal(ampcor, App.DependencyResolver.Infos.Any(i => i is CorrectionStateDepInfo));
			Assert.Equal(mpAdapter, App.DependencyResolver.Infos.Any(i => i is MPAdapterCorrectionStateDepInfo));
			// The two cases are mutually exclusive. Exactly one PureSuperiorDepInfo is expected:
			// AmpcorTableEditorState for (true, false) and MPAdapterAmpcorTableEditorState for
			// (false, true).
			Assert.Equal(new[] { ampcor ? "AmpcorTableEditorState" : "MPAdapterAmpcorTableEditorState" },
				App.DependencyResolver.Infos.OfType<PureSuperiorDepInfo>().Select(i => i.Key));
			Assert.Equal(mpAdapter, Get<IBooleanParameter>("MPAdapterAmpcorApplyCorrections").Enabled);
			IBooleanParameterArray states = Get<IBooleanParameterArray>("MPAdapterAmpcorState");
			// Checks every element from 0 to Size-1; an empty array would pass trivially.
			Assert.All(Enumerable.Range(0, states.Size), i => Assert.Equal(mpAdapter, states[i].Enabled));
		}

		[Fact]
		public void ResultAndInitiateCommandsActOnTheCurrentMeasurement()
		{
			Start("OBW");
			// Before any acquisition OBW reports no limit failure. The compressed-data query and
			// the capture store both return -230 (stale data).
			Assert.Equal("0", Scpi(":CALC:CLIM:FAIL?"));
			Assert.Equal("-230,\"Data corrupt or stale;OBW holds no results\"", Scpi(":CALCulate:DATA:COMPress?"));
			Assert.StartsWith("-230", Scpi(":MMEMory:STORe:CAPTured \"capture.csv\""));

			Scpi(":INIT");
			Scpi(":INITiate:PAUSe");
			// One :INIT yields exactly one acquisition. Pausing then resuming clears Paused again.
			Assert.Equal(1, App.CurrentMeasurement.Acquisitions);
			Assert.True(App.CurrentMeasurement.Paused);
			Scpi(":INIT:RES");
			Assert.False(App.CurrentMeasurement.Paused);
		}

		[Theory]
		[InlineData(true, null, 1)]
		[InlineData(false, "-113,\"Undefined header\"", 0)]
		public void PreselectorCenterRunsWhereThePlatformHasItsScpi(bool available, string reply, int centerings)
		{
			PlatformSettings.PreselScpiAvailable = available;
			Start();

			Assert.Equal(reply, Scpi(":POWer:PCENter"));

			ImmediateAction action = Get<ImmediateAction>("Preselector Center");
			// The centring count is read from the handler's target object, so the handler must be
			// bound to a CommonPreselectorCenter instance.
			Assert.Equal(centerings, ((CommonPreselectorCenter)action.Handler.Target).CenterCount);
		}

		[Fact]
		public void SaveRecallPanelsAreRegisteredForTheModeAndRecallIsTrimmed()
		{
			Start();
			SaveRecallService service = (SaveRecallService)InstrumentServiceProvider.GetService<ISaveRecallService>();

			SoappExportPanel export = Assert.IsType<SoappExportPanel>(service.GetPanel(SaveRecallPanelType.Export, "Bluetooth"));
			SoappImportPanel import = Assert.IsType<SoappImportPanel>(service.GetPanel(SaveRecallPanelType.Import, "Bluetooth"));
			// Fixed help contexts, in this order: export result button, export capture button,
			// import capture button.
			Assert.Equal(new[] { 35875, 35876, 35874 }, new[] { export.MeasResultBtn.HelpContext, export.CaptureBufferBtn.HelpContext, import.CaptureBufferBtn.HelpContext });

			Form.PressHardKey("Recall");
			RecallPanel recall = Assert.IsType<RecallPanel>(PanelBase.Current);
			Assert.False(recall.TraceUpdateButton.Visible);
			Assert.Equal("", recall.StateButton.SupplementalText);
		}
	}
}
