using Agilent.SA.LogicalLicenseInterfaces;

namespace Agilent.SA.Bluetooth
{
	public static class BluetoothUtilities
	{
		/// <summary>
		/// Asks the platform's licence query whether the Bluetooth feature is licensed.
		/// </summary>
		public static bool IsLicensed(BluetoothType feature)
		{
			return LicenseQuery.IsLicensed(feature);
		}
	}
}
