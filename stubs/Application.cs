// Stand-in of the analyzer platform's application framework: the base that a mode derives from,
// its view and the platform's dependency infos, plain, so that the Bluetooth mode can run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Agilent.SA.Application.ResourceCatalog.files.Common;
using Agilent.SA.Hardware;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Measurements;
using Agilent.SA.Measurements.Util;
using Agilent.SA.Types;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.SA.Data;
using Xsa.Measurement.Core;

namespace Agilent.SA.Application.ResourceCatalog.files.Common
{
	public static class CommonResources
	{
		public const string InternalPreampNotInstalled = "InternalPreampNotInstalled";
		public const string InvalidWhenAutoTracking = "InvalidWhenAutoTracking";
	}
}

namespace Agilent.SA.Application
{
	public static class ApplicationResourceHelper
	{
		private static readonly Dictionary<string, string> s_english = new Dictionary<string, string>
		{
			{ CommonResources.InternalPreampNotInstalled, "Internal preamp not installed" },
			{ CommonResources.InvalidWhenAutoTracking, "Invalid when auto tracking" },
		};

		public static string GetEnglishMessage(string id) => s_english[id];

		/// <summary>
		/// The stand-in has no translations: the message is the English one.
		/// </summary>
		public static string GetMessage(string id) => GetEnglishMessage(id);
	}

	#region Dependencies
	public abstract class DependencyInfo
	{
		protected DependencyInfo(IDataDictionary dataDictionary)
		{
			DataDictionary = dataDictionary;
		}

		public IDataDictionary DataDictionary { get; }
	}

	/// <summary>
	/// Holds the dependency infos of a mode; the stand-in keeps them, it does not resolve them.
	/// </summary>
	public class DependencyResolver
	{
		private readonly List<DependencyInfo> m_infos = new List<DependencyInfo>();

		public IEnumerable<DependencyInfo> Infos => m_infos;
		public bool Initialized { get; private set; }

		public void Add(DependencyInfo info) => m_infos.Add(info);

		public void Init() => Initialized = true;
	}

	public class CorrectionStateDepInfo : DependencyInfo
	{
		public CorrectionStateDepInfo(IDataDictionary dataDictionary) : base(dataDictionary) { }
	}

	public class MPAdapterCorrectionStateDepInfo : DependencyInfo
	{
		public MPAdapterCorrectionStateDepInfo(IDataDictionary dataDictionary) : base(dataDictionary) { }
	}
	#endregion

	/// <summary>
	/// Runs the preselector centring for the action it is made for. The stand-in instrument has no
	/// preselector to tune: it counts the runs.
	/// </summary>
	public class CommonPreselectorCenter
	{
		public CommonPreselectorCenter(ImmediateAction action)
		{
			action.Handler = new Action(Center);
		}

		public int CenterCount { get; private set; }

		private void Center() => CenterCount++;
	}

	public abstract class ApplicationBase : IApplication, IDisposable
	{
		#region Fields
		protected readonly Hashtable _sharingTable = new Hashtable();
		private readonly List<MeasurementBase> m_measurements = new List<MeasurementBase>();
		#endregion

		protected ApplicationBase()
		{
			DataDictionary = new DataDictionary();
			ScpiExtender = new ScpiExtender();
			DependencyResolver = new DependencyResolver();
			ContinuousMode = new BooleanParameter { Key = "ContinuousMode", DefaultValue = true };
			AddEntry(ContinuousMode);

			// The hardware entries that the platform keeps for every mode.
			DataDictionary["AmpcorLLAllowed"] = PlatformSettings.AmpcorAllowed;
			DataDictionary["MPAdapterAmpcorLLAllowed"] = PlatformSettings.MPAdapterAmpcorAllowed;
			foreach (string key in new[] { "Electrical Atten State", "Internal Preamp", "MPAdapterAmpcorApplyCorrections" })
				AddEntry(new BooleanParameter { Key = key });
			AddEntry(new EnumParameter<PreampBand>(false) { Key = "Internal Preamp Band" });
			foreach (string key in new[] { "ExtGainPreampDb", "ExtGainMsDb", "ExtGainBtsDb", "ExtGainMsLossDb", "ExtGainBtsLossDb" })
				AddEntry(new RelativeAmplitudeParameter { Key = key });
			AddEntry(new EnumParameter<ExtGain>(false) { Key = "ExtGainEnum" });
			AddEntry(new BooleanParameterArray("MPAdapterAmpcorState", 4));
		}

		#region Properties
		public event EventHandler MeasurementSwappedEvent;

		public string ApplicationName { get; protected set; }
		public string Name => ApplicationName;
		public int HelpContext { get; set; }
		public IDataDictionary DataDictionary { get; }
		public ScpiExtender ScpiExtender { get; }
		public DependencyResolver DependencyResolver { get; }
		public IBooleanParameter ContinuousMode { get; }
		public Hashtable SharingTable => _sharingTable;
		public bool AmplitudeCorrectionsOn { get; private set; }
		public MeasurementBase DefaultMeasurement { get; set; }
		public MeasurementBase CurrentMeasurement { get; private set; }
		#endregion

