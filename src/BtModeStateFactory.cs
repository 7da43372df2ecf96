/*
 * Builds the Bluetooth mode's three setup states (radio standard, LE PHY and device type) as enum
 * parameters that start at their default and are saved as user settings, and keeps LE PHY enabled
 * only while the radio standard is BLE. Both fields are set only in CreateStates, so the handler
 * works only after it.
 */
using System;
using System.Collections.Generic;
using Keysight.SA.Data;
using Xsa.Measurement.Core;

namespace Agilent.SA.Bluetooth
{
	/// <summary>
	/// Makes the mode setup states: radio standard, LE PHY and device type.
	/// </summary>
	public class BtModeStateFactory : IStateFactory
	{
		#region Enums
		public enum RadioStd { BT, BLE, BLR }
		public enum LEPhyEnum { LE_1M, LE_2M, LE_CodedS2 }
		public enum DeviceType { Controller, Host, EUT }
		#endregion

		#region Fields
		private EnumParameter<RadioStd> m_radioMode;
		private EnumParameter<LEPhyEnum> m_LEPhy;
		#endregion

		public BtModeStateFactory(IDataDictionary dic) { }

		public IEnumerable<IParameter> CreateStates()
		{
			m_radioMode = CreateState("RadioMode", RadioStd.BT);
			m_LEPhy = CreateState("LEPhy", LEPhyEnum.LE_1M);
			m_radioMode.ValueChanged += RadioMode_ValueChanged;
			// Running the handler once by hand sets LE PHY's starting state: with the BT default,
			// LE PHY starts disabled. Subscribing alone would leave it enabled until the first
			// change.
			RadioMode_ValueChanged(this, EventArgs.Empty);
			return new IParameter[] { m_radioMode, m_LEPhy, CreateState("DeviceType", DeviceType.Controller) };
		}

		private static EnumParameter<T> CreateState<T>(string key, T defaultValue)
		{
			EnumParameter<T> state = new EnumParameter<T>(false);
			state.Key = key;
			state.DefaultValue = defaultValue;
			state.Value = defaultValue;
			state.SaveRecallType = SaveRecallType.UserSetting;
			return state;
		}

		/// <summary>
		/// BT and BLR both disable LE PHY; only BLE enables it.
		/// </summary>
		private void RadioMode_ValueChanged(object sender, EventArgs e)
		{
			// LE PHY only means something for the LE standard.
			m_LEPhy.Enabled = m_radioMode.Value == RadioStd.BLE;
		}
	}
}
