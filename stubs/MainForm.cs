// Stand-in of the analyzer platform's host program: the main window with the mode's view, the
// softkey column and three hard keys, and standard input standing for the remote interface.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Agilent.SA.AppCommon;
using Agilent.SA.Application;
using Agilent.SA.Application.Controls;
using Agilent.SA.Hardware;
using Keysight.Ccl.Api.UI.Scpi;

namespace Agilent.Sa.SystemBase
{
	public class ApplicationMainBase
	{
		protected static void DoMain<TMain, TForm>(string[] args)
			where TMain : ApplicationMainBase
			where TForm : MainFormBase, new()
		{
			System.Windows.Forms.Application.EnableVisualStyles();
			using (TForm form = new TForm())
			{
				form.StartApplication(args.Length > 0 ? args[0] : null);
				form.Shown += delegate { form.ServeStandardInput(); };
				System.Windows.Forms.Application.Run(form);
			}
		}
	}

	public abstract class MainFormBase : Form
	{
		private const int KeyWidth = 180;
		private readonly FlowLayoutPanel m_softKeys = new FlowLayoutPanel { Dock = DockStyle.Right, Width = KeyWidth + 10, FlowDirection = FlowDirection.TopDown, WrapContents = false, BorderStyle = BorderStyle.FixedSingle };
		private readonly FlowLayoutPanel m_hardKeys = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40 };
		private readonly Dictionary<string, Action> m_hardKeyActions = new Dictionary<string, Action>();
		private readonly Font m_titleFont;
		private ScpiTree m_tree;

		protected MainFormBase()
		{
			ClientSize = new Size(900, 560);
			m_titleFont = new Font(Font, FontStyle.Bold);
			Controls.Add(m_softKeys);
			Controls.Add(m_hardKeys);
			AddHardKey("Mode Setup", () => View.ProcessModeSetup());
			AddHardKey("Input/Output", () => PanelBase.SetContext(new SoftPanelActivationInfo(typeof(IOPanelInfo))));
			AddHardKey("Recall", () => PanelBase.SetContext(new SoftPanelActivationInfo(PanelBase.AppPanelProvider[typeof(RecallPanel)])));
			PanelBase.CurrentChanged += PanelBase_CurrentChanged;
		}

		public ApplicationBase App { get; private set; }
		public ApplicationView View { get; private set; }

		protected abstract ApplicationBase CreateApplication();
		protected abstract ApplicationView CreateApplicationView(InstrumentStyle theStyle, ApplicationBase theApp);

		/// <summary>
		/// Makes the mode with the named measurement (else its default), its view and SCPI, presets
		/// it as at power-on and starts it.
		/// </summary>
		public void StartApplication(string measName)
		{
			App = CreateApplication();
			PanelBase.DataDictionary = App.DataDictionary;
			App.Initialize(null, measName);
			View = CreateApplicationView(new InstrumentStyle(), App);
			View.Dock = DockStyle.Fill;
			Controls.Add(View);
			View.BringToFront();
			m_tree = new ScpiTree();
			App.AddScpi(m_tree);
			App.Preset();
			App.Start();
			App.MeasurementSwappedEvent += delegate { ShowTitle(); };
			ShowTitle();
		}

		public string ExecuteScpi(string line)
		{
			string reply = m_tree.Execute(line);
			ShowSoftKeys();
			return reply;
		}

		public void PressHardKey(string label) => m_hardKeyActions[label]();

		/// <summary>
		/// Runs each line of standard input as SCPI on the UI thread and prints a query's reply;
		/// closes the window at the end of the input.
		/// </summary>
		public void ServeStandardInput()
		{
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					string reply = (string)Invoke(new Func<string>(() => ExecuteScpi(line)));
					if (reply != null)
						Console.WriteLine(reply);
				}
				BeginInvoke(new Action(Close));
			});
			reader.IsBackground = true;
			reader.Start();
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			App.Stop();
			App.Dispose();
			base.OnFormClosed(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				PanelBase.CurrentChanged -= PanelBase_CurrentChanged;
				m_titleFont.Dispose();
			}
			base.Dispose(disposing);
		}

		private void AddHardKey(string label, Action action)
		{
			m_hardKeyActions[label] = () => { action(); ShowSoftKeys(); };
			Button key = new Button { Text = label, Width = 120, Height = 30 };
			key.Click += delegate { PressHardKey(label); };
			m_hardKeys.Controls.Add(key);
		}

		private void ShowTitle()
		{
			Text = App.Name + " - " + App.CurrentMeasurement.Name;
		}

		private void PanelBase_CurrentChanged(object sender, EventArgs e)
		{
			ShowSoftKeys();
		}

		/// <summary>
		/// Draws the current panel's visible keys: a one-of-N key as its label and a list of its
		/// values, any other key as a button with its supplemental text.
		/// </summary>
		private void ShowSoftKeys()
		{
			foreach (Control control in m_softKeys.Controls.Cast<Control>().ToList())
				control.Dispose();
			SoftPanelInfo panel = PanelBase.Current;
			if (panel == null)
				return;
			m_softKeys.Controls.Add(new Label { Text = panel.Title, Width = KeyWidth, Font = m_titleFont });
			foreach (ISoftKeyInfo key in panel.SoftKeys.Where(k => k.Visible))
			{
				IOneOfNMenuSoftKeyInfo oneOfN = key as IOneOfNMenuSoftKeyInfo;
				if (oneOfN != null)
				{
					ComboBox values = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = KeyWidth, Enabled = key.Enabled };
					values.Items.AddRange(oneOfN.Values.ToArray());
					values.SelectedItem = oneOfN.Param.Value;
					values.SelectionChangeCommitted += delegate
					{
						oneOfN.Param.Value = values.SelectedItem;
						BeginInvoke(new Action(ShowSoftKeys));
					};
					m_softKeys.Controls.Add(new Label { Text = key.LabelText1, Width = KeyWidth, Enabled = key.Enabled });
					m_softKeys.Controls.Add(values);
				}
				else
				{
					Button button = new Button { Text = key.LabelText1 + "\n" + key.SupplementalText, Width = KeyWidth, Height = 48, Enabled = key.Enabled };
					button.Click += delegate
					{
						key.Press();
						BeginInvoke(new Action(ShowSoftKeys));
					};
					m_softKeys.Controls.Add(button);
				}
			}
		}
	}
}
