/*
 * Checks the shared trigger SCPI commands, preset of the trigger defaults and the attenuator, and
 * the internal preamp state that depends on PreampMaxFreq. The slope, delay and delay-state
 * commands write to every trigger source. Their queries answer for the measurement's current
 * source, or give defaults when that source has no such setting. Preset returns each source's
 * delay to -20 µs with its state on.
 */
using Agilent.SA.Hardware;
using Agilent.SA.Types;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Bluetooth.Tests
{
	public class TriggerAndPresetTests : ModeTestBase
	{
		[Fact]
		public void TriggerCommandsSetEverySourceAndQueriesAnswerForTheCurrentOne()
		{
			Start();
			// With Video current, the queries below answer for Video, while the dictionary checks
			// show that other sources changed too.
			Scpi(":TRIGger:TX:SOURce VIDeo");

			Scpi(":TRIG:SLOP NEG");
			Scpi(":TRIG:SEQ:DEL 3 ms");
			Scpi(":TRIG:DEL:STAT OFF");

			Assert.Equal("NEGATIVE", Scpi(":TRIG:SLOP?"));
			Assert.Equal("0.003", Scpi(":TRIG:DEL?"));
			Assert.Equal("0", Scpi(":TRIG:SEQ:DEL:STAT?"));
			// Index 1 of the external array, the periodic timer and RF burst were all updated
			// although Video is the current source.
			Assert.Equal(Slope.Negative, Get<IEnumParameterArray>("External Array Trigger Slope")[1].Value);
			Assert.Equal(0.003, Get<ITimeParameter>("Periodic Timer Trigger Delay").Value);
			Assert.False(Get<IBooleanParameter>("RFBurst Trigger Delay State").Value);

			// Range checks: 2 s is clamped to 0.5, -1 is clamped to -0.15, and DEFault gives -20
			// µs.
			Scpi(":TRIG:DEL 2");
			Assert.Equal("0.5", Scpi(":TRIG:DEL?"));
			Scpi(":TRIG:DEL -1");
			Assert.Equal("-0.15", Scpi(":TRIG:DEL?"));
			Scpi(":TRIG:DEL DEFault");
			Assert.Equal("-2E-05", Scpi(":TRIG:DEL?"));
		}

		[Theory]
		[InlineData("EXTernalFront", "POSITIVE", "0.001", "1")]
		[InlineData("PERiodictimer", "NEGATIVE", "0.001", "1")]
		[InlineData("IMMediate", "NEGATIVE", "0", "0")]
		public void QueriesAnswerTheSourcesOwnSettingOrTheDefault(string source, string slope, string delay, string state)
		{
			Start("ACP");
			Scpi(":TRIG:ACP:SOUR " + source);
			Scpi(":TRIG:SLOP POS");
			Scpi(":TRIG:DEL 1ms");
			Scpi(":TRIG:DEL:STAT ON");

			Assert.Equal(slope, Scpi(":TRIG:SLOP?"));
			Assert.Equal(delay, Scpi(":TRIG:DEL?"));
			Assert.Equal(state, Scpi(":TRIG:DEL:STAT?"));
		}

		[Fact]
		public void PresetRestoresTheModeTriggerDefaultsAndTheAttenuator()
		{
			Start();
			Scpi(":TRIG:DEL 1ms");
			Scpi(":TRIG:DEL:STAT OFF");
			// Single elements are changed so the loops below show that preset resets all four
			// array entries.
			Get<ITimeParameterArray>("External Array Trigger Delay")[3].Value = 0.1;
			Get<IBooleanParameterArray>("External Array Trigger Delay State")[2].Value = false;
			Get<IBooleanParameter>("Electrical Atten State").Enabled = false;

			Scpi(":SYSTem:PRESet");

			foreach (string source in new[] { "Video", "Line", "RFBurst", "Periodic Timer" })
			{
				// -20e-6 s matches the DEFault reply -2E-05 checked in the first test.
				Assert.Equal(-20e-6, Get<ITimeParameter>(source + " Trigger Delay").Value);
				Assert.True(Get<IBooleanParameter>(source + " Trigger Delay State").Value);
			}
			for (int i = 0; i < 4; i++)
			{
				Assert.Equal(-20e-6, Get<ITimeParameterArray>("External Array Trigger Delay")[i].Value);
				Assert.True(Get<IBooleanParameterArray>("External Array Trigger Delay State")[i].Value);
			}
			Assert.True(Get<IBooleanParameter>("Electrical Atten State").Enabled);
		}

		[Theory]
		[InlineData(0.0, false, "Internal preamp not installed")]
		[InlineData(3.6e9, true, "Invalid when auto tracking")]
		public void PresetDisablesTheInternalPreampOnlyWhenNoneIsInstalled(double preampMaxFreq, bool enabled, string message)
		{
			PlatformSettings.PreampMaxFreq = preampMaxFreq;
			Start();

			IBooleanParameter preamp = Get<IBooleanParameter>("Internal Preamp");
			IEnumParameter band = Get<IEnumParameter>("Internal Preamp Band");
			Assert.Equal(enabled, preamp.Enabled);
			Assert.Equal(enabled, band.Enabled);
			Assert.Equal(message, preamp.DisabledErrorMessage);
			Assert.Equal(message, band.DisabledErrorMessage);
		}
	}
}
