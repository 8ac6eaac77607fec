using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Devices;
using SOLNOTEC.Stubs;
using Xunit;

namespace SOLNOTEC.Tests {
	/// <summary>
	/// SOLNOTECBraderix against the controller stand-in, with the zones "Front" and "Back".
	/// </summary>
	public class BraderixTests : IDisposable {
		private readonly int port = freePort();
		private readonly BraderixController controller;
		private readonly SOLNOTECBraderix driver = new SOLNOTECBraderix();
		/// <summary>
		/// Blocking collections let the tests wait, with a timeout, for callbacks raised on other
		/// threads.
		/// </summary>
		private readonly BlockingCollection<SOLNOTECBaseDevice> added = new BlockingCollection<SOLNOTECBaseDevice>();
		private readonly BlockingCollection<SOLNOTECBaseDevice> updated = new BlockingCollection<SOLNOTECBaseDevice>();
		
		public BraderixTests() {
			controller = new BraderixController(port, "Front", "Back");
			controller.Start();
			driver.onAdd = added.Add;
			driver.onUpdate = updated.Add;
		}
		
		public void Dispose() {
			driver.Dispose();
			controller.Dispose();
		}
		
		/// <summary>
		/// Binding to port 0 lets the system pick an unused port. The listener is stopped so the
		/// controller can bind that port.
		/// </summary>
		private static int freePort() {
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
		
		/// <summary>
		/// Zones are numbered from 1, while the Zones list is indexed from 0.
		/// </summary>
		private BraderixZone link(int zone) {
			driver.Link("127.0.0.1", port);
			return driver.Zones[zone - 1];
		}
		
		[Fact]
		public void LinkAnnouncesZonesAndPatterns() {
			link(1);
			Assert.True(driver.isOnline);
			Assert.Equal(new[] { "Front", "Back" }, added.OfType<BraderixZone>().Select(z => z.Name));
			Assert.Equal(65, added.OfType<BraderixPattern>().Count());
		}
		
		[Fact]
		public void ChangeOnTheControllerReachesOnUpdateAfterRefresh() {
			link(1);
			using (var http = new HttpClient()) {
				// The change goes straight to the controller, so the driver learns of it only
				// through Refresh.
				http.Send(new HttpRequestMessage(HttpMethod.Get, $"http://127.0.0.1:{port}/command/change?command1=Show_Type=premade&Show_Zone=2")).EnsureSuccessStatusCode();
			}
			driver.Refresh();
			Assert.True(updated.TryTake(out var device, 10000));
			var zone = Assert.IsType<BraderixZone>(device);
			Assert.Equal("ZONE-2", zone.ID);
			Assert.True(zone.isOn);
			Assert.Equal("premade", zone.Pattern);
		}
		
		[Fact]
		public void ZoneOnLevelAndOffSendTheirShows() {
			var zone = link(1);
			zone.setOn();
			Assert.Equal("Show_Type=custom&Show_Power=1&Show_Zone=1&Show_NumColors=1&Show_Colors=255,255,255&Show_Direction=r&Show_Speed=0&Show_Gap=0&Show_Other=0&Show_Pause=0", controller.Command(1));
			zone.I = 0.5;
			zone.setI();
			// Level 0.5 scales white to 127 each, since 255 × 0.5 = 127.5 is cut down.
			Assert.Contains("&Show_Colors=127,127,127&", controller.Command(1));
			zone.setOff();
			Assert.StartsWith("Show_Type=off&Show_Power=1&Show_Zone=1&Show_NumColors=1&Show_Colors=0,0,0&", controller.Command(1));
			Assert.False(zone.isOn);
			// Zone 2 was never sent a command.
			Assert.Null(controller.Command(2));
		}
		
		[Fact]
		public void HsvAndRgbSendSolidColoursScaledByTheLevel() {
			var zone = link(2);
			zone.H = 0;
			zone.S = 1;
			zone.I = 0.5;
			zone.setHSV();
			// H 0 with S 1 is pure red, and 255 at level 0.5 gives 127.
			Assert.Contains("&Show_Zone=2&Show_NumColors=1&Show_Colors=127,0,0&", controller.Command(2));
			zone.R = 0;
			zone.G = 0;
			zone.B = 255;
			zone.setRGB();
			Assert.Contains("&Show_Colors=0,0,127&", controller.Command(2));
			// Setting RGB to pure blue also updates H to 2/3, checked to three decimals. The kept
			// level of 0.5 gives 0,0,127.
			Assert.Equal(2.0 / 3, zone.H, 3);
		}
		
		[Fact]
		public void PressingAPatternSendsItsShowToEveryZone() {
			link(1);
			driver.Patterns.Single(p => p.ID == "pattern-arctic-explorer").setPress();
			foreach (var zone in new[] { 1, 2 }) {
				// The same show goes to each zone, differing only in Show_Zone.
				Assert.Equal($"Show_Type=premade&Show_Power=1&Show_Zone={zone}&Show_NumColors=1&Show_Colors=255,255,255&Show_Direction=groupCoolWhite&Show_Speed=10&Show_Gap=0&Show_Other=0&Show_Pause=0", controller.Command(zone));
			}
		}
		
		[Fact]
		public void AnAddressThatIsNotAnIPRaisesOnInvalidIP() {
			var invalid = false;
			driver.onInvalidIP = () => invalid = true;
			driver.Link("controller.local", port);
			Assert.True(invalid);
			Assert.False(driver.isLinked);
		}
		
		[Fact]
		public void AControllerThatIsDownLeavesTheDriverOffline() {
			string error = null;
			driver.onError = e => error = e;
			// A free port with nothing listening leaves the driver linked but offline. It reports
			// an error and announces no devices.
			driver.Link("127.0.0.1", freePort());
			Assert.True(driver.isLinked);
			Assert.False(driver.isOnline);
			Assert.NotNull(error);
			Assert.Empty(added);
		}
		
		[Fact]
		public void ShowParsesAndClampsColours() {
			var show = new BraderixShow("Two", "", "300,x,-10,20,30,40,50", null, 0, 0, 0, 0);
			// Values are clamped to 0..255 and come back as six numbers, that is two colours.
			Assert.Equal(new[] { 255, 0, 20, 30, 40, 50 }, show.Colors);
			Assert.True(show.isCustom);
			// At level 0.5 each colour is halved and cut down, for example 255 → 127 and 20 → 10.
			Assert.Contains("Show_NumColors=2&Show_Colors=127,0,10,15,20,25&Show_Direction=r&", show.query(4, 0.5));
			Assert.Equal(new[] { 255, 255, 255 }, new BraderixShow(null, "solid", "whiteBright", null, 0, 0, 0, 0).Colors);
			// A solid show keeps only the first three values.
			Assert.Equal(new[] { 1, 2, 3 }, new BraderixShow(null, "solid", "1,2,3,4", null, 0, 0, 0, 0).Colors);
			var solid = BraderixShow.solid(-5, 300, 10);
			// Components clamp to 0,255,10. A level above 1 does not raise them, and a negative
			// level gives black.
			Assert.Contains("Show_Colors=0,255,10&", solid.query(3, 1.5));
			Assert.Contains("Show_Colors=0,0,0&", solid.query(3, -1));
		}
	}
}
