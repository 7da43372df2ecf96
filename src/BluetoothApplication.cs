/*
 * Sets up the Bluetooth mode: the constructor builds mode-level keys and SCPI bindings, and
 * Initialize then creates and registers the measurements, sets up parameter sharing, applies
 * trigger-delay defaults, and hooks the preset and measurement-swap events. All shared state lives
 * in the application's DataDictionary; the measurements, the preset handlers and the SCPI
 * callbacks read and write its entries by key. Trigger slope, delay and delay state are exposed as
 * single mode-level SCPI nodes. Their setters copy one value to each listed per-source parameter
 * that exists, and their getters read the one that matches the current measurement's trigger
 * source. An IQ-capture measurement can store raw data into CaptureBuffer, which drives a validity
 * flag and is released by ReleaseResources and Dispose.
 */
using System;
using System.Collections;
using System.Reflection;
using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.Ccl.Api.UI.UIAdapters;
using Agilent.SA.Application;
using Agilent.SA.Application.ResourceCatalog.files.Common;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Measurements;
using Agilent.SA.Measurements.AcpMeasurement;
using Agilent.SA.Measurements.IbemMeasurement;
using Agilent.SA.Measurements.IbspMeasurement;
using Agilent.SA.Measurements.MonitorSpectrum;
using Agilent.SA.Measurements.OccupiedBW;
using Agilent.SA.Measurements.TransmitAnalysisMeasurement;
using Agilent.SA.Measurements.Util;
using Agilent.SA.Types;
using Agilent.SA.Utils;
using Keysight.SA.Data;
using Keysight.NativeMemory.Arrays;
using Keysight.SA.InstConfInterfaces;
using Xsa.Measurement.Core;

namespace Agilent.SA.Bluetooth
{
	public partial class BluetoothApplication : ApplicationBase, IIQCaptureApplication
	{
		/// <summary>
		/// Signatures for the SCPI query callbacks. The value comes back through an out parameter,
		/// matching GetTriggerSlope, GetTriggerDelay and GetTriggerDelayState.
		/// </summary>
		private delegate void QueryTriggerSlopeDelegate(out Slope val);
		private delegate void QueryTriggerDelayDelegate(out double val);
		private delegate void QueryTriggerDelayStateDelegate(out bool val);

		/// <summary>
		/// Signature of the immediate action that InitializeComponent binds to the FEED:DATA:STORe
		/// and FEED:SOURce:STORe commands.
		/// </summary>
		public delegate void DoCurrentMeasToCaptureBufferDelegate();
		/// <summary>
		/// Raw data stored from an IQ-capture measurement. UpdateStatusForCaptureBuffer counts it
		/// as valid only when it is non-null with a length above zero, and ReleaseCaptureBuffer
		/// disposes it and sets it to null.
		/// </summary>
		public SingleArray CaptureBuffer { get; set; }

		public Hashtable IQDataTable { get; set; }

		/// <summary>
		/// Signatures for the SCPI command callbacks, matched by SetTriggerSlopes, SetTriggerDelays
		/// and SetTriggerDelayStates.
		/// </summary>
		private delegate void CommandTriggerSlopeDelegate(Slope val);
		private delegate void CommandTriggerDelayDelegate(double val);
		private delegate void CommandTriggerDelayStateDelegate(bool val);

		/// <summary>
		/// Passed to CalcDataCompPeak as its trace index limit.
		/// </summary>
		public const int MAX_NUM_OF_TRACE_INDEX = 50;
		public const double DIVS_TO_CENTER_FREQ_STEP = 1000;
		/// <summary>
		/// Center frequency step limits in Hz: 1 kHz to 1 GHz, with a step of 10 kHz and an RPG
		/// step of 1 kHz.
		/// </summary>
		public const double MAX_CENTER_FREQ_STEP = 1000000000; // 1 GHz
		public const double MIN_CENTER_FREQ_STEP = 1000; // 1 KHz
		public const double STEP_CENTER_FREQ_STEP = 10000; // 10 KHz
		public const double RPG_CENTER_FREQ_STEP = 1000; // 1 KHz

		private ParameterSharing m_ParameterSharing;
		/// <summary>
		/// Set in AddScpi; the trigger node builders look up their parent nodes in it.
		/// </summary>
		private ScpiTree m_tree;

		#region Member variables

		/// <summary>
		/// Shallow copy of the system platform database, filled by GetPlatformInformation.
		/// DataDictionary_Presetted reads PreampMaxFreq from it, so it must be set before any
		/// preset completes.
		/// </summary>
		private Hashtable m_platformDB; // Platform DataBase Table 
		/// <summary>
		/// Range and default of the mode-level trigger delay element, in seconds: -0.15 to 0.5,
		/// default -0.00002 (-20 µs). InitializeDataObjectByMode also makes this default the
		/// default of each per-source delay that exists.
		/// </summary>
		private const double _TriggerDelayMin = -0.15;
		private const double _TriggerDelayMax = 0.5;
		private const double _TriggerDelayDef = -0.00002;
		private const bool _TriggerDelayStateDef = true;

		/// <summary>
		/// Numeric element behind the trigger delay SCPI command and query.
		/// AddBWCTriggerDelayScpiNode assigns the instance that gets bound.
		/// </summary>
		private TimeDataElement m_TriggerDelayDataElement;

		private TransmitAnalysisMeasurement m_TransmitAnalysisMeas;
		private IbspMeasurement m_IbspMeas;
		private AcpMeasurement m_AcpMeas;
		private IbemMeasurement m_IbemMeas;
		private BTObwMeasurement m_ObwMeas;
		private BTMonitorSpecMeasurement m_MonMeas;

		// Line Keys
		private CommonPreselectorCenter m_commonPreselCenter;
		private IEnumParameter m_optAttenMinClip;
		private IRelativeAmplitudeParameter m_peakToMeanRatio;

		private IEnumParameter m_extGainValueSelect;
		private IRelativeAmplitudeParameter m_extGainPreamp;
		private IRelativeAmplitudeParameter m_extGainMS;
		private IRelativeAmplitudeParameter m_extGainBTS;
		private IRelativeAmplitudeParameter m_extGainLossMS;
		private IRelativeAmplitudeParameter m_extGainLossBTS;
		private IEnumParameter m_extGainEnum;
		private IEnumParameter m_dataSource;
		private ImmediateAction m_currentMeasToCaptureBuffer;
		private IBooleanParameter m_isCaptureBufferValid;
		private ImmediateAction m_preselectorCenter;
		private IBooleanParameter m_calcClimitsFailResult;
		/// <summary>
		/// Either the dictionary's existing Radio Device parameter or a new one. Construction
		/// resets it to Device1 in both cases.
		/// </summary>
		private IEnumParameter<RadioDevice> m_RadioDevice;

