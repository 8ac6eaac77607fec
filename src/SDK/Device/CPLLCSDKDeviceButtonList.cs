namespace SOLNOTEC.SDK.Device
{
    using System;
    using SOLNOTEC.BaseClass;

    using SOLNOTEC.SDK.Extension;

    /// <summary>
    /// A device's buttons as a list for its owner's user interface. The list is made once, through
    /// newList, when this is created.
    /// </summary>
    public class CPLLCSDKDeviceButtonList
    {
        public Action<string> onConsole;

        private readonly ICPLLCOwner _owner;
        private readonly SOLNOTECListButtonsDevice _device;
        protected CPLLCSDKExtensionUIButtonList _list;

        public CPLLCSDKDeviceButtonList(
            ICPLLCOwner owner,
            SOLNOTECListButtonsDevice device,
            string item,
            int number)
        {
            _owner = owner;
            _device = device;
            _list = newList(item, number);
        }

        public ICPLLCOwner Owner() => _owner;

        public SOLNOTECListButtonsDevice device() => _device;

        /// <summary>
        /// There is no layout here: the list keeps this plain value as given.
        /// </summary>
        public int geometry() => 0;

        protected virtual CPLLCSDKExtensionUIButtonList newList(string item, int number)
        {
            return new CPLLCSDKExtensionUIButtonList(this.geometry(), this.device().coverType, 100, item, number);
        }
    }
}
