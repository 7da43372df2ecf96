/*
 * Builds the Bluetooth mode setup panel from three one-of-N soft keys bound to data dictionary
 * enum parameters: radio standard, LE PHY and device type. The LE PHY key is added only when the
 * license check passes. Connecting events makes the device type and LE PHY keys follow their
 * parameters' enabled state.
 */
using System;
using Agilent.SA.Application;
using Agilent.SA.AppCommon;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Measurements;
using Agilent.SA.LogicalLicenseInterfaces;
using Keysight.SA.Data;

namespace Agilent.SA.Bluetooth
{
    class BluetoothModeSetupPanelInfo : ModeSetupPanelBaseInfo
    {
        IOneOfNMenuSoftKeyInfo m_radioStdKey = null;
        IOneOfNMenuSoftKeyInfo _LEPhy = null;
        IOneOfNMenuSoftKeyInfo m_deviceTypeKey = null;

        IEnumParameter _deviceTypeParam = null;
        IEnumParameter _LEPhyParam = null;

        public BluetoothModeSetupPanelInfo(IDataDictionary dic)
            : base(dic)
        {
            HelpContext = HelpTopicStrings.Bt_Panel_ModeSetup;            

        }

        protected override void InitializeComponent()
        {
            base.InitializeComponent();

            _deviceTypeParam = _dataDictionary.SafeGet<IEnumParameter>("DeviceType");
            _LEPhyParam = _dataDictionary.SafeGet<IEnumParameter>("LEPhy");

            // radio std
            m_radioStdKey = SoftKeyInfoFactory.CreateInstance(m_radioStdKey);
            m_radioStdKey.Name = "Radio Std";
            m_radioStdKey.ButtonStyle = OneOfNBranchStyle.MultiLine;
            m_radioStdKey.LabelText1 = "Radio Standard";
            m_radioStdKey.AutoReturn = true;
            m_radioStdKey.Param = _dataDictionary.SafeGet<IEnumParameter>("RadioMode");
            m_radioStdKey.Add(BtModeStateFactory.RadioStd.BT, HelpTopicStrings.Bt_Panel_ModeSetup_RadioStd_BT);
            m_radioStdKey.Add(BtModeStateFactory.RadioStd.BLE, HelpTopicStrings.Bt_Panel_ModeSetup_RadioStd_BLE);
            m_radioStdKey.Add(BtModeStateFactory.RadioStd.BLR, HelpTopicStrings.Bt_Panel_ModeSetup_RadioStd_BLR);
            m_radioStdKey.HelpContext = HelpTopicStrings.Bt_Panel_ModeSetup_RadioStd;
            m_radioStdKey.ApplyProperties();
            Add(m_radioStdKey);


            // LE PHY
            _LEPhy = SoftKeyInfoFactory.CreateInstance(_LEPhy);
            _LEPhy.ButtonStyle = OneOfNBranchStyle.MultiLine;
            _LEPhy.LabelText1 = "LE PHY";
            _LEPhy.Add(BtModeStateFactory.LEPhyEnum.LE_1M);
            _LEPhy.Add(BtModeStateFactory.LEPhyEnum.LE_2M);
            _LEPhy.Add(BtModeStateFactory.LEPhyEnum.LE_CodedS2);
            _LEPhy.Param = _LEPhyParam;
            _LEPhy.HelpContext = HelpTopicStrings.Bt_Panel_ModeSetup_LEPhy;
            if(BluetoothUtilities.IsLicensed(BluetoothType.BluetoothFiveBasicMode))
                Add(_LEPhy);

            // device type
            m_deviceTypeKey = SoftKeyInfoFactory.CreateInstance(m_deviceTypeKey);
            m_deviceTypeKey.Name = "DeviceTypeKey";
            m_deviceTypeKey.ButtonStyle = OneOfNBranchStyle.MultiLine;
            m_deviceTypeKey.LabelText1 = "Device";
            m_deviceTypeKey.AutoReturn = true;
            m_deviceTypeKey.Param = _deviceTypeParam;
            m_deviceTypeKey.Add(BtModeStateFactory.DeviceType.Controller);
            m_deviceTypeKey.Add(BtModeStateFactory.DeviceType.Host);
            m_deviceTypeKey.Add(BtModeStateFactory.DeviceType.EUT);
            m_deviceTypeKey.HelpContext = HelpTopicStrings.Bt_Panel_ModeSetup_DeviceType;
            m_deviceTypeKey.ApplyProperties();
            Add(m_deviceTypeKey);
            Name = "Mode Setup";
            Title = "Mode Setup";
        }

        /// <summary>
        /// Relies on InitializeComponent having already fetched both parameters and created the
        /// keys, since those fields start out null.
        /// </summary>
        protected override void ConnectEvents()
        {
            base.ConnectEvents();

            _deviceTypeParam.EnabledChanged += DeviceTypeParam_EnabledChanged;
            _LEPhyParam.EnabledChanged += LEPhyParam_EnabledChanged;
            // The handlers are called directly to copy the current enabled state, because the
            // events only report later changes.
            DeviceTypeParam_EnabledChanged(this, EventArgs.Empty);
            LEPhyParam_EnabledChanged(this, EventArgs.Empty);
        }

        protected override void DisconnectEvents()
        {
            base.DisconnectEvents();

            _deviceTypeParam.EnabledChanged -= DeviceTypeParam_EnabledChanged;
            _LEPhyParam.EnabledChanged -= LEPhyParam_EnabledChanged;
        }

        private void LEPhyParam_EnabledChanged(object sender, EventArgs e)
        {
            // This runs even when the LE PHY key was not added to the panel, so the key's state
            // still tracks the parameter.
            _LEPhy.Enabled = _LEPhyParam.Enabled;
        }

        private void DeviceTypeParam_EnabledChanged(object sender, EventArgs e)
        {
            m_deviceTypeKey.Enabled = _deviceTypeParam.Enabled;
        }
    }
}
