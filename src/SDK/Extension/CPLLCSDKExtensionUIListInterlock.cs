namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// A button list with at most one current button.
    /// </summary>
    public class CPLLCSDKExtensionUIListInterlock : CPLLCSDKExtensionUIButtonList
    {
        public CPLLCSDKExtensionUIListInterlock(int geometry, string coverType, int size, string item, int number)
            : base(geometry, coverType, size, item, number)
        {
        }

        /// <summary>
        /// Empty while no button is current.
        /// </summary>
        public string Current { get; private set; } = string.Empty;

        /// <summary>
        /// The button of that name becomes current. A name that is not on the list leaves none.
        /// </summary>
        public void setMode(string mode)
        {
            Current = Buttons.Contains(mode) ? mode : string.Empty;
        }
    }
}
