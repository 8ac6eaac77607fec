using System.Collections.Generic;

namespace SOLNOTEC.Devices {
	/// <summary>
	/// Fixed catalogue of shows offered as buttons. Each SOLNOTECBraderix reads it only once, when its
	/// first successful poll builds the pattern list, so entries changed later don't reach owners
	/// that already built theirs. Every owner shares the same BraderixShow instances.
	/// </summary>
	public static class BraderixPatterns {
		/// <summary>
		/// List order is the order in which pattern buttons are created and announced. The first
		/// argument is the display name. It must stay unique after BraderixPattern.toIdentifier,
		/// because it becomes the pattern ID: "Easter Two" gives "pattern-easter-two", and a name
		/// like "Easter-Two" would collide with it. Several entries repeat the same arguments apart
		/// from the name, such as "West Coast" and "Los Angeles". They are still separate buttons
		/// with separate IDs.
		/// </summary>
		public static readonly List<BraderixShow> all = new List<BraderixShow> {
			new BraderixShow("Sleighbells", "solid", "whiteBright", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Arctic Explorer", "premade", "bluetoWhite", "groupCoolWhite", 10, 0, 0, 0),
			new BraderixShow("Ice Cold", "twoPalletes", "whiteAndBlueIce", "groupCoolWhite", 20, 0, 0, 0),
			new BraderixShow("Confetti Cool White", "twoPalletes", "groupCoolWhite", "groupCoolWhite", 20, 0, 0, 0),
			new BraderixShow("Cool White Sizzle", "twoPalletes", "brightWhites2", "groupCoolWhite", 20, 0, 0, 0),
			new BraderixShow("Confetti Warm White", "twoPalletes", "groupWarmWhite", "groupCoolWhite", 20, 0, 0, 0),
			new BraderixShow("Starfish", "twoPalletes", "wintersSilver", "groupCoolWhite", 4, 0, 0, 0),
			new BraderixShow("North Pole", "twoPalletes", "northPole", "groupCoolWhite", 2, 0, 0, 0),
			new BraderixShow("Ice Cube", "twoPalletes", "cubApple", "groupCoolWhite", 2, 0, 0, 0),
			new BraderixShow("Polar Frost", "twoPalletes", "northPole", "groupCoolWhite", 2, 0, 0, 0),
			new BraderixShow("Snow Fade", "twoPalletes", "wintersSilver", "groupCoolWhite", 10, 0, 0, 0),
			new BraderixShow("Holiday Lights", "premade", "multicolor", "groupCoolWhite", 5, 0, 0, 0),
			new BraderixShow("Super Shimmer", "multicolor", "multicolor", "groupCoolWhite", 4, 0, 0, 0),
			new BraderixShow("Super Snow", "multicolor", "multicolor", "groupCoolWhite", 4, 0, 0, 0),
			new BraderixShow("Hanukkah", "twoPalletes", "jingleHanukkah", "groupCoolWhite", 2, 0, 0, 0),
			new BraderixShow("Diwali", "twoPalletes", "diwali", "groupCoolWhite", 2, 0, 0, 0),
			new BraderixShow("Floral", "twoPalletes", "florals", "groupCoolWhite", 10, 0, 0, 0),
			new BraderixShow("Bright Multicolor", "twoPalletes", "brightMulticolor", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Candy Shoppe", "twoPalletes", "brightMCandy", "groupCoolWhite", 5, 0, 0, 0),
			new BraderixShow("Cozy", "twoPalletes", "cozy", "groupCoolWhite", 4, 0, 0, 0),
			new BraderixShow("Sweet Garden", "twoPalletes", "sweetGarden", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Flamingo Lagoon", "twoPalletes", "flamingoFande", "groupCoolWhite", 4, 0, 0, 0),
			new BraderixShow("Flamingo Snow", "twoPalletes", "flamingoTransition", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Flamingo Flock", "twoPalletes", "flamingoSplit", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Parrots", "twoPalletes", "parots1", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Birthday Party", "twoPalletes", "birthdayParty", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Rastafarian", "twoPalletes", "rastaFire", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Watermelons", "twoPalletes", "watermelons", "groupCoolWhite", 1, 1, 0, 0),
			new BraderixShow("Skulls", "twoPalletes", "skulls", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Pumpkin and LFire", "twoPalletes", "pumpkinMix", "groupCoolWhite", 10, 0, 0, 0),
			new BraderixShow("RBYX", "twoPalletes", "seasonsGreeting", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Spooky", "twoPalletes", "dayOfTheDead", "groupCoolWhite", 3, 0, 0, 0),
			new BraderixShow("Fire Pump", "twoPalletes", "fired", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Purple Pumpkin", "twoPalletes", "pumpkinPurple", "groupCoolWhite", 3, 0, 0, 0),
			new BraderixShow("Halloween Marquee", "twoPalletes", "spookyOrange", "groupCoolWhite", 3, 0, 0, 0),
			new BraderixShow("Spooky Flash", "twoPalletes", "lavenderLight", "groupCoolWhite", 3, 0, 0, 0),
			new BraderixShow("Mix", "twoPalletes", "multicolorBulbsBlink", "groupCoolWhite", 3, 0, 0, 0),
			new BraderixShow("Easter", "twoPalletes", "easter", "groupCoolWhite", 3, 0, 0, 0),
			new BraderixShow("Easter Two", "twoPalletes", "easterGreens", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Tropical Blues", "twoPalletes", "tropicalGreenBlue", "groupCoolWhite", 4, 0, 0, 0),
			new BraderixShow("Tropical Reds", "twoPalletes", "tropicalRedPurple", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Tropical Multi", "twoPalletes", "brightTropical", "groupCoolWhite", 8, 0, 0, 0),
			new BraderixShow("Tricolors", "twoPalletes", "tripleFlashSplit", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Wildfire", "twoPalletes", "firescarlets", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("McLaren", "twoPalletes", "mclaren", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("BBQ", "twoPalletes", "barbecues", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("West Coast", "twoPalletes", "southCoasts", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Los Angeles", "twoPalletes", "southCoasts", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("New York", "solid", "nyCity", "groupCoolWhite", 5, 0, 0, 0),
			new BraderixShow("Texas", "twoPalletes", "texas", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Sweetheart", "twoPalletes", "loveRBSplit", "groupCoolWhite", 5, 0, 0, 0),
			new BraderixShow("Fuschia Dream", "premade", "fuschiaDream", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Fairy Dust", "twoPalletes", "loveFairyDust", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Spring Boutique", "twoPalletes", "springBoutique", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Summer Market", "twoPalletes", "summerMarket", "groupCoolWhite", 9, 0, 0, 0),
			new BraderixShow("Autumn Boutique", "twoPalletes", "autumnBoutique", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Lavender Boutique", "twoPalletes", "lavenderBoutique", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Supermarket", "twoPalletes", "grocerystoresGreen", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Springtime Fade", "twoPalletes", "springBoutique", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Summer Fade", "twoPalletes", "springBoutique", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Autumn Fade", "twoPalletes", "autumnSplit", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Spring Mash", "twoPalletes", "springMash", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Summertime Fade", "twoPalletes", "summerBlending", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Flamingo Parrot", "twoPalletes", "flamingoBurst", "groupCoolWhite", 1, 0, 0, 0),
			new BraderixShow("Fall Burst", "twoPalletes", "fallBurst", "groupCoolWhite", 1, 0, 0, 0),
		};
	}
}
