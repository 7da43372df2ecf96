using System;
using Agilent.SA.Bluetooth;
using Agilent.SA.Hardware;
using Keysight.SA.Data;
using Keysight.SA.InstConfInterfaces;
using Xunit;

// The mode and the platform keep static state (panels, settings): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Agilent.SA.Bluetooth.Tests
{
	/// <summary>
	/// Starts the program's main form as BluetoothApplicationMain does, and puts the platform
	/// settings back after each test.
	/// </summary>
	public abstract class ModeTestBase : IDisposable
	{
		private readonly ProductFamilyEnum m_family = PlatformSettings.ProductFamily;
		private readonly double m_preampMaxFreq = PlatformSettings.PreampMaxFreq;
		private readonly bool m_ampcor = PlatformSettings.AmpcorAllowed;
		private readonly bool m_mpAdapter = PlatformSettings.MPAdapterAmpcorAllowed;
		private readonly bool m_presel = PlatformSettings.PreselScpiAvailable;

		protected BluetoothMainForm Form { get; private set; }
		protected BluetoothApplication App => (BluetoothApplication)Form.App;
		protected IDataDictionary Dictionary => Form.App.DataDictionary;

		protected BluetoothMainForm Start(string measName = null)
		{
			Form = new BluetoothMainForm();
			Form.StartApplication(measName);
			return Form;
		}

		protected string Scpi(string line) => Form.ExecuteScpi(line);

		protected T Get<T>(string key) => Dictionary.SafeGet<T>(key);

		public void Dispose()
		{
			Form?.Dispose();
			PlatformSettings.ProductFamily = m_family;
			PlatformSettings.PreampMaxFreq = m_preampMaxFreq;
			PlatformSettings.AmpcorAllowed = m_ampcor;
			PlatformSettings.MPAdapterAmpcorAllowed = m_mpAdapter;
			PlatformSettings.PreselScpiAvailable = m_presel;
		}
	}
}