		private CalcDataCompPeak m_calcDataCompPeak;
		private CalcClimitsFail m_calcClimitsFail;
		#endregion

		/// <summary>
		/// Runs InitializeComponent at construction. The data source, capture-buffer and
		/// preselector keys, the trigger and mode state factories, CalcClimitsFail and
		/// CalcDataCompPeak therefore exist before Initialize and AddScpi use them.
		/// </summary>
		public BluetoothApplication()
		{
			// Key Name to display
			ApplicationName = "Bluetooth";
			HelpContext = 35864;
			InitializeComponent();
		}

		/// <summary>
		/// Base initialization runs first because the later steps read and add DataDictionary
		/// entries. Each measurement gets its own MeasConfig, is linked through
		/// ConstructRelationWithMac with the platform string, and is registered. The transmit
		/// analysis measurement becomes the default and is passed with measName to choose the
		/// starting measurement. The event hooks and the dependency resolver come last.
		/// </summary>
		public override void Initialize(IApplicationInfo appInfo, string measName)
		{
			base.Initialize(appInfo, measName);
			InitializeDataObjects();

			AssemblySettings sets = new AssemblySettings();
			// The platform string passed to ConstructRelationWithMac is the application version
			// from the assembly settings, prefixed with "BTooth.".
			string appver = sets["ApplicationVersion"];

			string platVer = "BTooth." + appver;

			// Must run before any preset completes, because DataDictionary_Presetted reads
			// m_platformDB.
			GetPlatformInformation();

			// Load MeasScience Assembly
			const string measScienceStr = "MeasScience";
			// Loaded once by name and shared by the TX, ACP, IBSP and IBEM measurements.
			// Assembly.Load throws if the assembly cannot be found, which aborts initialization.
			Assembly AsmMeasScience = Assembly.Load(measScienceStr);

			// Create TransmitAnalysisMeas object
			m_TransmitAnalysisMeas = new TransmitAnalysisMeasurement("TX", this, this.CreateTransmitAnalysisMeasConfig());
			m_TransmitAnalysisMeas.ConstructRelationWithMac(platVer, AsmMeasScience);
			AddMeasurement(m_TransmitAnalysisMeas);

			// Create ACPMeas object
			m_AcpMeas = new AcpMeasurement("ACP", this, this.CreateMeasConfig());
			m_AcpMeas.ConstructRelationWithMac(platVer, AsmMeasScience);
			m_AcpMeas.SetupHandler(false, 0);
			AddMeasurement(m_AcpMeas);

			// create BT OBW Measurement
			m_ObwMeas = new BTObwMeasurement(this, this.CreateMeasConfig(), MeasMode.ModulationAnalysis);
			// The OBW and monitor spectrum measurements take only the platform string, not the
			// MeasScience assembly.
			m_ObwMeas.ConstructRelationWithMac(platVer);
			m_ObwMeas.SetupHandler(false, true, 0, false, OnOffAuto.Off);
			AddMeasurement(m_ObwMeas);

			// create IBSP Measurement
			m_IbspMeas = new IbspMeasurement("IBSP", this, this.CreateMeasConfig());
			m_IbspMeas.ConstructRelationWithMac(platVer, AsmMeasScience);
			AddMeasurement(m_IbspMeas);

			// create IBEM Measurement
			m_IbemMeas = new IbemMeasurement("IBEM", this, this.CreateMeasConfig());
			m_IbemMeas.ConstructRelationWithMac(platVer, AsmMeasScience);
			m_IbemMeas.SetupHandler(false, 0);
			AddMeasurement(m_IbemMeas);

			// Do not create when WB1 - bypass
			if (LicenseUtil.InstrumentProductFamily != ProductFamilyEnum.WB1
				&& LicenseUtil.InstrumentProductFamily != ProductFamilyEnum.WB1B)
			{
				// create BT Monitor Spectrum Measurement
				m_MonMeas = new BTMonitorSpecMeasurement(this, this.CreateMeasConfig(), MeasMode.ModulationAnalysis);
				// Reached only when the product family is neither WB1 nor WB1B. On those two
				// families m_MonMeas stays null and no monitor spectrum measurement is registered.
				m_MonMeas.ConstructRelationWithMac(platVer);
				AddMeasurement(m_MonMeas);
			}

			// set default measurement
			DefaultMeasurement = m_TransmitAnalysisMeas;

			// set the measurement
			SetDefaultOrSelectedMeasurement(m_TransmitAnalysisMeas, measName);

			// initialize CalcClimitsFail
			DataCollector.Collect(m_calcClimitsFail, this, false, ScpiExtender);

			// Creates the hardware-sharing helper after all measurements have been added.
			InitializeParameterSharing();

			// Applies the -20 µs delay default and the enabled delay-state default, then hooks the
			// preset handlers. Only delay entries already in the dictionary receive defaults, so
			// this relies on the trigger parameter factory having run at construction.
			InitializeDataObjectByMode();

			// Looked up with as, so the field is null if the entry is missing or has another type.
			// MeasurementSwitched writes to it, so the entry has to exist before the direct call
			// below.
			m_calcClimitsFailResult = DataDictionary["Calculate Climits Fail"] as IBooleanParameter;

			// subscribe an event handler to the MeasurementChanged event
			MeasurementSwappedEvent += new EventHandler(this.MeasurementSwitched);

			// call it to initialize scpi
			this.MeasurementSwitched(this, EventArgs.Empty);

			// Add amplitude correction dependency info
			AddAmpCorrDepInfos();
			// Initialized after all amplitude-correction dependencies have been added.
			DependencyResolver.Init();
		}
		/// <summary>
		/// Same as CreateMeasConfig, but with baseband IQ support turned on. Only the transmit
		/// analysis measurement is built with this config.
		/// </summary>
		private MeasConfig CreateTransmitAnalysisMeasConfig()
		{
			MeasConfig measConfig = this.CreateMeasConfig();
			measConfig.SupportBBIQ = true;
			return measConfig;
		}

		/// <summary>
		/// Turns on amplitude correction and MP adapter amplitude correction only when the matching
		/// "Allowed" flags in the dictionary are true. Both entries must exist as booleans, because
		/// unboxing null throws.
		/// </summary>
		private MeasConfig CreateMeasConfig()
		{
			MeasConfig measConfig = new MeasConfig();

			if ((bool)DataDictionary["AmpcorLLAllowed"])
			{
				measConfig.SupportAmpcor = true;
			}

			if ((bool)DataDictionary["MPAdapterAmpcorLLAllowed"])
			{
				measConfig.SupportMPAdapterAmpcor = true;
			}

			return measConfig;
		}

