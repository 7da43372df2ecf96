// Stand-in of the analyzer platform's measurements: plain measurements with no instrument
// behind them, their views and the result SCPI, so that the Bluetooth mode can run.
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Agilent.SA.Application;
using Agilent.SA.Types;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.NativeMemory.Arrays;
using Keysight.SA.Data;

namespace Agilent.SA.Measurements
{
	public enum MeasMode { ModulationAnalysis }

	public class MeasConfig
	{
		public bool SupportBBIQ { get; set; }
		public bool SupportAmpcor { get; set; }
		public bool SupportMPAdapterAmpcor { get; set; }
	}

	public interface IIQCaptureApplication
	{
		SingleArray CaptureBuffer { get; set; }
	}

	public interface IIQCaptureMeasurement
	{
		void StoreRawdataToCaptureBuffer();
	}

	/// <summary>
	/// A measurement with its own DataDictionary ("TriggerSource"). There is no hardware behind
	/// it: initiating counts an acquisition, and it holds no results.
	/// </summary>
	public class MeasurementBase : IDataContainer
	{
		public MeasurementBase(string name, ApplicationBase application, MeasConfig config)
		{
			Name = name;
			Application = application;
			Config = config;
			DataDictionary = new DataDictionary();
			DataDictionary.Add("TriggerSource", new EnumParameter<TriggerSource>(false) { Key = "TriggerSource", DefaultValue = TriggerSource.Immediate });
		}

		public string Name { get; }
		public ApplicationBase Application { get; }
		public MeasConfig Config { get; }
		public IDataDictionary DataDictionary { get; }
		public string Version { get; private set; }
		public int Acquisitions { get; private set; }
		public bool Paused { get; private set; }

		public void ConstructRelationWithMac(string version, Assembly measScience = null)
		{
			Version = version;
		}

		/// <summary>
		/// The stand-in measurement has no handler options to set up.
		/// </summary>
		public void SetupHandler(params object[] options) { }

		public void Initiate()
		{
			Paused = false;
			Acquisitions++;
		}

		public void Pause() => Paused = true;

		public void Resume() => Paused = false;
	}

	/// <summary>
	/// A measurement's view; the stand-in shows the measurement's name where the traces would be.
	/// </summary>
	public class MeasViewContainer : UserControl
	{
		public MeasViewContainer(MeasurementBase measurement)
		{
			Controls.Add(new Label
			{
				Text = measurement.Name,
				Dock = DockStyle.Fill,
				TextAlign = ContentAlignment.MiddleCenter,
				Font = new Font(FontFamily.GenericSansSerif, 32f),
			});
		}
	}

	public class CalcClimitsFail
	{
		private BooleanParameter m_result;

		public CalcClimitsFail(ApplicationBase application) { }

		public void InitializeDataObject()
		{
			m_result = new BooleanParameter { Key = "Calculate Climits Fail" };
		}

		public void AddScpi(ScpiTree theTree)
		{
			theTree.AddQuery("CALCulate:CLIMits:FAIL", () => m_result.Value, new BoolParameter(null));
		}
	}

	public class CalcDataCompPeak
	{
		private readonly ApplicationBase m_application;

		public CalcDataCompPeak(int maxTraceIndex, bool peak, ApplicationBase application)
		{
			m_application = application;
		}

		public void AddScpi(ScpiTree theTree)
		{
			theTree.AddQuery("CALCulate:DATA:COMPress", () => { throw NoResults(m_application.CurrentMeasurement.Name); }, null);
		}

		internal static ScpiException NoResults(string what)
		{
			return new ScpiException(-230, "Data corrupt or stale;" + what + " holds no results");
		}
	}

	public static class MmemCapturedScpiNode
	{
		public static void AddScpiMmemCapturedNode(ScpiTree theTree)
		{
			theTree.AddCommand("MMEMory:STORe:CAPTured", () => { throw CalcDataCompPeak.NoResults("the capture"); });
		}
	}
}

namespace Agilent.SA.Measurements.Util
{
	using Agilent.SA.Measurements;
	using Keysight.Ccl.Api.UI.Scpi;

