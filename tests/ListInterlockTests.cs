/*
 * Tests that the interlocked list starts with an empty Current, takes the name passed to setMode,
 * and is expected empty again after setMode("Mode 11").
 */
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;
using Xunit;

namespace SOLNOTEC.Tests {
	public class ListInterlockTests {
		/// <summary>
		/// Minimal owner with a fixed name, enough to construct the list.
		/// </summary>
		private class Owner : ICPLLCOwner {
			public string Name => "Living room";
		}
		
		[Fact]
		public void SetModeMakesOneButtonCurrent() {
			var list = new CPLLCSDKDeviceListInterlock(new Owner(), new SOLNOTECListButtonsDevice(), "Mode");
			Assert.Equal("", list.Current);
			list.setMode("Mode 10");
			Assert.Equal("Mode 10", list.Current);
			list.setMode("Mode 11");
			Assert.Equal("", list.Current);
		}
	}
}