		/// <summary>
		/// For each amplitude-correction kind the instrument allows, registers a table-editor-state
		/// dependency and a correction-state dependency. Initialize calls DependencyResolver.Init
		/// right after this.
		/// </summary>
		private void AddAmpCorrDepInfos()
		{
			if ((bool)DataDictionary["AmpcorLLAllowed"])
			{
				this.DependencyResolver.Add(new Common.DR.PureSuperiorDepInfo(this.DataDictionary, "AmpcorTableEditorState", false));
				DependencyResolver.Add(new CorrectionStateDepInfo(DataDictionary));
			}
				
			if ((bool)DataDictionary["MPAdapterAmpcorLLAllowed"])
			{
				this.DependencyResolver.Add(new Common.DR.PureSuperiorDepInfo(this.DataDictionary, "MPAdapterAmpcorTableEditorState", false));
				DependencyResolver.Add(new MPAdapterCorrectionStateDepInfo(DataDictionary));
			}
		}

		/// <summary>
		/// Retreive Platform Information.
		/// </summary>
		private void GetPlatformInformation()
		{
			// Get Platform DataBase Information
			ISystemDataService SysData = InstrumentServiceProvider.GetService<ISystemDataService>();
			// The system table is cloned so this mode holds its own Hashtable. Hashtable.Clone
			// copies only the table, not the objects its values refer to.
			Hashtable tmpTbl = (SysData.DataDictionary).SafeGet<Hashtable>("PlatformDatabase");
			m_platformDB = (Hashtable)tmpTbl.Clone();
			// Stored under the same key in the mode's own dictionary, so lookups there return this
			// copy.
			this.DataDictionary["PlatformDatabase"] = m_platformDB;
		}

		#region Initialization

		/// <summary>
		/// Define QA commands and instantiate scpi-based keys
		/// </summary>
		private void InitializeComponent()
		{

			m_dataSource = new EnumParameter<DataSourceSoapp>(true);
			m_dataSource.Key = "DataSource";
			m_dataSource.DefaultValue = DataConstants.DataSourceAnalogRF;
			m_dataSource.Value = m_dataSource.DefaultValue;
			m_dataSource.SaveRecallType = SaveRecallType.UserSetting;
			ScpiExtender.SetScpiCommand(m_dataSource, "[:SENSe]:FEED:DATA");
			ScpiExtender.SetScpiQuery(m_dataSource, "[:SENSe]:FEED:DATA");
			ScpiExtender.SetScpiAlias(m_dataSource, "[:SENSe]:FEED:SOURce", true, true);

			m_isCaptureBufferValid = new BooleanParameter();
			m_isCaptureBufferValid.Key = "IsCaptureBufferValid";
			m_isCaptureBufferValid.DefaultValue = false;
			m_isCaptureBufferValid.Value = m_isCaptureBufferValid.DefaultValue;
			m_isCaptureBufferValid.SaveRecallType = SaveRecallType.None;

			m_currentMeasToCaptureBuffer = new ImmediateAction(new DoCurrentMeasToCaptureBufferDelegate(DoCurrentMeasToCaptureBuffer));
			DataDictionary.Add("Current Meas To Capture Buffer", m_currentMeasToCaptureBuffer);
			ScpiExtender.SetImmediateActionCommand(m_currentMeasToCaptureBuffer, "[:SENSe]:FEED:DATA:STORe");
			ScpiExtender.SetImmediateActionCommand(m_currentMeasToCaptureBuffer, "[:SENSe]:FEED:SOURce:STORe");

			// We need to override the save/recall default set in ContinuousMode
			// Set this in a new data object that is then used for ContinuousMode
			ContinuousMode.SaveRecallType = SaveRecallType.UserSetting;

			m_peakToMeanRatio = AttenParamFactory.CreatePeakToAverageRatio(ScpiExtender, 0.100, false);

			m_optAttenMinClip = new EnumParameter<PowRfRangeOptCommandType>(true);
			m_optAttenMinClip.DefaultValue = PowRfRangeOptCommandType.Off;
			m_optAttenMinClip.DisabledErrorMessage = String.Empty;
			m_optAttenMinClip.FormatProvider = null;
			m_optAttenMinClip.Key = "Optimize Mechanical Atten Range";
			m_optAttenMinClip.Value = m_optAttenMinClip.DefaultValue;
			m_optAttenMinClip.WrapAround = true;
			m_optAttenMinClip.SaveRecallType = SaveRecallType.None;

			m_preselectorCenter = new ImmediateAction();
			m_commonPreselCenter = new CommonPreselectorCenter(m_preselectorCenter);
			DataDictionary.Add("Preselector Center", m_preselectorCenter);
			if (IoUtils.PreselScpiAvailable)
			{
				ScpiExtender.SetImmediateActionCommand(m_preselectorCenter, ScpiStrings.SensPowRfPcen);
			}
			using (StateFactoryManager factoryManager = new StateFactoryManager(this.DataDictionary, ScpiExtender))
			{
				factoryManager.Add(new ModeTriggerParamFactory(DataDictionary, this.ScpiExtender), true);
				factoryManager.Add(new BtModeStateFactory(DataDictionary), true);
			}

			// create CalcClimitsFail and initialize data objects
			m_calcClimitsFail = new CalcClimitsFail(this);
			m_calcClimitsFail.InitializeDataObject();

			m_calcDataCompPeak = new CalcDataCompPeak(MAX_NUM_OF_TRACE_INDEX, true, this);

			m_RadioDevice = null;
			if (this.DataDictionary != null && this.DataDictionary.Contains("Radio Device"))
			{
				m_RadioDevice = this.DataDictionary["Radio Device"] as IEnumParameter<RadioDevice>;
			}

			if (m_RadioDevice == null)
			{
				m_RadioDevice = new EnumParameter<RadioDevice>(true);
				m_RadioDevice.Key = "Radio Device";
			}

			m_RadioDevice.DefaultValue = RadioDevice.Device1;
			m_RadioDevice.Value = RadioDevice.Device1;
			m_RadioDevice.SaveRecallType = SaveRecallType.UserSetting;
		}

