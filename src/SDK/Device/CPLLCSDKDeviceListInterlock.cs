/*
 * Device button list whose list object is the interlock kind: the newList override builds a
 * CPLLCSDKExtensionUIListInterlock, and Current and setMode reach it by casting _list to that
 * type.
 */
namespace SOLNOTEC.SDK.Device
{
    using Crestron.SimplSharp;
    using SOLNOTEC.BaseClass;

    using SOLNOTEC.SDK.Extension;

    public class CPLLCSDKDeviceListInterlock : CPLLCSDKDeviceButtonList
    {
        public CPLLCSDKDeviceListInterlock(
            ICPLLCOwner owner,
            SOLNOTECListButtonsDevice device,
            string item,
            int number = 10)
            : base(owner, device, item, number)
        {
        }

        /// <summary>
        /// Gives an empty string, never null, when _list is not the interlock type or its Current
        /// is null.
        /// </summary>
        public string Current => (this._list as CPLLCSDKExtensionUIListInterlock)?.Current ?? string.Empty;

        protected override CPLLCSDKExtensionUIButtonList newList(string item, int number)
        {
            // Logs the owner name, item and count before building the list.
            onConsole?.Invoke(
                string.Format(
                    CPLLCSDKDeviceListInterlockOString.s0,
                    this.Owner().Name,
                    item,
                    number));

            return new CPLLCSDKExtensionUIListInterlock(
                this.geometry(),
                this.device().coverType,
                100,
                item,
                number);
        }

        public void setMode(string mode)
        {
            // The mode is logged even if _list is not the interlock type, in which case nothing
            // else happens.
            onConsole?.Invoke(CPLLCSDKDeviceListInterlockOString.s1 + this.Owner().Name + CPLLCSDKDeviceListInterlockOString.s2 + mode);
            (this._list as CPLLCSDKExtensionUIListInterlock)?.setMode(mode);
        }
    }
}
