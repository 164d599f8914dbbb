/*
 * Holds the names of the game's items as public const strings, grouped loosely into raw resources,
 * building materials, crafted parts, gear and weapons. Because they are const, each value is
 * copied into calling code at compile time, so a changed value reaches other assemblies only after
 * they are rebuilt. Being constants, the names can also serve as switch case labels and attribute
 * arguments. A field name and its string value often differ, and only the value exists at runtime.
 */
using Prilerel.Configuration;
using Prilerel.Networking.NetworkMessages;
using Prilerel.Primitive;

namespace SpaceMiner.GameObjects {
    /// <summary>
    /// Global strings that represent names of the items in the game.
    /// </summary>
    public static class ItemNames{
        /// <summary>
        /// Raw resources start here; ordinary string equality is exact and case-sensitive, so Ice
        /// and ice are different strings.
        /// </summary>
        public const string Ice = "Ice";
        public const string Basalt = "Basalt";
        public const string LightBasalt = "Light Basalt";
        /// <summary>
        /// Field name Basalt2 carries the value Common Basalt; code that uses the field gets that
        /// text, and the word Basalt2 never appears at runtime.
        /// </summary>
        public const string Basalt2 = "Common Basalt";
        public const string DarkBasalt = "Dark Basalt";
        public const string Silicon = "Silicon";
        public const string IronOre = "Iron Ore";
        public const string TitaniumOre = "Titanium Ore";
        public const string GoldOre = "Gold Ore";
        public const string CopperOre = "Copper Ore";
        public const string AluminumOre = "Aluminum Ore";
        /// <summary>
        /// The field is spelled LowEndurimOre while its value spells Endurium; references must use
        /// the field name exactly as written.
        /// </summary>
        public const string LowEndurimOre = "Low Endurium Ore";
        public const string HighEnduriumOre = "High Endurium Ore";
        /// <summary>
        /// Crystal colours; OrangeCrystal and PurpleCrystal further down belong to the same family
        /// but are declared apart from this block.
        /// </summary>
        public const string RedCrystal = "Red Crystal";
        public const string BlueCrystal = "Blue Crystal";
        public const string GreenCrystal = "Green Crystal";
        public const string YellowCrystal = "Yellow Crystal";
        public const string MagentaCrystal = "Magenta Crystal";
        public const string WhiteCrystal = "White Crystal";
        public const string CyanCrystal = "Cyan Crystal";
        public const string Diamond = "Diamond";
        /// <summary>
        /// Building materials and finished surfaces begin here and run, mixed with other entries,
        /// through the sandstone and granite names.
        /// </summary>
        public const string Concrete = "Concrete";
        public const string Ferrocrete = "Ferrocrete";
        public const string Titanocrete = "Titanocrete";
        public const string Ceramic = "Ceramic";
        public const string ClearGlass = "Clear Glass";
        public const string CrashFoam = "Crash Foam";
        public const string CloudyGlass = "Cloudy Glass";
        public const string Obsidian = "Obsidian";
        public const string XenotechWall = "Xenotech Wall";
        public const string Ash = "Ash";
        public const string GratedFloor = "Grated Floor";
        public const string Granite = "Granite";
        public const string WallPanel = "Wall Panel";
        public const string MetalPanel = "Metal Panel";
        public const string LitWallPanel = "Lit Wall Panel";
        public const string Regolith = "Regolith";
        public const string RedRegolith = "Red Regolith";
        public const string YellowRegolith = "Yellow Regolith";
        public const string SurfaceRegolith = "Surface Regolith";
        public const string Sand = "Sand";
        public const string SandBrown = "Brown Sand";
        public const string DoorPanel = "Door Panel";
        public const string VenatorEggs = "Venator Eggs";
        public const string VenatorNest = "Nest Material";
        public const string Sandstone = "Sandstone";
        public const string SandstoneBrown = "Brown Sandstone";
        public const string SandstoneSBS = "Sandstone Striped";
        public const string SandstoneBSB = "Brown Sandstone Striped";
        public const string SandstoneRed = "Red Sandstone";
        public const string SandstoneYellow = "Yellow Sandstone";
        public const string SandstoneRedStripe = "Yellow Sandstone Striped";
        public const string SandstoneYellowStripe = "Red Sandstone Striped";
        public const string Bloodstone = "Bloodstone";
        /// <summary>
        /// Unlike most values, MotherOfPearl and PlasmaCage contain no spaces, so any text compared
        /// against them must leave the spaces out too.
        /// </summary>
        public const string MotherOfPearl = "MotherOfPearl";
        public const string Fencing = "Fencing";
        public const string PlasmaCage = "PlasmaCage";
        public const string StructuralFerrocrete = "Structural Ferrocrete";
        public const string BandedWall = "Banded Wall";
        public const string XenoWall2 = "Xenotech Surface";
        public const string XenoLight = "Xenotech Light";
        public const string XenoGlass = "Xenotech Glass";
        public const string AlumCrossBars = "Aluminum Cross Bars";
        public const string AlumFacade = "Aluminum Facade";
        public const string BeveledCopper = "Beveled Copper";
        public const string BeveledSteel = "Beveled Steel";
        public const string PortalLight = "Portal Light";
        public const string WallPlating = "Wall Plating";
        public const string FireTile = "Fire Glazed Tile";
        public const string OrangeCrystal = "Orange Crystal";
        public const string PurpleCrystal = "Purple Crystal";
        public const string Grate = "Grate";
        public const string HewnGranite = "Rough Hewn Granite";
        public const string FinishedGranite = "Finished Granite";
        public const string SandstoneBlocks = "Sandstone Blocks";
        public const string SandstoneChunks = "Sandstone Chunks";
        public const string SandstoneBlocksBrown = "Brown Sandstone Blocks";
        public const string SandstoneBrownFinished = "Finished Brown Sandstone";
        public const string SandstoneBlocksYellow = "Yellow Sandstone Blocks";
        public const string SandstoneBlocksRed = "Red Sandstone Blocks";
        public const string SandstoneChunksYellow = "Yellow Sandstone Chunks";
        public const string SandstoneChunksRed = "Red Sandstone Chunks";
        /// <summary>
        /// Coloured lights all follow the pattern of a colour word followed by Light in their
        /// values.
        /// </summary>
        public const string RedLight = "Red Light";
        public const string GreenLight = "Green Light";
        public const string BlueLight = "Blue Light";
        public const string YellowLight = "Yellow Light";
        public const string CyanLight = "Cyan Light";
        public const string MagentaLight = "Magenta Light";
        public const string WhiteLight = "White Light";
        /// <summary>
        /// Metal bars; each value is the metal name followed by Bar, matching the field name with a
        /// space added.
        /// </summary>
        public const string SteelBar = "Steel Bar";
        public const string AluminumBar = "Aluminum Bar";
        public const string GoldBar = "Gold Bar";
        public const string TitaniumBar = "Titanium Bar";
        public const string EnduriumBar = "Endurium Bar";
        public const string IronBar = "Iron Bar";
        public const string CopperBar = "Copper Bar";
        /// <summary>
        /// From here on, most fields carry numeric suffixes while their values are distinct product
        /// names, so the number is visible only in code.
        /// </summary>
        public const string SolarPanel1 = "Class A Solar Array";
        public const string SolarPanel2 = "Atmosphere Direct";
        public const string SolarPanel3 = "ZOMG Converter";
        public const string Chip1 = "PPU";
        public const string Chip2 = "C3PU";
        public const string Chip3 = "GHOSTCore";
        public const string Capacitor1 = "65002b Capacitor";
        public const string Capacitor2 = "78003c Capacitor";
        public const string Capacitor3 = "MaxCap";
        public const string Board1 = "FUB";
        public const string Board2 = "OCP MX Circuit";
        public const string Board3 = "X4 Board";
        public const string Helmet1 = "MineXL Helmet";
        public const string Helmet2 = "Phoenix Helm";
        public const string Helmet3 = "Dok Zaius";
        /// <summary>
        /// Helmet4Radiation continues the helmet numbering at 4 even though its value contains no
        /// number.
        /// </summary>
        public const string Helmet4Radiation = "Sundog HazardHood";
        public const string BodySuit1 = "Emergency VacSuit";
        public const string BodySuit2 = "Prospector Mk. II";
        public const string BodySuit3 = "Watchtower EnviroSuit-D";
        public const string BodySuit4DarkRise = "Dark Rise";
        public const string BodySuit5Oblivion = "Oblivion";
        public const string BodySuit6RadiationSuit = "Parhelion HazardSuit";
        /// <summary>
        /// Boot fields mix their naming as Boots1, Boots2, GravityBoots1 and Boot3Radiation, so
        /// each must be referenced by its exact spelling.
        /// </summary>
        public const string Boots1 = "Thickgrip Boots";
        public const string Boots2 = "Air Gordan";
        public const string GravityBoots1 = "Gravity Boots";
        public const string Boot3Radiation = "SolAsylum HazardBoots";
        /// <summary>
        /// Containment, backpack and battery groups each have three fields numbered 1 to 3.
        /// </summary>
        public const string Containment1 = "Stasis Containment Unit";
        public const string Containment2 = "Stack Storage";
        public const string Containment3 = "StoreRite";
        public const string Backpack1 = "DayTrek II";
        public const string Backpack2 = "Outlander OpPack";
        public const string Backpack3 = "SkyStrider Darkside";
        public const string Battery1 = "ExtreMax MultiBattery";
        public const string Battery2 = "Celrite+";
        public const string Battery3 = "SpectreTech Power Pro";
        public const string Gravpad1 = "Xenotech Gravity Platform";
        /// <summary>
        /// Refill and recharge values put the source material first, as in Regolith Oxygen Refill.
        /// </summary>
        public const string OxygenRefillRegolith = "Regolith Oxygen Refill";
        public const string OxygenRefillOxygen = "Ice Oxygen Refill";
        public const string RechargeCopperZinc = "Copper-Zinc Recharge";
        public const string RechargeNickelIron = "Nickel-Iron Recharge";
        /// <summary>
        /// Tanks, relays, picks and cores follow the same pattern of a numbered field holding a
        /// named value.
        /// </summary>
        public const string Tank1 = "o24u Tank";
        public const string Tank2 = "Bigboy";
        public const string Tank3 = "RJ-45";
        public const string Relay1 = "DataEnergy Relay 5x";
        public const string Relay2 = "MultiMode Repeater";
        public const string Relay3 = "Sync Source Relay";
        public const string Centriforge1 = "Centriforge 4D Fabricator";
        public const string Pick1 = "Rezinator xJ5";
        public const string Pick2 = "LittleMan 7";
        public const string Pick3 = "Fatboy 9x";
        public const string Core1 = "Singlex Processing Core";
        public const string Core2 = "Amdentium";
        public const string Core3 = "Threadless Process Array";
        public const string NanoMed1 = "Nanotech Med";
        public const string NanoRad1 = "Nanotech Rad";
        public const string Switch1 = "Signal Switch";
        /// <summary>
        /// Door frames are numbered 1 to 4 in their fields, while their values describe the frame
        /// in words.
        /// </summary>
        public const string DoorFrame1 = "Dual Panel Door Frame";
        public const string DoorFrame2 = "Heavy Door Frame";
        public const string DoorFrame3 = "Massive Door Frame";
        public const string DoorFrame4 = "DFG Door Frame"; 
        public const string Conduit = "Conduit";
        /// <summary>
        /// Ground scanner values repeat the field's number inside the text, unlike most numbered
        /// groups in this list.
        /// </summary>
        public const string GroundScanner1 = "Ground Scanner 1";
        public const string GroundScanner2 = "Ground Scanner 2";
        public const string GroundScanner3 = "Ground Scanner 3";
        public const string BatteryCharger1 = "Charge-o-matic";

        /// <summary>
        /// Weapons sit after a blank line; each weapon kind has exactly one entry, numbered 1.
        /// </summary>
        public const string Pistol1 = "SRS Service Pistol";
        public const string Rifle1 = "Sniper Rifle";
        public const string MachineGun1 = "F13j Assault Rifle";
        public const string RocketLauncher1 = "Rocket Launcher";
        
    }
}