		/// <summary>
		/// Changes only the default of each per-source trigger delay and leaves current values
		/// untouched. Each key is updated only if it exists. Indices 0 through 3 of the external
		/// array are each set under the same Contains check.
		/// </summary>
		private void SetDefaultTriggerDelays(double val)
		{
			if (this.DataDictionary.Contains("Video Trigger Delay"))
			{
				this.DataDictionary.SafeGet<ITimeParameter>("Video Trigger Delay").DefaultValue = val;
			}
			if (this.DataDictionary.Contains("Line Trigger Delay"))
			{
				this.DataDictionary.SafeGet<ITimeParameter>("Line Trigger Delay").DefaultValue = val;
			}
			if (this.DataDictionary.Contains("External Array Trigger Delay"))
			{
				this.DataDictionary.SafeGet<ITimeParameterArray>("External Array Trigger Delay")[0].DefaultValue = val;
			}
			if (this.DataDictionary.Contains("External Array Trigger Delay"))
			{
				this.DataDictionary.SafeGet<ITimeParameterArray>("External Array Trigger Delay")[1].DefaultValue = val;
			}
			if (this.DataDictionary.Contains("External Array Trigger Delay"))
			{
				this.DataDictionary.SafeGet<ITimeParameterArray>("External Array Trigger Delay")[2].DefaultValue = val;
			}
			if (this.DataDictionary.Contains("External Array Trigger Delay"))
			{
				this.DataDictionary.SafeGet<ITimeParameterArray>("External Array Trigger Delay")[3].DefaultValue = val;
			}
			if (this.DataDictionary.Contains("RFBurst Trigger Delay"))
			{
				this.DataDictionary.SafeGet<ITimeParameter>("RFBurst Trigger Delay").DefaultValue = val;
			}
			if (this.DataDictionary.Contains("Periodic Timer Trigger Delay"))
			{
				this.DataDictionary.SafeGet<ITimeParameter>("Periodic Timer Trigger Delay").DefaultValue = val;
			}
			if (this.DataDictionary.Contains("BBIQ Aux Mag Trigger Delay"))
			{
				this.DataDictionary.SafeGet<ITimeParameter>("BBIQ Aux Mag Trigger Delay").DefaultValue = val;
			}
			if (this.DataDictionary.Contains("BBIQ I Input Trigger Delay"))
			{
				this.DataDictionary.SafeGet<ITimeParameter>("BBIQ I Input Trigger Delay").DefaultValue = val;
			}
			if (this.DataDictionary.Contains("BBIQ I Trigger Delay"))
			{
				this.DataDictionary.SafeGet<ITimeParameter>("BBIQ I Trigger Delay").DefaultValue = val;
			}
			if (this.DataDictionary.Contains("BBIQ Mag Trigger Delay"))
			{
				this.DataDictionary.SafeGet<ITimeParameter>("BBIQ Mag Trigger Delay").DefaultValue = val;
			}
			if (this.DataDictionary.Contains("BBIQ Q Input Trigger Delay"))
			{
				this.DataDictionary.SafeGet<ITimeParameter>("BBIQ Q Input Trigger Delay").DefaultValue = val;
			}
			if (this.DataDictionary.Contains("BBIQ Q Trigger Delay"))
			{
				this.DataDictionary.SafeGet<ITimeParameter>("BBIQ Q Trigger Delay").DefaultValue = val;
			}
		}
		
		/// <summary>
		/// Counterpart for the delay-state booleans. It uses the matching keys and the same
		/// external-array indices 0 to 3, and it changes defaults only.
		/// </summary>
		private void SetDefaultTriggerDelayStates(bool val)
		{
			if (this.DataDictionary.Contains("Video Trigger Delay State"))
			{
				this.DataDictionary.SafeGet<IBooleanParameter>("Video Trigger Delay State").DefaultValue = val;
			}
			if (this.DataDictionary.Contains("Line Trigger Delay State"))
			{
				this.DataDictionary.SafeGet<IBooleanParameter>("Line Trigger Delay State").DefaultValue = val;
			}
			if (this.DataDictionary.Contains("External Array Trigger Delay State"))
			{
				this.DataDictionary.SafeGet<IBooleanParameterArray>("External Array Trigger Delay State")[0].DefaultValue = val;
			}
			if (this.DataDictionary.Contains("External Array Trigger Delay State"))
			{
				this.DataDictionary.SafeGet<IBooleanParameterArray>("External Array Trigger Delay State")[1].DefaultValue = val;
			}
			if (this.DataDictionary.Contains("External Array Trigger Delay State"))
			{
				this.DataDictionary.SafeGet<IBooleanParameterArray>("External Array Trigger Delay State")[2].DefaultValue = val;
			}
			if (this.DataDictionary.Contains("External Array Trigger Delay State"))
			{
				this.DataDictionary.SafeGet<IBooleanParameterArray>("External Array Trigger Delay State")[3].DefaultValue = val;
			}
			if (this.DataDictionary.Contains("RFBurst Trigger Delay State"))
			{
				this.DataDictionary.SafeGet<IBooleanParameter>("RFBurst Trigger Delay State").DefaultValue = val;
			}
			if (this.DataDictionary.Contains("Periodic Timer Trigger Delay State"))
			{
				this.DataDictionary.SafeGet<IBooleanParameter>("Periodic Timer Trigger Delay State").DefaultValue = val;
			}
			if (this.DataDictionary.Contains("BBIQ Aux Mag Trigger Delay State"))
			{
				this.DataDictionary.SafeGet<IBooleanParameter>("BBIQ Aux Mag Trigger Delay State").DefaultValue = val;
			}
			if (this.DataDictionary.Contains("BBIQ I Input Trigger Delay State"))
			{
				this.DataDictionary.SafeGet<IBooleanParameter>("BBIQ I Input Trigger Delay State").DefaultValue = val;
			}
			if (this.DataDictionary.Contains("BBIQ I Trigger Delay State"))
			{
				this.DataDictionary.SafeGet<IBooleanParameter>("BBIQ I Trigger Delay State").DefaultValue = val;
			}
			if (this.DataDictionary.Contains("BBIQ Mag Trigger Delay State"))
			{
				this.DataDictionary.SafeGet<IBooleanParameter>("BBIQ Mag Trigger Delay State").DefaultValue = val;
			}
			if (this.DataDictionary.Contains("BBIQ Q Input Trigger Delay State"))
			{
				this.DataDictionary.SafeGet<IBooleanParameter>("BBIQ Q Input Trigger Delay State").DefaultValue = val;
			}
			if (this.DataDictionary.Contains("BBIQ Q Trigger Delay State"))
			{
				this.DataDictionary.SafeGet<IBooleanParameter>("BBIQ Q Trigger Delay State").DefaultValue = val;
			}
		}

		/// <summary>
		/// Gives the trigger delays and their states the mode's defaults, and hooks the preset
		/// handlers to the dictionary.
		/// </summary>
		private void InitializeDataObjectByMode()
		{
			// With the constants above, the default delay is -0.00002 s (-20 µs) and the delay
			// state defaults to on.
			SetDefaultTriggerDelays(_TriggerDelayDef);
			SetDefaultTriggerDelayStates(_TriggerDelayStateDef);

			// Presetting re-enables electrical attenuation; Presetted re-checks whether the
			// internal preamp is available.
			DataDictionary.Presetting += DataDictionary_Presetting;
			DataDictionary.Presetted += DataDictionary_Presetted;
		}

