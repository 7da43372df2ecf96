/*
 * Builds the Bluetooth application's view. The constructor registers export and import panels with
 * the save/recall service and adds a view container for each named measurement the application
 * provides. It then trims the recall panel, creates the data-source panel and subscribes to
 * panel-creation events. When an IO panel info is created, its data-source branch key is labeled
 * from the current DataSource value and wired to open the data-source panel. Order matters:
 * SetupHelpId and OnPanelCreated both dereference m_dataSourcePanel, so InitializeDataSource must
 * run before them.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Keysight.SA.Data;
using Agilent.SA.Application;
using Agilent.SA.AppCommon;
using Agilent.SA.Application.Controls;
using Agilent.SA.Hardware;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Measurements;
using Agilent.SA.Types;
using Agilent.SA.Measurements.TransmitAnalysisMeasurement;
using Agilent.SA.Measurements.IbspMeasurement;
using Agilent.SA.Measurements.AcpMeasurement;
using Agilent.SA.Measurements.IbemMeasurement;
using Agilent.SA.Measurements.OccupiedBW;
using Agilent.SA.Measurements.MonitorSpectrum;

namespace Agilent.SA.Bluetooth
{
	public class BluetoothApplicationView : ApplicationView
	{
		#region Fields
		IApplication m_theApp;

		/// <summary>
		/// Required designer variable.
		/// </summary>
        private IContainer components = null;

		/// <summary>
		/// Both save/recall panels are registered with the service and added to Controls in
		/// AddSaveRecallStuff.
		/// </summary>
		SoappExportPanel m_soappExportPanel;
		SoappImportPanel m_soappImportPanel;
		/// <summary>
		/// Created in InitializeDataSource and later used as the branch target for the IO panel's
		/// data-source key.
		/// </summary>
		DataSourcePanel m_dataSourcePanel;
		#endregion  //fields

		#region Ctor
		public BluetoothApplicationView(InstrumentStyle theStyle, IApplication theApp) : base(theStyle, theApp)
		{
			m_theApp = theApp;
			InitializeComponent();
			
			AddSaveRecallStuff();
			
			// A measurement name the application does not provide returns null and gets no view,
			// so the views added follow the application's measurement list.
			var measurement = Application.GetMeasurement("TX");
			if (measurement != null)
				AddView(measurement, typeof (TransmitAnalysisMeasViewContainer));

			measurement = Application.GetMeasurement("IBSP");
			if (measurement != null)
				AddView(measurement, typeof (IbspMeasViewContainer));

			measurement = Application.GetMeasurement("ACP");
			if (measurement != null)
				AddView(measurement, typeof (AcpMeasViewContainer));

			measurement = Application.GetMeasurement("IBEM");
			if (measurement != null)
				AddView(measurement, typeof(IbemMeasViewContainer));

			measurement = Application.GetMeasurement("OBW");
			if (measurement != null)
				AddView(measurement, typeof(BTObwViewContainer));

			measurement = Application.GetMeasurement("MON");
			if (measurement != null)
				AddView(measurement, typeof(BTMonitorSpecViewContainer));

			// If a current view exists once the views are added, it becomes the active one;
			// otherwise the active view is left unset.
			if (_currentMeasView != null)
				ActiveMeasurementView = _currentMeasView;
			InitializeSaveRecallSoftPanel();
			// The data-source panel must exist before the panel-created handler is attached below
			// and before SetupHelpId sets its help ids.
			InitializeDataSource(theApp);

			PanelBase.PanelInfoCreated += OnPanelCreated;

			SetupHelpId();
		}
		#endregion

		protected override void ProcessModeSetup()
		{
			// Mode setup opens the Bluetooth mode setup panel by setting PanelBase's context to
			// that panel type.
			PanelBase.SetContext(new SoftPanelActivationInfo(typeof(BluetoothModeSetupPanelInfo)));
		}

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
			
		#endregion

		#region Designer generated code

		/// <summary>
		/// Required method for Designer support -
		/// do not modify the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = AutoScaleMode.Font;
		}
		#endregion

		#region Save/Recall
		private void AddSaveRecallStuff()
		{
			// The explicit cast throws InvalidCastException if the returned service does not
			// implement ISaveRecallUI.
			var recallService =
				(ISaveRecallUI)InstrumentServiceProvider.GetService<ISaveRecallService>();

			m_soappExportPanel = new SoappExportPanel(DataDictionary, Application);
			// Each panel is registered under this application's name, one for Export and one for
			// Import.
			recallService.Register(SaveRecallPanelType.Export, _application.Name, m_soappExportPanel);
			m_soappImportPanel = new SoappImportPanel(DataDictionary, Application);
			recallService.Register(SaveRecallPanelType.Import, _application.Name, m_soappImportPanel);
			m_soappExportPanel.MeasResultBtn.HelpContext = 35875;
			m_soappExportPanel.CaptureBufferBtn.HelpContext = 35876;
			m_soappImportPanel.CaptureBufferBtn.HelpContext = 35874;
			// Adding the panels to Controls makes them children of this view, so Windows Forms
			// disposes them with it.
			Controls.Add(m_soappExportPanel);
			Controls.Add(m_soappImportPanel);
		}

		private void InitializeSaveRecallSoftPanel()
		{
			// If the provider has no RecallPanel, the as-cast yields null and the recall panel is
			// left unchanged.
			var rPanel = PanelBase.AppPanelProvider[typeof(RecallPanel)] as RecallPanel;
			if (rPanel != null)
			{
				rPanel.TraceUpdateButton.Visible = false;
				rPanel.StateButton.SupplementalText = "";
			}
		}
		#endregion

		#region DataSource Panel

		private void InitializeDataSource(IApplication theApp)
		{
			m_dataSourcePanel = new DataSourcePanel(theApp, DataDictionary);
		}

		private void OnPanelCreated(object sender, PanelInfoCreatedEventArgs ea)
		{
			// Null event args are ignored; of the created panel infos, only IOPanelInfo ones are
			// configured.
			if (ea == null)
			{
				return;
			}
			var ioInfo = ea.SoftPanelInfo as IOPanelInfo;
			if (ioInfo != null)
			{
				SetupIOPanelInfo(ioInfo);
			}
		}

		private void SetupIOPanelInfo(IOPanelInfo info)
		{
			// If the data-source key is missing or is not a branch key, the IO panel is left
			// unchanged.
			var ioBranch = info.GetSoftKeyInfo("_dataSourceBtn") as IBranchSoftKeyInfo;
			if (ioBranch != null)
			{
                var dataSourceParam = DataDictionary["DataSource"] as IEnumParameter;
                // The label reflects the DataSource value when the IO panel info is created:
                // IQStream shows "Inputs", and any other value shows "Capture Buffer".
                if ((DataSourceSoapp)dataSourceParam.Value == DataSourceSoapp.IQStream)
				{
					ioBranch.SupplementalText = "Inputs";
				}
				else
				{
					ioBranch.SupplementalText = "Capture Buffer";
				}

				ioBranch.Visible = true;
				// Selecting the branch key opens the single data-source panel created in the
				// constructor.
				ioBranch.BranchContext = new SoftPanelActivationInfo(m_dataSourcePanel);
			}
		}

		#endregion

		private void SetupHelpId()
		{
			m_dataSourcePanel.HelpContext = 3095;
			m_dataSourcePanel.InputsButton.HelpContext = 3096;
			m_dataSourcePanel.CaptureBufferButton.HelpContext = 3097;
			m_dataSourcePanel.CurrentMeasToCaptureBufferButton.HelpContext = 3099;
		}
	}


}