	public static class DataCollector
	{
		/// <summary>
		/// Puts the source's keyed parameter fields into the application's DataDictionary; an entry
		/// already there stays unless replace is set.
		/// </summary>
		public static void Collect(object source, ApplicationBase application, bool replace, ScpiExtender extender)
		{
			for (Type type = source.GetType(); type != null; type = type.BaseType)
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					IParameter parameter = field.GetValue(source) as IParameter;
					if (parameter != null && !string.IsNullOrEmpty(parameter.Key) && (replace || !application.DataDictionary.Contains(parameter.Key)))
						application.DataDictionary[parameter.Key] = parameter;
				}
		}
	}

	/// <summary>
	/// The parameters that a mode shares with the others, because they set the same hardware.
	/// </summary>
	public class ParameterSharing
	{
		private static readonly string[] s_commonKeys =
		{
			"Electrical Atten State", "Internal Preamp", "Internal Preamp Band", "ExtGainEnum",
			"ExtGainPreampDb", "ExtGainMsDb", "ExtGainBtsDb", "ExtGainMsLossDb", "ExtGainBtsLossDb",
		};
		private readonly ApplicationBase m_application;
		private readonly Hashtable m_sharingTable;

		public ParameterSharing(ApplicationBase application, Hashtable sharingTable)
		{
			m_application = application;
			m_sharingTable = sharingTable;
		}

		public void AddCommonParams()
		{
			foreach (string key in s_commonKeys.Where(m_application.DataDictionary.Contains))
				m_sharingTable[key] = m_application.DataDictionary[key];
		}
	}
}

namespace Agilent.SA.Measurements.TransmitAnalysisMeasurement
{
	public class TransmitAnalysisMeasurement : MeasurementBase, IIQCaptureMeasurement
	{
		private const int RecordLength = 4096;
		// The stand-in has no receiver: its acquisition is a silent record.
		private readonly float[] m_acquisition = new float[RecordLength];

		public TransmitAnalysisMeasurement(string name, ApplicationBase application, MeasConfig config) : base(name, application, config) { }

		public void StoreRawdataToCaptureBuffer()
		{
			IIQCaptureApplication application = (IIQCaptureApplication)Application;
			application.CaptureBuffer?.Dispose();
			application.CaptureBuffer = new SingleArray(m_acquisition);
		}
	}

	public class TransmitAnalysisMeasViewContainer : MeasViewContainer
	{
		public TransmitAnalysisMeasViewContainer(MeasurementBase measurement) : base(measurement) { }
	}
}

namespace Agilent.SA.Measurements.AcpMeasurement
{
	public class AcpMeasurement : MeasurementBase
	{
		public AcpMeasurement(string name, ApplicationBase application, MeasConfig config) : base(name, application, config) { }
	}

	public class AcpMeasViewContainer : MeasViewContainer
	{
		public AcpMeasViewContainer(MeasurementBase measurement) : base(measurement) { }
	}
}

namespace Agilent.SA.Measurements.IbspMeasurement
{
	public class IbspMeasurement : MeasurementBase
	{
		public IbspMeasurement(string name, ApplicationBase application, MeasConfig config) : base(name, application, config) { }
	}

	public class IbspMeasViewContainer : MeasViewContainer
	{
		public IbspMeasViewContainer(MeasurementBase measurement) : base(measurement) { }
	}
}

namespace Agilent.SA.Measurements.IbemMeasurement
{
	public class IbemMeasurement : MeasurementBase
	{
		public IbemMeasurement(string name, ApplicationBase application, MeasConfig config) : base(name, application, config) { }
	}

	public class IbemMeasViewContainer : MeasViewContainer
	{
		public IbemMeasViewContainer(MeasurementBase measurement) : base(measurement) { }
	}
}

namespace Agilent.SA.Measurements.OccupiedBW
{
	public class BTObwMeasurement : MeasurementBase
	{
		public BTObwMeasurement(ApplicationBase application, MeasConfig config, MeasMode mode) : base("OBW", application, config) { }
	}

	public class BTObwViewContainer : MeasViewContainer
	{
		public BTObwViewContainer(MeasurementBase measurement) : base(measurement) { }
	}
}

namespace Agilent.SA.Measurements.MonitorSpectrum
{
	public class BTMonitorSpecMeasurement : MeasurementBase
	{
		public BTMonitorSpecMeasurement(ApplicationBase application, MeasConfig config, MeasMode mode) : base("MON", application, config) { }
	}

	public class BTMonitorSpecViewContainer : MeasViewContainer
	{
		public BTMonitorSpecViewContainer(MeasurementBase measurement) : base(measurement) { }
	}
}