		private void InitializeDataObjects()
		{
			// Selects which external gain value applies. It is saved with user settings and added
			// to the dictionary here; DoStart separately sets ExtGainEnum to Preamp.
			m_extGainValueSelect = new EnumParameter<ExtGain>(false);
			m_extGainValueSelect.Key = "ExternalGainValueSelection";
			m_extGainValueSelect.DefaultValue = ExtGain.Preamp;
			m_extGainValueSelect.Value = m_extGainValueSelect.DefaultValue;
			m_extGainValueSelect.SaveRecallType = SaveRecallType.UserSetting;
			DataDictionary.Add("ExternalGainValueSelection", m_extGainValueSelect);
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Turns electrical attenuation back on as preset begins.
		/// </summary>
		private void DataDictionary_Presetting(object sender, EventArgs e)
		{
			IBooleanParameter dataObject = DataDictionary.SafeGet<IBooleanParameter>("Electrical Atten State");

			// Electrical Atten should be available
			dataObject.Enabled = true;
		}


		/// <summary>
		/// A PreampMaxFreq of 0 in the platform database means there is no internal preamp. For
		/// example, a value of 0 disables Internal Preamp and its band and gives both a
		/// not-installed message. Any other value leaves their enabled state as it is and sets the
		/// auto-tracking message instead. The cast requires the entry to be a boxed double.
		/// </summary>
		private void DataDictionary_Presetted(object sender, EventArgs e)
		{
			//
			// Because of pre-selector handling, Internal Preamp may or may not be installed.
			// This should be queried after Presetting
			//
			double maxFreq = (double)m_platformDB["PreampMaxFreq"];
			bool preampAvailable = true;

			if (maxFreq == 0)
				preampAvailable = false;

			// For Internal Preamp 
			IBooleanParameter intPreampDataObject = DataDictionary.SafeGet<IBooleanParameter>("Internal Preamp");
			IEnumParameter intPreampBandDataObject = DataDictionary.SafeGet<IEnumParameter>("Internal Preamp Band");

			if (preampAvailable == false)
			{
				// disable internal preamp
				intPreampDataObject.Enabled = false;
				intPreampBandDataObject.Enabled = false;
				// The not-installed text comes from the English message lookup, while the
				// auto-tracking text below uses GetMessage.
				intPreampDataObject.DisabledErrorMessage = ApplicationResourceHelper.GetEnglishMessage(CommonResources.InternalPreampNotInstalled);
				intPreampBandDataObject.DisabledErrorMessage = ApplicationResourceHelper.GetEnglishMessage(CommonResources.InternalPreampNotInstalled);
			}
			else
			{
				intPreampDataObject.DisabledErrorMessage = ApplicationResourceHelper.GetMessage(CommonResources.InvalidWhenAutoTracking);
				intPreampBandDataObject.DisabledErrorMessage = ApplicationResourceHelper.GetMessage(CommonResources.InvalidWhenAutoTracking);
			}
		}
		#endregion

		#region Additional methods
		/// <summary>
		/// Runs for the FEED:DATA:STORe and FEED:SOURce:STORe commands. When the current
		/// measurement cannot capture IQ it does nothing. Otherwise the measurement stores its raw
		/// data and the validity flag is refreshed from CaptureBuffer.
		/// </summary>
		public void DoCurrentMeasToCaptureBuffer()
		{
			IIQCaptureMeasurement meas = this.CurrentMeasurement as IIQCaptureMeasurement;
			if (meas != null)
			{
				meas.StoreRawdataToCaptureBuffer();
				UpdateStatusForCaptureBuffer();
			}
		}

		/// <summary>
		/// Example: a null buffer gives false, a zero-length buffer gives false, and any positive
		/// length gives true.
		/// </summary>
		public void UpdateStatusForCaptureBuffer()
		{
			// There is something in the capture buffer memory?
			m_isCaptureBufferValid.Value = ( ( CaptureBuffer != null ) && ( CaptureBuffer.Length > 0 ) );
		}
		
		/// <summary>
		/// Runs on each measurement swap and once directly from Initialize. It resets the
		/// limit-fail result to true. The data source stays editable only for IQ-capture
		/// measurements; for any other measurement it is forced to analog RF and disabled, which
		/// replaces any other source selection.
		/// </summary>
		private void MeasurementSwitched(object sender, EventArgs e)
		{
			// Just before the actual measurement switching, we are going to initialize data-object to ininitial value.
			// MAC code alread uses this data object by initiating in the measurment constructor,
			// but the code did not take affect when the measurement was running at the preset time.
			// To avoid any SCPI-dependent problem, we need to implement in whole different way.

			m_calcClimitsFailResult.Value = true;

			IIQCaptureMeasurement meas = this.CurrentMeasurement as IIQCaptureMeasurement;
			if (meas != null)
			{
				m_dataSource.Enabled = true;
			}
			else
			{
				m_dataSource.Value = DataConstants.DataSourceAnalogRF;
				m_dataSource.Enabled = false;
			}
		}

		#endregion
		#region Override from ApplicationBase


		/// <summary>
		/// Adds the common INIT, PAUSe and RESume commands, then the limit-fail and data-compare
		/// nodes, then the mode-level trigger nodes. m_tree must be stored before
		/// AddBWCTriggerScpiNode, because its helpers find their parent nodes in it.
		/// </summary>
		protected override void AddScpi(ScpiTree theTree)
		{
			base.AddScpi(theTree);

			// Add Common INIT, PAU, and RES
			this.AddInitPauResCommands(theTree);

			// Add scpi node of CalcClimitsFail
			m_calcClimitsFail.AddScpi(theTree);

			// Add scpi node for Data.Compare
			m_calcDataCompPeak.AddScpi(theTree);

			m_tree = theTree;

			AddBWCTriggerScpiNode();

			MmemCapturedScpiNode.AddScpiMmemCapturedNode(theTree);
		}

		/// <summary>
		/// Before the base start, fetches each external gain parameter through NullCheck, enables
		/// only the preamp gain, selects Preamp and turns amplitude correction states on. After the
		/// base start, and only if MP adapter correction is allowed, enables the apply-corrections
		/// switch and each entry of the MP adapter state array.
		/// </summary>
		protected override void DoStart()
		{
			m_extGainPreamp = (IRelativeAmplitudeParameter)DDUtil.NullCheck(this.DataDictionary, "ExtGainPreampDb");
			m_extGainPreamp.Enabled = true;

			m_extGainMS = (IRelativeAmplitudeParameter)DDUtil.NullCheck(this.DataDictionary, "ExtGainMsDb");
			m_extGainMS.Enabled = false;

			m_extGainBTS = (IRelativeAmplitudeParameter)DDUtil.NullCheck(this.DataDictionary, "ExtGainBtsDb");
			m_extGainBTS.Enabled = false;

			m_extGainLossMS = (IRelativeAmplitudeParameter)DDUtil.NullCheck(this.DataDictionary, "ExtGainMsLossDb");
			m_extGainLossMS.Enabled = false;

			m_extGainLossBTS = (IRelativeAmplitudeParameter)DDUtil.NullCheck(this.DataDictionary, "ExtGainBtsLossDb");
			m_extGainLossBTS.Enabled = false;

			m_extGainEnum = (IEnumParameter)DDUtil.NullCheck(this.DataDictionary, "ExtGainEnum");
			// Set directly to Preamp on each start; ExternalGainValueSelection is not read here.
			m_extGainEnum.Value = ExtGain.Preamp;

			// Set Amplitude Correction States
			base.SetAmplitudeCorrectionStates(true);

			base.DoStart();
			bool instrumentSupportsMPAdapterAmpCorr = (bool)DataDictionary["MPAdapterAmpcorLLAllowed"];
			// Enable MPAdapter Ampcor
			if (instrumentSupportsMPAdapterAmpCorr)
			{
				IBooleanParameter MPAdapterAmpcorAppyCorr =
					this.DataDictionary.SafeGet<IBooleanParameter>("MPAdapterAmpcorApplyCorrections");
				MPAdapterAmpcorAppyCorr.Enabled = true;

				IBooleanParameterArray MPAdapterAmpcorStates =
					this.DataDictionary.SafeGet<IBooleanParameterArray>("MPAdapterAmpcorState");
				// Loops to the array's Size, so it covers however many entries the array holds.
				for (int i = 0; i < MPAdapterAmpcorStates.Size; i++)
				{
					MPAdapterAmpcorStates[i].Enabled = true;
				}
			}
		}
		/// <summary>
		/// Mirrors DoStart by turning amplitude correction states off before the base stop.
		/// </summary>
		protected override void DoStop()
		{
			// Set Amplitude Correction States
			base.SetAmplitudeCorrectionStates(false);
			base.DoStop();
		}

		/// <summary>
		/// Builds the three mode-level trigger SCPI nodes. The element created here has a fixed
		/// step of 0.000001 s (1 µs) within -0.15 to 0.5 s. AddBWCTriggerDelayScpiNode then assigns
		/// a new element to the same field.
		/// </summary>
		private void AddBWCTriggerScpiNode()
		{
			m_TriggerDelayDataElement = new TimeDataElement(_TriggerDelayDef, AccuracyFactory.Relative(10), _TriggerDelayMin, _TriggerDelayMax);
			m_TriggerDelayDataElement.StepProvider = new LinearSequenceProvider(.000001);

			AddBWCTriggerSlopeScpiNode();
			AddBWCTriggerDelayScpiNode();
			AddBWCTriggerDelayStateScpiNode();
		}

		/// <summary>
		/// Adds the slope command and query under the trigger sequence node, with the enum element
		/// starting at Negative. Commands go through SetTriggerSlopes and queries through
		/// GetTriggerSlope.
		/// </summary>
		private void AddBWCTriggerSlopeScpiNode()
		{
			// Get parent node info
			ScpiNode nodeParent = m_tree.FindNode(ScpiStrings.TrigSeq);

			EnumDataElement triggerSlope = new EnumDataElement(Slope.Negative);

			BluetoothApplication.CommandTriggerSlopeDelegate cmdTrigSlopeDelegate   = new CommandTriggerSlopeDelegate(this.SetTriggerSlopes);
			BluetoothApplication.QueryTriggerSlopeDelegate   queryTrigSlopeDelegate = new QueryTriggerSlopeDelegate(this.GetTriggerSlope);

			// Next Create the uiaction object to call the measurment level implementation method
			CommandUIAction cmdUIActionSlope = new CommandUIAction(cmdTrigSlopeDelegate, null, triggerSlope);
			QueryUIAction qryUIActionSlope = new QueryUIAction(queryTrigSlopeDelegate, null, triggerSlope);
			ScpiCommand cmdSlope = new ScpiCommand(new EnumParameter(triggerSlope), cmdUIActionSlope);
			ScpiQuery qrySlope = new ScpiQuery(null, qryUIActionSlope, new EnumParameter(triggerSlope));

			nodeParent.AddChild(new ScpiNode(ScpiStrings.TriggerSlope, cmdSlope, qrySlope));
		}
		#endregion

		/// <summary>
		/// Adds the delay command and query under the trigger sequence node. The element keeps the
		/// -0.15 to 0.5 s range and the -20 µs default, but takes its step from
		/// TriggerParamFactory's dictionary-based provider. The command and query parameters wrap
		/// this same element.
		/// </summary>
		private void AddBWCTriggerDelayScpiNode()
		{
			// Get parent node info
			ScpiNode nodeParent = m_tree.FindNode(ScpiStrings.TrigSeq);

			m_TriggerDelayDataElement = new TimeDataElement(_TriggerDelayDef, AccuracyFactory.Relative(10), _TriggerDelayMin, _TriggerDelayMax);
			m_TriggerDelayDataElement.StepProvider = new TriggerParamFactory.DelayTimeStepProvider(this.DataDictionary);

			BluetoothApplication.CommandTriggerDelayDelegate cmdTrigDelayDelegate   = new CommandTriggerDelayDelegate(this.SetTriggerDelays);
			BluetoothApplication.QueryTriggerDelayDelegate   queryTrigDelayDelegate = new QueryTriggerDelayDelegate(this.GetTriggerDelay);

			// Next Create the uiaction object to call the measurement level implementation method
			CommandUIAction cmdUIActionDelay = new CommandUIAction(cmdTrigDelayDelegate, null, m_TriggerDelayDataElement);
			QueryUIAction qryUIActionDelay = new QueryUIAction(queryTrigDelayDelegate, null, m_TriggerDelayDataElement);
			// DefaultEnabled is set on the command parameter and not on the query parameter.
			ScpiCommand cmdDelay = new ScpiCommand(new ScpiNumericParameter<double>(m_TriggerDelayDataElement) { DefaultEnabled = true }, cmdUIActionDelay);
			ScpiQuery qryDelay = new ScpiQuery(null, qryUIActionDelay, new ScpiNumericParameter<double>(m_TriggerDelayDataElement));

			nodeParent.AddChild(new ScpiNode(ScpiStrings.TriggerDelay, cmdDelay, qryDelay));
		}

		/// <summary>
		/// Adds the delay state command and query under the trigger sequence delay node, so
		/// FindNode needs that node to exist already. The boolean element starts at true.
		/// </summary>
		private void AddBWCTriggerDelayStateScpiNode()
		{
			//
			// This scpi is only for query; state is fixed to on when analog
			//
			ScpiNode nodeParent = m_tree.FindNode(ScpiStrings.TrigSeqDelay);
			BooleanDataElement triggerDelayState = new BooleanDataElement(true);

			BluetoothApplication.CommandTriggerDelayStateDelegate cmdTrigDelayStateDelegate   = new CommandTriggerDelayStateDelegate(this.SetTriggerDelayStates);
			BluetoothApplication.QueryTriggerDelayStateDelegate   queryTrigDelayStateDelegate = new QueryTriggerDelayStateDelegate(this.GetTriggerDelayState);

			// Next Create the uiaction object to call the measurement level implementation method
			CommandUIAction cmdUIActionDelayS = new CommandUIAction(cmdTrigDelayStateDelegate, null, triggerDelayState);
			QueryUIAction qryUIActionDelayS = new QueryUIAction(queryTrigDelayStateDelegate, null, triggerDelayState);
			ScpiCommand cmdDelayS = new ScpiCommand(new BoolParameter(triggerDelayState), cmdUIActionDelayS);
			ScpiQuery qryDelayS = new ScpiQuery(null, qryUIActionDelayS, new BoolParameter(triggerDelayState));

			nodeParent.AddChild(new ScpiNode(ScpiStrings.TriggerDelayState, cmdDelayS, qryDelayS));
		}
		#region Slope Getter and Setter
		/// <summary>
		/// Writes one slope to the Video, Line and RFBurst slopes and to external array slots 0 and
		/// 1, skipping absent keys. Slot 0 is the rear external trigger and slot 1 the front one,
		/// matching how GetTriggerSlope reads them.
		/// </summary>
		private void SetTriggerSlopes(Slope val)
		{
			if (this.DataDictionary.Contains("Video Trigger Slope"))
			{
				this.DataDictionary.SafeGet<IEnumParameter>("Video Trigger Slope").Value = val;
			}
			if (this.DataDictionary.Contains("Line Trigger Slope"))
			{
				this.DataDictionary.SafeGet<IEnumParameter>("Line Trigger Slope").Value = val;
			}
			if (this.DataDictionary.Contains("External Array Trigger Slope"))
			{
				this.DataDictionary.SafeGet<IEnumParameterArray>("External Array Trigger Slope")[0].Value = val;
			}
			if (this.DataDictionary.Contains("External Array Trigger Slope"))
			{
				this.DataDictionary.SafeGet<IEnumParameterArray>("External Array Trigger Slope")[1].Value = val;
			}
			if (this.DataDictionary.Contains("RFBurst Trigger Slope"))
			{
				this.DataDictionary.SafeGet<IEnumParameter>("RFBurst Trigger Slope").Value = val;
			}
		}

		/// <summary>
		/// Returns the slope for the current measurement's trigger source. The result is Negative
		/// when the source is Immediate, has no case here (PeriodicTimer included), or its key is
		/// absent. Example: source ExternalFront returns External Array Trigger Slope[1]. The
		/// current measurement must implement IDataContainer, and a present TriggerSource entry
		/// must be an IEnumParameter.
		/// </summary>
		private void GetTriggerSlope(out Slope val)
		{
			val = Slope.Negative;

			if (((IDataContainer)this.CurrentMeasurement).DataDictionary["TriggerSource"] != null)
			{
				switch ((TriggerSource)((IEnumParameter)((IDataContainer)this.CurrentMeasurement).DataDictionary["TriggerSource"]).Value)
				{
					case TriggerSource.Immediate:		// source none
						break;
					case TriggerSource.Video:
						if (this.DataDictionary.Contains("Video Trigger Slope"))
						{
							val = (Slope)this.DataDictionary.SafeGet<IEnumParameter>("Video Trigger Slope").Value;
						}
						break;
					case TriggerSource.Line:
						if (this.DataDictionary.Contains("Line Trigger Slope"))
						{
							val = (Slope)this.DataDictionary.SafeGet<IEnumParameter>("Line Trigger Slope").Value;
						}
						break;
					case TriggerSource.ExternalRear:
						if (this.DataDictionary.Contains("External Array Trigger Slope"))
						{
							val = (Slope)this.DataDictionary.SafeGet<IEnumParameterArray>("External Array Trigger Slope")[0].Value;
						}
						break;
					case TriggerSource.ExternalFront:
						if (this.DataDictionary.Contains("External Array Trigger Slope"))
						{
							val = (Slope)this.DataDictionary.SafeGet<IEnumParameterArray>("External Array Trigger Slope")[1].Value;
						}
						break;
					case TriggerSource.RFBurst:
						if (this.DataDictionary.Contains("RFBurst Trigger Slope"))
						{
							val = (Slope)this.DataDictionary.SafeGet<IEnumParameter>("RFBurst Trigger Slope").Value;
						}
						break;
					default:
						// Should not get here
						break;
				}
			}
		}
		#endregion

		#region Delay Getter and Setter
		/// <summary>
		/// Writes one delay to the Video, Line, RFBurst and Periodic Timer delays and to external
		/// array slots 0 and 1, skipping absent keys.
		/// </summary>
		private void SetTriggerDelays(double val)
		{
			if (this.DataDictionary.Contains("Video Trigger Delay"))
			{
				this.DataDictionary.SafeGet<ITimeParameter>("Video Trigger Delay").Value = val;
			}
			if (this.DataDictionary.Contains("Line Trigger Delay"))
			{
				this.DataDictionary.SafeGet<ITimeParameter>("Line Trigger Delay").Value = val;
			}
			if (this.DataDictionary.Contains("External Array Trigger Delay"))
			{
				this.DataDictionary.SafeGet<ITimeParameterArray>("External Array Trigger Delay")[0].Value = val;
			}
			if (this.DataDictionary.Contains("External Array Trigger Delay"))
			{
				this.DataDictionary.SafeGet<ITimeParameterArray>("External Array Trigger Delay")[1].Value = val;
			}
			if (this.DataDictionary.Contains("RFBurst Trigger Delay"))
			{
				this.DataDictionary.SafeGet<ITimeParameter>("RFBurst Trigger Delay").Value = val;
			}
			if (this.DataDictionary.Contains("Periodic Timer Trigger Delay"))
			{
				this.DataDictionary.SafeGet<ITimeParameter>("Periodic Timer Trigger Delay").Value = val;
			}
		}

		/// <summary>
		/// Reads the delay for the current trigger source. It returns 0.0 for Immediate, an
		/// unmatched source or an absent key. Example: with source Video and Video Trigger Delay at
		/// its -20 µs default, the query returns -0.00002.
		/// </summary>
		private void GetTriggerDelay(out double val)
		{
			val = 0.0;

			if (((IDataContainer)this.CurrentMeasurement).DataDictionary["TriggerSource"] != null)
			{
				switch ((TriggerSource)((IEnumParameter)((IDataContainer)this.CurrentMeasurement).DataDictionary["TriggerSource"]).Value)
				{
					case TriggerSource.Immediate:		// source none
						break;
					case TriggerSource.Video:
						if (this.DataDictionary.Contains("Video Trigger Delay"))
						{
							val = this.DataDictionary.SafeGet<ITimeParameter>("Video Trigger Delay").Value;
						}
						break;
					case TriggerSource.Line:
						if (this.DataDictionary.Contains("Line Trigger Delay"))
						{
							val = this.DataDictionary.SafeGet<ITimeParameter>("Line Trigger Delay").Value;
						}
						break;
					case TriggerSource.ExternalRear:
						if (this.DataDictionary.Contains("External Array Trigger Delay"))
						{
							val = this.DataDictionary.SafeGet<ITimeParameterArray>("External Array Trigger Delay")[0].Value;
						}
						break;
					case TriggerSource.ExternalFront:
						if (this.DataDictionary.Contains("External Array Trigger Delay"))
						{
							val = this.DataDictionary.SafeGet<ITimeParameterArray>("External Array Trigger Delay")[1].Value;
						}
						break;
					case TriggerSource.RFBurst:
						if (this.DataDictionary.Contains("RFBurst Trigger Delay"))
						{
							val = this.DataDictionary.SafeGet<ITimeParameter>("RFBurst Trigger Delay").Value;
						}
						break;
					// PeriodicTimer has a case here but none in GetTriggerSlope. Its delay is read
					// back, while a slope query for that source returns Negative.
					case TriggerSource.PeriodicTimer:
						if (this.DataDictionary.Contains("Periodic Timer Trigger Delay"))
						{
							val = this.DataDictionary.SafeGet<ITimeParameter>("Periodic Timer Trigger Delay").Value;
						}
						break;
					default:
						// Should not get here
						break;
				}
			}
		}

		#endregion

		#region Delay State Getter and Setter
		/// <summary>
		/// Writes one state to the same six targets that SetTriggerDelays writes delays to.
		/// </summary>
		private void SetTriggerDelayStates(bool val)
		{
			if (this.DataDictionary.Contains("Video Trigger Delay State"))
			{
				this.DataDictionary.SafeGet<IBooleanParameter>("Video Trigger Delay State").Value = val;
			}
			if (this.DataDictionary.Contains("Line Trigger Delay State"))
			{
				this.DataDictionary.SafeGet<IBooleanParameter>("Line Trigger Delay State").Value = val;
			}
			if (this.DataDictionary.Contains("External Array Trigger Delay State"))
			{
				this.DataDictionary.SafeGet<IBooleanParameterArray>("External Array Trigger Delay State")[0].Value = val;
			}
			if (this.DataDictionary.Contains("External Array Trigger Delay State"))
			{
				this.DataDictionary.SafeGet<IBooleanParameterArray>("External Array Trigger Delay State")[1].Value = val;
			}
			if (this.DataDictionary.Contains("RFBurst Trigger Delay State"))
			{
				this.DataDictionary.SafeGet<IBooleanParameter>("RFBurst Trigger Delay State").Value = val;
			}
			if (this.DataDictionary.Contains("Periodic Timer Trigger Delay State"))
			{
				this.DataDictionary.SafeGet<IBooleanParameter>("Periodic Timer Trigger Delay State").Value = val;
			}
		}

		/// <summary>
		/// Get the Key state
		/// </summary>
		/// <param name="val"> </param>
		/// <returns>the Key State.</returns>
		private void GetTriggerDelayState(out bool val)
		{
			// Starts false, so Immediate, an unmatched source or an absent key reports the delay
			// as off. ExternalRear and ExternalFront read slots 0 and 1.
			val = false;
			if (((IDataContainer)this.CurrentMeasurement).DataDictionary["TriggerSource"] != null)
			{
				switch ((TriggerSource)((IEnumParameter)((IDataContainer)this.CurrentMeasurement).DataDictionary["TriggerSource"]).Value)
				{
					case TriggerSource.Immediate:		// source none
						break;
					case TriggerSource.Video:
						if (this.DataDictionary.Contains("Video Trigger Delay State"))
						{
							val = this.DataDictionary.SafeGet<IBooleanParameter>("Video Trigger Delay State").Value;
						}
						break;
					case TriggerSource.Line:
						if (this.DataDictionary.Contains("Line Trigger Delay State"))
						{
							val = this.DataDictionary.SafeGet<IBooleanParameter>("Line Trigger Delay State").Value;
						}
						break;
					case TriggerSource.ExternalRear:
						if (this.DataDictionary.Contains("External Array Trigger Delay State"))
						{
							val = this.DataDictionary.SafeGet<IBooleanParameterArray>("External Array Trigger Delay State")[0].Value;
						}
						break;
					case TriggerSource.ExternalFront:
						if (this.DataDictionary.Contains("External Array Trigger Delay State"))
						{
							val = this.DataDictionary.SafeGet<IBooleanParameterArray>("External Array Trigger Delay State")[1].Value;
						}
						break;
					case TriggerSource.RFBurst:
						if (this.DataDictionary.Contains("RFBurst Trigger Delay State"))
						{
							val = this.DataDictionary.SafeGet<IBooleanParameter>("RFBurst Trigger Delay State").Value;
						}
						break;
					case TriggerSource.PeriodicTimer:
						if (this.DataDictionary.Contains("Periodic Timer Trigger Delay State"))
						{
							val = this.DataDictionary.SafeGet<IBooleanParameter>("Periodic Timer Trigger Delay State").Value;
						}
						break;
					default:
						// Should not get here
						break;
				}
			}

		}
		#endregion

		#region Parameter sharing

		/// <summary>
		/// Creates the sharing helper from the mode's sharing table and registers only the common
		/// parameters.
		/// </summary>
		private void InitializeParameterSharing()
		{
			this.m_ParameterSharing = new ParameterSharing(this, _sharingTable);
			// Add common parameters for hardware sharing
			this.m_ParameterSharing.AddCommonParams();

			//No app-specific parameters to be added for hardware sharing.
		}

		#endregion Parameter sharing

		#region IDisposable Members

		/// <summary>
		/// Frees the capture buffer before the base class releases its resources.
		/// </summary>
		public override void ReleaseResources()
		{
			ReleaseCaptureBuffer();
			base.ReleaseResources();
		}

		/// <summary>
		/// Disposes the buffer and sets it to null, so a later call from ReleaseResources or
		/// Dispose finds null and does nothing.
		/// </summary>
		private void ReleaseCaptureBuffer()
		{
			if (this.CaptureBuffer != null)
			{
				this.CaptureBuffer.Dispose();
				this.CaptureBuffer = null;
			}
		}

		/// <summary>
		/// The swap handler is detached only when disposing is true, while the buffer is freed on
		/// both paths.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Removing a newly built delegate works because C# delegates compare equal when
				// their target and method match.
				MeasurementSwappedEvent -= new EventHandler(MeasurementSwitched);
			}
			ReleaseCaptureBuffer();
			base.Dispose(disposing);
		}

		#endregion
	}
}
