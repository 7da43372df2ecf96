/*
 * Entry point that passes the arguments to the base startup, typed with this class and its main
 * form.
 */
using Agilent.Sa.SystemBase;
using System;

namespace Agilent.SA.Bluetooth
{
	class BluetoothApplicationMain : ApplicationMainBase
	{
		[STAThread]
		static void Main(string[] args)
		{
			DoMain<BluetoothApplicationMain, BluetoothMainForm>(args);
		}
	}
}
