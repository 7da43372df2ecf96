// Stand-in of the analyzer platform's soft panels: the softkey column's panel infos and keys and
// the panels that the platform lends to a mode, plain, so that the Bluetooth mode can run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Agilent.SA.AppCommon;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Types;
using Keysight.SA.Data;

namespace Agilent.SA.Application
{
	public class SoftPanelActivationInfo
	{
		public SoftPanelActivationInfo(Type panelType)
		{
			PanelType = panelType;
		}

		public SoftPanelActivationInfo(SoftPanelInfo panel)
		{
			Panel = panel;
		}

		public Type PanelType { get; }
		public SoftPanelInfo Panel { get; }
	}

	public class PanelInfoCreatedEventArgs : EventArgs
	{
		public PanelInfoCreatedEventArgs(SoftPanelInfo softPanelInfo)
		{
			SoftPanelInfo = softPanelInfo;
		}

		public SoftPanelInfo SoftPanelInfo { get; }
	}

	/// <summary>
	/// The platform's own panels, one of each type.
	/// </summary>
	public class PanelProvider
	{
		private readonly Dictionary<Type, SoftPanelInfo> m_panels = new Dictionary<Type, SoftPanelInfo>();

		public SoftPanelInfo this[Type panelType]
		{
			get
			{
				SoftPanelInfo panel;
				if (!m_panels.TryGetValue(panelType, out panel))
					m_panels[panelType] = panel = (SoftPanelInfo)Activator.CreateInstance(panelType, PanelBase.DataDictionary);
				return panel;
			}
		}
	}

	/// <summary>
	/// The panel that the softkey column shows.
	/// </summary>
	public static class PanelBase
	{
		public static readonly PanelProvider AppPanelProvider = new PanelProvider();

		public static event EventHandler<PanelInfoCreatedEventArgs> PanelInfoCreated;
		public static event EventHandler CurrentChanged;

		public static IDataDictionary DataDictionary { get; set; }
		public static SoftPanelInfo Current { get; private set; }

		/// <summary>
		/// Makes a panel current; one given by type is made anew with the DataDictionary.
		/// </summary>
		public static void SetContext(SoftPanelActivationInfo info)
		{
			SoftPanelInfo panel = info.Panel ?? (SoftPanelInfo)Activator.CreateInstance(info.PanelType, DataDictionary);
			if (!panel.IsInitialized)
			{
				panel.InitializeComponent();
				panel.IsInitialized = true;
				PanelInfoCreated?.Invoke(null, new PanelInfoCreatedEventArgs(panel));
			}
			Current?.DisconnectEvents();
			Current = panel;
			panel.ConnectEvents();
			CurrentChanged?.Invoke(null, EventArgs.Empty);
		}
	}
}

namespace Agilent.SA.AppCommon
{
	using Agilent.SA.Application;

	public enum OneOfNBranchStyle { SingleLine, MultiLine }

	#region Soft keys
	public interface ISoftKeyInfo
	{
		string Name { get; set; }
		string LabelText1 { get; set; }
		string SupplementalText { get; set; }
		bool Visible { get; set; }
		bool Enabled { get; set; }
		int HelpContext { get; set; }
		void Press();
	}

	public interface IBranchSoftKeyInfo : ISoftKeyInfo
	{
		SoftPanelActivationInfo BranchContext { get; set; }
	}

	public interface IOneOfNMenuSoftKeyInfo : ISoftKeyInfo
	{
		OneOfNBranchStyle ButtonStyle { get; set; }
		bool AutoReturn { get; set; }
		IEnumParameter Param { get; set; }
		IList<object> Values { get; }
		void Add(object value);
		void Add(object value, int helpContext);
		void ApplyProperties();
	}

	public class SoftKeyInfo : ISoftKeyInfo
	{
		private readonly Action m_action;

		public SoftKeyInfo(string label, Action action = null)
		{
			Name = LabelText1 = label;
			m_action = action;
		}

		public string Name { get; set; }
		public string LabelText1 { get; set; }
		public string SupplementalText { get; set; }
		public bool Visible { get; set; } = true;
		public bool Enabled { get; set; } = true;
		public int HelpContext { get; set; }

		public virtual void Press()
		{
			if (Enabled)
				m_action?.Invoke();
		}
	}

	public class BranchSoftKeyInfo : SoftKeyInfo, IBranchSoftKeyInfo
	{
		public BranchSoftKeyInfo(string label) : base(label) { }

		public SoftPanelActivationInfo BranchContext { get; set; }

		public override void Press()
		{
			if (Enabled && BranchContext != null)
				PanelBase.SetContext(BranchContext);
		}
	}

	/// <summary>
	/// A key that picks one of its values for its parameter; the softkey column lists them.
	/// </summary>
	public class OneOfNMenuSoftKeyInfo : SoftKeyInfo, IOneOfNMenuSoftKeyInfo
	{
		public OneOfNMenuSoftKeyInfo() : base(null) { }

		public OneOfNBranchStyle ButtonStyle { get; set; }
		public bool AutoReturn { get; set; }
		public IEnumParameter Param { get; set; }
		public IList<object> Values { get; } = new List<object>();

