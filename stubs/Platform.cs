// Stand-in of the analyzer platform's services, settings, licence query and shared types: a plain
// replacement that lets the Bluetooth mode run without the instrument.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Agilent.SA.Hardware;
using Keysight.SA.Data;
using Keysight.SA.InstConfInterfaces;

namespace Agilent.SA.Types
{
	public enum Slope { Positive, Negative }
	public enum TriggerSource { Immediate, Video, Line, ExternalRear, ExternalFront, RFBurst, PeriodicTimer }
	public enum OnOffAuto { Off, On, Auto }
	public enum RadioDevice { Device1 }
	public enum ExtGain { Preamp, MS, BTS }
	public enum DataSourceSoapp { IQStream, CaptureBuffer }
	public enum PowRfRangeOptCommandType { Off }
	public enum PreampBand { Low, Full }

	public static class DataConstants
	{
		public const DataSourceSoapp DataSourceAnalogRF = DataSourceSoapp.IQStream;
	}
}

namespace Agilent.SA.Utils
{
	/// <summary>
	/// The appSettings of the calling assembly's own .config file.
	/// </summary>
	public class AssemblySettings
	{
		private readonly KeyValueConfigurationCollection m_settings;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AssemblySettings()
		{
			m_settings = ConfigurationManager.OpenExeConfiguration(Assembly.GetCallingAssembly().Location).AppSettings.Settings;
		}

		public string this[string key] => m_settings[key]?.Value;
	}

	public static class DDUtil
	{
		public static object NullCheck(IDataDictionary dictionary, string key)
		{
			object value = dictionary[key];
			if (value == null)
				throw new KeyNotFoundException("Data dictionary has no '" + key + "'");
			return value;
		}
	}
}

namespace Agilent.SA.Hardware
{
	public class InstrumentStyle { }

	/// <summary>
	/// What the stand-in instrument is: read from the program's appSettings, with the defaults of
	/// an ordinary instrument. A test may set them before it starts the program.
	/// </summary>
	public static class PlatformSettings
	{
		public static ProductFamilyEnum ProductFamily = Read("ProductFamily", ProductFamilyEnum.Standard);
		public static double PreampMaxFreq = Read("PreampMaxFreq", 3.6e9);
		public static bool AmpcorAllowed = Read("AmpcorAllowed", true);
		public static bool MPAdapterAmpcorAllowed = Read("MPAdapterAmpcorAllowed", false);
		public static bool PreselScpiAvailable = Read("PreselScpiAvailable", true);

		private static T Read<T>(string key, T defaultValue)
		{
			string text = ConfigurationManager.AppSettings[key];
			if (text == null)
				return defaultValue;
			return typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), text, true) : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
		}
	}
}

namespace Keysight.SA.InstConfInterfaces
{
	public enum ProductFamilyEnum { Standard, WB1, WB1B }

	public static class LicenseUtil
	{
		public static ProductFamilyEnum InstrumentProductFamily => PlatformSettings.ProductFamily;
	}
}

namespace Agilent.SA.LogicalLicenseInterfaces
{
	public enum BluetoothType { BluetoothFiveBasicMode }

	/// <summary>
	/// The licence query. This stand-in has no licence store: it refuses every feature.
	/// </summary>
	public static class LicenseQuery
	{
		public static bool IsLicensed(BluetoothType feature) => false;
	}
}

namespace Keysight.NativeMemory.Arrays
{
	/// <summary>
	/// A block of float samples (managed memory in this stand-in).
	/// </summary>
	public sealed class SingleArray : IDisposable
	{
		private float[] m_samples;

		public SingleArray(float[] samples)
		{
			m_samples = (float[])samples.Clone();
		}

		public int Length => m_samples == null ? 0 : m_samples.Length;

		public void Dispose()
		{
			m_samples = null;
		}
	}
}

namespace Agilent.SA.InstInterfaces
{
	using Agilent.SA.Measurements;

	public interface IApplicationInfo { }

	public interface IApplication
	{
		event EventHandler MeasurementSwappedEvent;
		string Name { get; }
		IDataDictionary DataDictionary { get; }
		MeasurementBase CurrentMeasurement { get; }
		MeasurementBase GetMeasurement(string name);
	}

	public interface ISystemDataService
	{
		IDataDictionary DataDictionary { get; }
	}

	public interface ISaveRecallService { }

	public enum SaveRecallPanelType { Export, Import }

	public interface ISaveRecallUI
	{
		void Register(SaveRecallPanelType type, string modeName, Control panel);
	}

	public static class InstrumentServiceProvider
	{
		private static readonly Dictionary<Type, object> s_services = new Dictionary<Type, object>
		{
			{ typeof(ISystemDataService), new SystemDataService() },
			{ typeof(ISaveRecallService), new SaveRecallService() },
		};

		public static T GetService<T>() => (T)s_services[typeof(T)];
	}

	public class SystemDataService : ISystemDataService
	{
		/// <summary>
		/// The platform database as the settings give it now.
		/// </summary>
		public IDataDictionary DataDictionary
		{
			get
			{
				DataDictionary dictionary = new DataDictionary();
				dictionary["PlatformDatabase"] = new Hashtable { { "PreampMaxFreq", PlatformSettings.PreampMaxFreq } };
				return dictionary;
			}
		}
	}

	public class SaveRecallService : ISaveRecallService, ISaveRecallUI
	{
		private readonly Dictionary<string, Control> m_panels = new Dictionary<string, Control>();

		public void Register(SaveRecallPanelType type, string modeName, Control panel)
		{
			m_panels[type + "/" + modeName] = panel;
		}

		public Control GetPanel(SaveRecallPanelType type, string modeName)
		{
			Control panel;
			m_panels.TryGetValue(type + "/" + modeName, out panel);
			return panel;
		}
	}
}
