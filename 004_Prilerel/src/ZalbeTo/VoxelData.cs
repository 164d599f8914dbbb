using Microsoft.Xna.Framework;

using System;

namespace ZalbeTo
{
	public class VoxelTypeProperty
    {
        public ZalbeTo.VoxelType Type;
        public String DisplayName;
        public int Density;    //units in g/cc   (multiply by 1000 to get kg/m^3)
        /// <summary>
        /// Example: red 31, green 0, blue 0 uses only the top five bits.
        /// </summary>
        public ushort LightColor;       //stored as 5,5,5 RGB in form 5 bits, 5 bits, 5 bits, 1 bit unused
        public bool IsTranslucent;		//for lighting
        public bool IsRadiationTranslucent;
		/// <summary>
		/// Range is 0 to 15.
		/// </summary>
		public byte RadioActivity;		//0 = not radioactive, 15 = max radioactivity
	
		
		public bool IsWalkable;
		public bool IsModel;
		
		
		public bool IsLight;
		public bool CanDoorFrameSuck;
		public bool IsMobSpawn;
    }
	
    /// <summary>
    /// Values are stored as raw bytes in the world array, so existing numbers must never be
    /// reassigned; new types go before MAX.
    /// </summary>
    public enum VoxelType : byte                	//this is just a way to name the bytes in the world array
    {                                                    	//if you're going to write a lot of code, you should name them
        NONE = 0,
		ICE = 1,
		GRANITE = 2,
        REGOLITH_RED_CAPPED = 3,
        REGOLITH_RED_NOT_CAPPED = 4,
        REGOLITH_YELLOW_CAPPED = 5,
        REGOLITH_YELLOW_NOT_CAPPED = 6,
		LIGHT_BASALT = 7,
        DARK_BASALT = 8,                
        BEDROCK = 9,
        SILICON = 10,
        COPPER_ORE = 11,
        ALUMINUM_ORE = 12,
        IRON_ORE = 13,
        GOLD_ORE = 14,
        TITANIUM_ORE = 15,
        ENDURIUM_ORE_LOW = 16,
        ENDURIUM_ORE_HIGH = 17,
        DIAMOND = 18,
        OBSIDIAN = 19,
        CRYSTAL_RED = 20,
		CRYSTAL_BLUE = 21,
		CRYSTAL_GREEN = 22,
		CRYSTAL_YELLOW = 23,
		CRYSTAL_CYAN = 24,
		CRYSTAL_MAGENTA = 25,
        CRYSTAL_WHITE = 26,
        CONCRETE = 27,
        FERROCRETE = 28,
        TITANOCRETE = 29,
        CERAMIC = 30,
        GLASS = 31,
        GLASS_FOGGY = 32,
        CRASH_FOAM = 33,
        XENOTECH_WALL = 34,
        GRATED_FLOOR = 35,
        INTERIOR_WALL = 36,
        INTERIOR_WALL2 = 37,
        INTERIOR_WALL_LIGHTED = 38,

        DOOR_CLOSED1 = 39,
        CONDUIT = 40,
        DOOR_FRAME = 41,

        CORAL_TRUNK = 42,

        SANDSTONE_RED = 43,
        SANDSTONE_YELLOW = 44,
        SANDSTONE_RYR = 45,
        SANDSTONE_YRY = 46,
		
		SIGNAL_DELAY = 47,
		SIGNAL_REPEAT = 48,
		
		VENATOR_EGGS = 49,
		VENATOR_NEST = 50,
		
		STRUCTURAL_FERROCRETE = 51,
		BANDED_WALL = 52,
		SANDSTONE = 53,
		SANDSTONE_BROWN = 54,
		SANDSTONE_SBS = 55,
		SANDSTONE_BSB = 56,
		SAND = 57,
		XENOLIGHT = 58,
		XENOWALL2 = 59,
		XENOGLASS = 60,
		SAND_BROWN = 61,
		BASALT2 = 62,
		ALUM_CROSSBARS = 63,
		ALUM_FACADE = 64,
		ASH = 65,
		
		BEVELED_COPPER = 66,
		BEVELED_STEEL = 67,
		PORTAL_LIGHT = 68,
		
		WALL_PLATING = 69,
		FIRE_TILE = 70,
		CRYSTAL_PURPLE = 71,
		CRYSTAL_ORANGE = 72,
		BLOODSTONE = 73,
		MOTHEROFPEARL = 74,
        FENCING = 75,
        PLASMACAGE = 76,
        GRATE = 77,
        HEWNGRANITE = 78,
        FINISHEDGRANITE = 79,
		
        SANDSTONEBLOCKS = 80,
        SANDSTONECHUNKS = 81,
		
		SANDSTONEBLOCKS_BROWN = 82,
		SANDSTONEBROWN_FINISHED = 83,
		SANDSTONEBLOCKS_YELLOW = 84,
		SANDSTONEBLOCKS_RED = 85,
		SANDSTONECHUNKS_YELLOW = 86,
		SANDSTONECHUNKS_RED = 87,
		
		// Checked for by the game (TutorialSet, Bot); no terrain generator places these.
		WATER = 88,
		FOG = 89,
		FREEZE_CUBE = 90,
		
