/*
 * Represents one catalogue show as a button device that takes its owner's address; pressing it
 * hands the show to the owner, which sends it to each zone in turn.
 */
using System;
using System.Linq;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.Devices {
	public class BraderixPattern : SOLNOTECButtonDevice {
		private SOLNOTECBraderix owner;
		public SOLNOTECBraderix Owner => owner;
		private void setOwner(SOLNOTECBraderix value) => owner = value;
		
		private BraderixShow show;
		public BraderixShow Show => show;
		private void setShow(BraderixShow value) => show = value;
		
		internal BraderixPattern (SOLNOTECBraderix owner, BraderixShow show) {
			setOwner(owner); setShow(show);
			ID = $"pattern-{toIdentifier(show.Name)}";
			Name = show.Name;
			Address = owner.Address;
			Manufacturer = "Braderix";
			Model = "TV Pack";
			isAvailable = true;
			isInitialized = true;
		}
		
		public override string ToString() {
			return	$"* {ID}\t" +
					$"{Name}" +
					" " + (isAvailable ? string.Empty : "(state unavailable)");
		}
		
		public override void setPress() {
			onConsole?.Invoke($"{GetType()}.setPress {Name}");
			Owner.SetPress(this);
		}
		
		/// <summary>
		/// Lowercases the text, turns each character that isn't a letter or digit into a dash, then
		/// trims dashes only at the ends. "A &amp; B" gives "a---b", because inner runs are not
		/// merged, and null text gives an empty string.
		/// </summary>
		internal static string toIdentifier(string text) {
			BraderixShow.onConsole?.Invoke($"{typeof(BraderixPattern)}.Text {text}");
			return new string(
				(text ?? string.Empty).ToLowerInvariant().Select(c => char.IsLetterOrDigit(c) ? c : '-').ToArray()
			).Trim(new char[] { '-' });
		}
	}
}