		public void Add(object value) => Values.Add(value);

		/// <summary>
		/// The stand-in has no help system, so the value's help topic is not kept.
		/// </summary>
		public void Add(object value, int helpContext) => Add(value);

		/// <summary>
		/// The softkey column draws a key straight from its properties: nothing to apply.
		/// </summary>
		public void ApplyProperties() { }
	}

	public static class SoftKeyInfoFactory
	{
		public static IOneOfNMenuSoftKeyInfo CreateInstance(IOneOfNMenuSoftKeyInfo existing)
		{
			return existing ?? new OneOfNMenuSoftKeyInfo();
		}
	}
	#endregion

	#region Soft panels
	public class SoftPanelInfo
	{
		protected readonly IDataDictionary _dataDictionary;
		private readonly List<ISoftKeyInfo> m_softKeys = new List<ISoftKeyInfo>();

		public SoftPanelInfo(IDataDictionary dic)
		{
			_dataDictionary = dic;
		}

		public string Name { get; set; }
		public string Title { get; set; }
		public int HelpContext { get; set; }
		public IEnumerable<ISoftKeyInfo> SoftKeys => m_softKeys;
		public bool IsInitialized { get; internal set; }

		public void Add(ISoftKeyInfo key) => m_softKeys.Add(key);

		public ISoftKeyInfo GetSoftKeyInfo(string name) => m_softKeys.FirstOrDefault(k => k.Name == name);

		protected internal virtual void InitializeComponent() { }
		protected internal virtual void ConnectEvents() { }
		protected internal virtual void DisconnectEvents() { }
	}

	public class ModeSetupPanelBaseInfo : SoftPanelInfo
	{
		public ModeSetupPanelBaseInfo(IDataDictionary dic) : base(dic) { }
	}
	#endregion
}

namespace Agilent.SA.Application.Controls
{
	using Agilent.SA.Application;

	public class IOPanelInfo : SoftPanelInfo
	{
		public IOPanelInfo(IDataDictionary dic) : base(dic)
		{
			Name = Title = "Input/Output";
		}

		protected internal override void InitializeComponent()
		{
			// Hidden until a mode with data sources sets it up.
			Add(new BranchSoftKeyInfo("Data Source") { Name = "_dataSourceBtn", Visible = false });
		}
	}

	public class DataSourcePanel : SoftPanelInfo
	{
		public DataSourcePanel(IApplication app, IDataDictionary dic) : base(dic)
		{
			Name = Title = "Data Source";
			InputsButton = new SoftKeyInfo("Inputs", () => SetDataSource(DataSourceSoapp.IQStream));
			CaptureBufferButton = new SoftKeyInfo("Capture Buffer", () => SetDataSource(DataSourceSoapp.CaptureBuffer));
			CurrentMeasToCaptureBufferButton = new SoftKeyInfo("Current Meas To Capture Buffer",
				() => _dataDictionary.SafeGet<ImmediateAction>("Current Meas To Capture Buffer").Execute());
			Add(InputsButton);
			Add(CaptureBufferButton);
			Add(CurrentMeasToCaptureBufferButton);
		}

		public ISoftKeyInfo InputsButton { get; }
		public ISoftKeyInfo CaptureBufferButton { get; }
		public ISoftKeyInfo CurrentMeasToCaptureBufferButton { get; }

		private void SetDataSource(DataSourceSoapp source)
		{
			// A disabled data source keeps its value, as over SCPI.
			IEnumParameter dataSource = _dataDictionary.SafeGet<IEnumParameter>("DataSource");
			if (dataSource.Enabled)
				dataSource.Value = source;
		}
	}

	public class RecallPanel : SoftPanelInfo
	{
		public RecallPanel(IDataDictionary dic) : base(dic)
		{
			Name = Title = "Recall";
			StateButton = new SoftKeyInfo("State") { SupplementalText = "From Register" };
			TraceUpdateButton = new SoftKeyInfo("Trace Update");
			Add(StateButton);
			Add(TraceUpdateButton);
		}

		public ISoftKeyInfo StateButton { get; }
		public ISoftKeyInfo TraceUpdateButton { get; }
	}

	/// <summary>
	/// The save panel of a mode's data; shown by the platform's save dialog, hidden elsewhere.
	/// </summary>
	public class SoappExportPanel : Panel
	{
		public SoappExportPanel(IDataDictionary dic, IApplication app)
		{
			Visible = false;
			MeasResultBtn = new SoftKeyInfo("Meas Results");
			CaptureBufferBtn = new SoftKeyInfo("Capture Buffer");
		}

		public ISoftKeyInfo MeasResultBtn { get; }
		public ISoftKeyInfo CaptureBufferBtn { get; }
	}

	public class SoappImportPanel : Panel
	{
		public SoappImportPanel(IDataDictionary dic, IApplication app)
		{
			Visible = false;
			CaptureBufferBtn = new SoftKeyInfo("Capture Buffer");
		}

		public ISoftKeyInfo CaptureBufferBtn { get; }
	}
}