		public virtual void Initialize(IApplicationInfo appInfo, string measName)
		{
			DataCollector.Collect(this, this, false, ScpiExtender);
		}

		#region Measurements
		protected void AddMeasurement(MeasurementBase measurement) => m_measurements.Add(measurement);

		public MeasurementBase GetMeasurement(string name)
		{
			return m_measurements.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		protected void SetDefaultOrSelectedMeasurement(MeasurementBase defaultMeasurement, string measName)
		{
			CurrentMeasurement = GetMeasurement(measName) ?? defaultMeasurement;
		}

		public void SelectMeasurement(MeasurementBase measurement)
		{
			if (measurement == CurrentMeasurement)
				return;
			CurrentMeasurement = measurement;
			MeasurementSwappedEvent?.Invoke(this, EventArgs.Empty);
		}
		#endregion

		#region SCPI
		protected internal virtual void AddScpi(ScpiTree theTree)
		{
			theTree.AddNode(ScpiStrings.TrigSeq);
			theTree.AddCommand("SYSTem:PRESet", Preset);
			foreach (MeasurementBase measurement in m_measurements)
			{
				MeasurementBase selected = measurement;
				theTree.AddCommand("CONFigure:" + measurement.Name, () => SelectMeasurement(selected));
				IEnumParameter source = measurement.DataDictionary.SafeGet<IEnumParameter>("TriggerSource");
				ScpiExtender.SetScpiAlias(source, "TRIGger:" + measurement.Name + ":SOURce", true, true);
			}
			ScpiExtender.AddTo(theTree);
		}

		protected void AddInitPauResCommands(ScpiTree theTree)
		{
			theTree.AddCommand("INITiate[:IMMediate]", () => CurrentMeasurement.Initiate());
			theTree.AddCommand("INITiate:PAUSe", () => CurrentMeasurement.Pause());
			theTree.AddCommand("INITiate:RESume", () => CurrentMeasurement.Resume());
		}
		#endregion

		#region Start, stop and preset
		public void Preset()
		{
			DataDictionary.Preset();
			foreach (MeasurementBase measurement in m_measurements)
				measurement.DataDictionary.Preset();
		}

		public void Start() => DoStart();

		public void Stop() => DoStop();

		/// <summary>
		/// A mode runs without MP adapter corrections unless it enables them itself.
		/// </summary>
		protected virtual void DoStart()
		{
			DataDictionary.SafeGet<IBooleanParameter>("MPAdapterAmpcorApplyCorrections").Enabled = false;
			IBooleanParameterArray states = DataDictionary.SafeGet<IBooleanParameterArray>("MPAdapterAmpcorState");
			for (int i = 0; i < states.Size; i++)
				states[i].Enabled = false;
		}

		protected virtual void DoStop() { }

		protected void SetAmplitudeCorrectionStates(bool on) => AmplitudeCorrectionsOn = on;
		#endregion

		#region IDisposable Members
		public virtual void ReleaseResources() { }

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing) { }
		#endregion

		private void AddEntry(IParameter parameter) => DataDictionary.Add(parameter.Key, parameter);
	}

	/// <summary>
	/// The mode's view: one container per measurement, the current measurement's one shown.
	/// </summary>
	public class ApplicationView : UserControl
	{
		protected readonly IApplication _application;
		protected MeasViewContainer _currentMeasView;
		private readonly Dictionary<MeasurementBase, MeasViewContainer> m_views = new Dictionary<MeasurementBase, MeasViewContainer>();
		private MeasViewContainer m_activeView;

		public ApplicationView(InstrumentStyle theStyle, IApplication theApp)
		{
			_application = theApp;
			_application.MeasurementSwappedEvent += Application_MeasurementSwapped;
		}

		public IApplication Application => _application;
		public IDataDictionary DataDictionary => _application.DataDictionary;

		public MeasViewContainer ActiveMeasurementView
		{
			get { return m_activeView; }
			set
			{
				m_activeView = value;
				foreach (MeasViewContainer view in m_views.Values)
					view.Visible = view == value;
			}
		}

		protected void AddView(MeasurementBase measurement, Type containerType)
		{
			MeasViewContainer view = (MeasViewContainer)Activator.CreateInstance(containerType, measurement);
			view.Dock = DockStyle.Fill;
			view.Visible = false;
			Controls.Add(view);
			m_views[measurement] = view;
			if (measurement == _application.CurrentMeasurement)
				_currentMeasView = view;
		}

		protected internal virtual void ProcessModeSetup() { }

		private void Application_MeasurementSwapped(object sender, EventArgs e)
		{
			MeasViewContainer view;
			if (m_views.TryGetValue(_application.CurrentMeasurement, out view))
				ActiveMeasurementView = view;
		}
	}
}

namespace Agilent.SA.Common.DR
{
	using Agilent.SA.Application;

	public class PureSuperiorDepInfo : DependencyInfo
	{
		public PureSuperiorDepInfo(IDataDictionary dataDictionary, string key, bool value) : base(dataDictionary)
		{
			Key = key;
		}

		public string Key { get; }
	}
}
