namespace SOLNOTEC.BaseClass {
	/// <summary>
	/// A device that is only pressed. Drivers override setPress to act on it.
	/// </summary>
	public class SOLNOTECButtonDevice : SOLNOTECBaseDevice {
		public virtual void setPress() {
			onConsole?.Invoke($"{GetType()}.setPress {Name}");
		}
	}
}
