using Agilent.Sa.SystemBase;
using Agilent.SA.Application;
using Agilent.SA.Hardware;

namespace Agilent.SA.Bluetooth
{
	/// <summary>
	/// The main window: it makes the Bluetooth application and its view and hands them to the
	/// platform's main form.
	/// </summary>
	public class BluetoothMainForm : MainFormBase
	{
		protected override ApplicationBase CreateApplication()
		{
			return new BluetoothApplication();
		}

		protected override ApplicationView CreateApplicationView(InstrumentStyle theStyle, ApplicationBase theApp)
		{
			return new BluetoothApplicationView(theStyle, theApp);
		}
	}
}
