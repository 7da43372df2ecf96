// Stand-in of the analyzer platform's measurement core: SCPI paths, state factories and the
// trigger and attenuation parameters that every mode shares, plain.
using System;
using System.Collections.Generic;
using Agilent.SA.Hardware;
using Agilent.SA.Types;
using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.SA.Data;

namespace Xsa.Measurement.Core
{
	public static class ScpiStrings
	{
		public const string TrigSeq = "TRIGger[:SEQuence]";
		public const string TrigSeqDelay = "TRIGger[:SEQuence]:DELay";
		public const string TriggerSlope = "SLOPe";
		public const string TriggerDelay = "DELay";
		public const string TriggerDelayState = "STATe";
		public const string SensPowRfPcen = "[:SENSe]:POWer[:RF]:PCENter";
	}

	public static class IoUtils
	{
		public static bool PreselScpiAvailable => PlatformSettings.PreselScpiAvailable;
	}

	/// <summary>
	/// Makes a group of states for a data dictionary.
	/// </summary>
	public interface IStateFactory
	{
		IEnumerable<IParameter> CreateStates();
	}

	/// <summary>
	/// Makes the states of the factories it was given when it is disposed.
	/// </summary>
	public class StateFactoryManager : IDisposable
	{
		private readonly IDataDictionary m_dataDictionary;
		private readonly List<KeyValuePair<IStateFactory, bool>> m_factories = new List<KeyValuePair<IStateFactory, bool>>();

		public StateFactoryManager(IDataDictionary dataDictionary, ScpiExtender extender)
		{
			m_dataDictionary = dataDictionary;
		}

		public void Add(IStateFactory factory, bool addToDictionary)
		{
			m_factories.Add(new KeyValuePair<IStateFactory, bool>(factory, addToDictionary));
		}

		public void Dispose()
		{
			foreach (KeyValuePair<IStateFactory, bool> factory in m_factories)
				foreach (IParameter state in factory.Key.CreateStates())
					if (factory.Value)
						m_dataDictionary.Add(state.Key, state);
			m_factories.Clear();
		}
	}

	/// <summary>
	/// The trigger states of a mode: slope, delay and delay state per source. The external
	/// triggers are arrays of four; this instrument has no baseband I/Q inputs.
	/// </summary>
	public class ModeTriggerParamFactory : IStateFactory
	{
		public ModeTriggerParamFactory(IDataDictionary dataDictionary, ScpiExtender extender) { }

		public IEnumerable<IParameter> CreateStates()
		{
			foreach (string source in new[] { "Video", "Line", "RFBurst" })
				yield return new EnumParameter<Slope>(false) { Key = source + " Trigger Slope" };
			foreach (string source in new[] { "Video", "Line", "RFBurst", "Periodic Timer" })
			{
				yield return new TimeParameter { Key = source + " Trigger Delay" };
				yield return new BooleanParameter { Key = source + " Trigger Delay State" };
			}
			yield return new EnumParameterArray<Slope>("External Array Trigger Slope", 4);
			yield return new TimeParameterArray("External Array Trigger Delay", 4);
			yield return new BooleanParameterArray("External Array Trigger Delay State", 4);
		}
	}

	public static class TriggerParamFactory
	{
		public class DelayTimeStepProvider : IStepProvider
		{
			public DelayTimeStepProvider(IDataDictionary dataDictionary) { }
		}
	}

	public static class AttenParamFactory
	{
		public static IRelativeAmplitudeParameter CreatePeakToAverageRatio(ScpiExtender extender, double defaultValue, bool saveRecall)
		{
			return new RelativeAmplitudeParameter
			{
				Key = "Peak To Average Ratio",
				DefaultValue = defaultValue,
				Value = defaultValue,
				SaveRecallType = saveRecall ? SaveRecallType.UserSetting : SaveRecallType.None,
			};
		}
	}
}
