using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Crestron.SimplSharp;
using SOLNOTEC.License;
using Xunit;

namespace SOLNOTEC.Tests {
	/// <summary>
	/// Licence files, debug switch and firmware version. One class, so the tests that share the
	/// licence folders and the console run one at a time.
	/// </summary>
	public class LicenseTests {
		[Fact]
		public void NamesRoundTripThroughParse() {
			// The key is trimmed and upper-cased, '~' and '!' are stripped from the id, and the
			// version keeps only its dotted digits. Fields join by '~' as key~sku~id~version.
			var name = SOLNOTECLicenseFiles.entryName("S1", " ab-12 ", "id~9!", "v1.2.3-beta");
			Assert.Equal("AB-12~S1~id9~1.2.3", name);
			var sk = SOLNOTECLicenseFiles.parse(name);
			Assert.True(sk.isEntry);
			Assert.Equal(("AB-12", "S1", "id9", "1.2.3", ""), (sk.key, sk.sku, sk.id, sk.version, sk.bundle));
			// An empty id leaves an empty field between separators.
			Assert.Equal("AB-12~S1~~1.2", SOLNOTECLicenseFiles.entryName("S1", "ab-12", "", "1.2"));
			
			// No key parses back to empty; a key that is not hex can't stand for the free key.
			Assert.Equal("", SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.entryName("S1", " ")).key);
			// The free key never maps to a file key, and neither does a 65-character key.
			Assert.Equal(SOLNOTECLicenseOrdertal.cInvalidKey, SOLNOTECLicenseFiles.fileKey(SOLNOTECLicenseOrdertal.cFreeKey));
			Assert.Equal(SOLNOTECLicenseOrdertal.cInvalidKey, SOLNOTECLicenseFiles.fileKey(new string('A', 65)));
			// Only freeName produces a free entry. An entry that merely carries the free key is
			// not free.
			Assert.True(SOLNOTECLicenseFiles.isFree(SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.freeName("S1", "x"))));
			Assert.False(SOLNOTECLicenseFiles.isFree(SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.entryName("S1", SOLNOTECLicenseOrdertal.cFreeKey))));
			
			var bundle = SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.bundleName("lighting", "CAFE"));
			Assert.Equal("lighting", SOLNOTECLicenseFiles.bundleOfSku(bundle.sku));
			Assert.Equal("lighting", SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.entryName("S1", "CAFE", "", "", "lighting")).bundle);
			// Bundle names match case-sensitively, so "Lighting" writes no bundle, and trailing
			// empty fields are left out.
			Assert.Equal("CAFE~S1", SOLNOTECLicenseFiles.entryName("S1", "CAFE", "", "", "Lighting"));
			Assert.False(SOLNOTECLicenseFiles.parse("readme.txt").isEntry);
		}
		
		[Fact]
		public void FlagFilesInTheLicenceFolders() {
			var folder = SOLNOTECLicensePaths.cFlags;
			SOLNOTECLicenseFiles.ensureDirs();
			// Clearing first keeps files from earlier runs out of the listing.
			SOLNOTECLicenseFiles.clearFolder(folder);
			var name = SOLNOTECLicenseFiles.entryName("S1", "CAFE");
			SOLNOTECLicenseFiles.writeFlag(folder, name);
			Assert.Equal(new[] { "S1" }, SOLNOTECLicenseFiles.list(folder).Select(sk => sk.sku));
			Assert.True(SOLNOTECLicenseFiles.flagExists(folder, name));
			Assert.False(SOLNOTECLicenseFiles.flagExists(folder, "S2"));
			// The everything flag makes any name count as present.
			SOLNOTECLicenseFiles.writeFlag(folder, SOLNOTECLicensePaths.cClearEverything);
			Assert.True(SOLNOTECLicenseFiles.flagExists(folder, "S2"));
			SOLNOTECLicenseFiles.clearFolder(folder);
			Assert.Empty(SOLNOTECLicenseFiles.list(folder));
			Assert.False(SOLNOTECLicenseFiles.flagExists(folder, name));
		}
		
		[Fact]
		public void TheDriverResourceSaysVersionAndLicence() {
			var driver = typeof(SOLNOTECLicenseFiles).Assembly;
			Assert.Equal("1.0.0", SOLNOTECLicenseFiles.driverVersion(driver));
			Assert.True(SOLNOTECLicenseFiles.licenseRequired(driver));
			// An assembly without the driver resource gives null, not false.
			Assert.Null(SOLNOTECLicenseFiles.licenseRequired(typeof(LicenseTests).Assembly));
		}
		
		[Fact]
		public void TheDebugSwitchFollowsItsFlagFileAndAlsoOn() {
			var console = new StringWriter();
			var before = Console.Out;
			// The switch may write from another thread, hence the synchronized writer. The finally
			// block restores the real console for later tests.
			Console.SetOut(TextWriter.Synchronized(console));
			var changes = new BlockingCollection<bool>();
			var driver = typeof(SOLNOTECDebugSwitch).Assembly;
			var flag = driver.GetName().Name;
			var folder = SOLNOTECLicensePaths.cClearOn;
			Directory.CreateDirectory(folder);
			// A leftover flag would start the switch already on.
			SOLNOTECLicenseFiles.delete(folder, flag);
			try {
				using (var debug = new SOLNOTECDebugSwitch(driver, "TEST", false) { onChanged = changes.Add }) {
					debug.Start();
					Assert.False(debug.isOn);
					// Logged while off, so it must be absent from the output at the end.
					debug.Log("dropped");
					SOLNOTECLicenseFiles.writeFlag(folder, flag);
					// The flag file is noticed asynchronously, so this waits up to ten seconds for
					// onChanged(true).
					Assert.True(changes.TryTake(out var on, 10000) && on);
					debug.Log("hello");
					SOLNOTECLicenseFiles.delete(folder, flag);
					Assert.True(changes.TryTake(out var off, 10000));
					Assert.False(off || debug.isOn);
				}
				// alsoOn turns the switch on at Start without any flag file. onChanged fires at
				// once, so no wait is needed.
				using (var debug = new SOLNOTECDebugSwitch(driver, "TEST", false) { onChanged = changes.Add, alsoOn = () => true }) {
					debug.Start();
					Assert.True(debug.isOn);
					Assert.True(changes.TryTake(out var on) && on);
				}
			} finally {
				Console.SetOut(before);
			}
			// Log lines carry the switch's name followed by a slash.
			Assert.Contains("TEST/hello", console.ToString());
			Assert.DoesNotContain("TEST/dropped", console.ToString());
		}
		
		[Fact]
		public void FirmwareVersionFromTheConsole() {
			// With no version setting the version is empty and atLeast is false for any version.
			Environment.SetEnvironmentVariable(CrestronConsole.versionSetting, null);
			Assert.Equal("", SOLNOTECHomeVersion.version());
			Assert.False(SOLNOTECHomeVersion.atLeast(1, 0));
			// The text before " - " is dropped. atLeast compares major then minor, so 2.8.3 meets
			// 2.8 and 1.9 but not 2.9 or 3.0.
			Environment.SetEnvironmentVariable(CrestronConsole.versionSetting, "NVX - 2.8.3");
			Assert.Equal("2.8.3", SOLNOTECHomeVersion.version());
			Assert.True(SOLNOTECHomeVersion.atLeast(2, 8));
			Assert.True(SOLNOTECHomeVersion.atLeast(1, 9));
			Assert.False(SOLNOTECHomeVersion.atLeast(2, 9));
			Assert.False(SOLNOTECHomeVersion.atLeast(3, 0));
		}
	}
}
