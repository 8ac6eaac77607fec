namespace SOLNOTEC.BaseClass {
	/// <summary>
	/// A device shown as a list of buttons. coverType is handed to the list as given.
	/// </summary>
	public class SOLNOTECListButtonsDevice {
		public string coverType = string.Empty;
	}
}