		/// <summary>
		/// Marks one past the last solid block type; model types sit at 128 and above.
		/// </summary>
		MAX = 91,

        //beyond types "---.X._ALL_BITS_COVERED.X.---"  are models
        SWITCH = 128,
		DOOR_OPEN = 129,
		DOOR_OPENING = 131,
		RELAY = 132,
		
		SOLAR_PANEL = 133,
		CORE = 134,
		CENTRIFORGE = 135,
		CONTAINMENT = 136,
		GRAVPAD = 138,
		LIGHT = 139,
		

        // -- special --
        REGOLITH = 253,
        /// <summary>
        /// The special codes near the top of the byte range must stay out of the block and model
        /// ranges.
        /// </summary>
        ERROR = 254,
        MAXSIZE = 255

    }
	
	//This is only used to translate the old voxels to new voxels during reprocess.
	public enum VoxelType_OLD : byte                	//this is just a way to name the bytes in the world array
    {                                                    	//if you're going to write a lot of code, you should name them
        NONE = 0,
		ICE = 1,
		ASH = 43,
        REGOLITH_RED_CAPPED = 2,
        REGOLITH_RED_NOT_CAPPED = 40,
        REGOLITH_YELLOW_CAPPED = 41,
        REGOLITH_YELLOW_NOT_CAPPED = 42,
		
        LIGHT_BASALT = 3,
        DARK_BASALT = 4,
		
		
        BEDROCK = 6,
        SILICON = 5,
				
        COPPER_ORE = 9,
        ALUMINUM_ORE = 38,
        IRON_ORE = 8,
        GOLD_ORE = 13,
        TITANIUM_ORE = 11,
        ENDURIUM_ORE_LOW = 14,
        ENDURIUM_ORE_HIGH = 15,
        DIAMOND = 23,
        OBSIDIAN = 37,
        
        CRYSTAL_RED = 16,
		CRYSTAL_BLUE = 17,
		CRYSTAL_GREEN = 18,
		CRYSTAL_YELLOW = 19,
		CRYSTAL_CYAN = 20,
		CRYSTAL_MAGENTA = 21,
        CRYSTAL_WHITE = 22,
				
        CONCRETE = 24,
        FERROCRETE = 25,
        TITANOCRETE = 26,
        CERAMIC = 27,
        GLASS = 28,
        GLASS_FOGGY = 39,
        CRASH_FOAM = 29,
		
        XENOTECH_WALL = 7,

        GRATED_FLOOR = 45,
        INTERIOR_WALL = 46,
        INTERIOR_WALL2 = 47,
        INTERIOR_WALL_LIGHTED = 48,

        DOOR_CLOSED1 = 12,
        CONDUIT = 44,
       
		
        //beyond types "---.X._ALL_BITS_COVERED.X.---"  are models
        SWITCH = 128,
		DOOR_OPEN = 129,
		DOOR_OPENING = 131,
		RELAY = 30,
		
		SOLAR_PANEL = 31,
		CORE = 32,
		CENTRIFORGE = 33,
		CONTAINMENT = 34,
		DOOR_FRAME = 35,
		GRAVPAD = 36,		
		LIGHT = 49,
		
		
		MAX = 50,

        // -- special --
        REGOLITH = 253,
        ERROR = 254,
        MAXSIZE = 255

    }
	
	
	/// <summary>
	/// Builds a 256-entry table mapping every old voxel byte to the current VoxelType by matching
	/// enum member names, case-insensitively.
	/// </summary>
	public class VoxelTypeRemap 
	{
		/// <summary>
		/// Indexed by the old byte value; filled once by the static field below, so it is non-null
		/// only after this class is first touched.
		/// </summary>
		public static VoxelType[] gs_remap = null;
		
		
		public VoxelTypeRemap()
		{
			gs_remap = new VoxelType[256];
			
			for (int i=0;i<256;i++)
			{
				// Any old code with no same-named current member, or no name at all, maps to
				// LIGHT_BASALT.
				VoxelType type = VoxelType.LIGHT_BASALT;
				// Casting an undefined byte gives a value whose ToString is digits; Enum.Parse
				// then accepts it as a number, so such bytes keep their numeric value rather than
				// falling back.
				VoxelType_OLD oldType = (VoxelType_OLD)(byte)i;
				
				//try to remap the voxel with the same name.
				try
				{
					// Matching is by name, so renaming a member in either enum silently changes
					// the remap for that code.
					type = (VoxelType)Enum.Parse(typeof(VoxelType), oldType.ToString(), true);
				}
				catch
				{
					//no remap for.  currently defaults to light basalt.
				}
				
				gs_remap[i] = type;
			}
		}
		
		/// <summary>
		/// Creating an instance in a static field runs the constructor during type initialization,
		/// which is what fills gs_remap.
		/// </summary>
		private static VoxelTypeRemap init = new VoxelTypeRemap();  //force static init
		
	}
		
   
   /// <summary>
   /// 15 matches the top of the 0 to 15 radioactivity scale used for full sunlight.
   /// </summary>
   public enum Lighting : byte
   {
   		DEFAULT_SUNLIGHT = 15
   }

}
