/*
 * Builds the terrain inside one 16×16 column chunk (a vlock) with 128 layers, whose VoxelData is
 * laid out as y*256 + z*16 + x. It fills columns from a tiled rock map, seeds ore runs and carves
 * noise-shaped caves with crystal lights, then hollows nest pockets beside caves and records mob
 * spawn points. GenerateBiomeTerrain is empty here, so derived biomes supply the generation pass
 * and call the protected helpers. CarveCave, CarveCave_Blended and CaveFloor share one cell-noise
 * cave test; CaveFloor applies it to a single world column for GenerateCaveMobSpawn. That method
 * pairs each cave chunk with a neighbor by coordinate parity and carves matching corridors in both
 * chunks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prilerel.Primitive;
using Prilerel.World;
using Prilerel.TerrainSystem;
using ZalbeTo;

namespace SpaceMiner.XM_TerrainSystem.Biome_01
{
    /// <summary>
    /// Settings are protected and not readonly, so a derived biome can reassign the cave parameter
    /// sets before GenerateCaveMobSpawn reads them.
    /// </summary>
    public class Biome
    {
        public string BiomeName { get; private set; }
        public string BiomeVersion { get; private set; }
        /// <summary>
        /// The base returns a fixed surface voxel; a derived biome overrides this to report its
        /// own.
        /// </summary>
        public virtual VoxelType SurfaceType { get { return VoxelType.REGOLITH_RED_CAPPED; } }

        /// <summary>
        /// DistributeOre reads OreLayers as [depth][z*64 + x], with the depth index capped at 9, so
        /// at least ten 64×64 layers are expected.
        /// </summary>
        protected OreMap _oreMap;
        /// <summary>
        /// FillColumn reads RockLayers as stacked 256-byte 16×16 slices, and each slice covers 16
        /// vertical layers of a column.
        /// </summary>
        protected RockMap _rockMap;
        /// <summary>
        /// These are stored from the constructor; the cave methods in this class take their own
        /// base and max heights as arguments instead.
        /// </summary>
        protected float _baseHeight;
        protected float _maxHeight;


        /// <summary>
        /// Shallow cave set, passed by GenerateCaveMobSpawn in parameter order. A cave floor lies
        /// at baseHeight plus noise times (maxHeight - baseHeight), so 40 plus noise times 40 here.
        /// radius is the distance of the eight neighbor probes, and height scales the vertical size
        /// of the opening.
        /// </summary>
        protected float Cave_baseHeight = 40.0f;
        protected float Cave_maxHeight = 80.0f;
        protected int Cave_Seed = 234;
        protected float Cave_Freq = 0.01f;
        protected int Cave_radius = 12;
        protected float Cave_height = 6.0f;
        /// <summary>
        /// These name the crystals that the carving methods set into a cave ceiling (light1) or
        /// floor (light2) when they are passed in; NONE for light1 turns crystal placement off.
        /// </summary>
        protected VoxelType Cave_light1 = VoxelType.CRYSTAL_GREEN;
        protected VoxelType Cave_light2 = VoxelType.CRYSTAL_CYAN;
        /// <summary>
        /// When true, the probe radius is scaled per column by noise, and CaveFloor also scales
        /// depth by the derived factor o. When false, the radius is used as given and o is 1.
        /// </summary>
        protected bool Cave_pinch = true;

        /// <summary>
        /// Generates a cave at a 'deeper' depth.
        /// </summary>
        protected float CaveDeep_baseHeight = 8.0f;
        /// <summary>
        /// The deep set covers floors from 8 to 30. Its coordinate scale is 0.005, half of the
        /// shallow 0.01, so cave cells span twice the world distance, and its probes reach 20
        /// voxels out.
        /// </summary>
        protected float CaveDeep_maxHeight = 30.0f;
        protected int CaveDeep_Seed = 653;
        protected float CaveDeep_Freq = 0.005f;
        protected int CaveDeep_radius = 20;
        protected float CaveDeep_height = 10.0f;
        protected VoxelType CaveDeep_light1 = VoxelType.CRYSTAL_GREEN;
        protected VoxelType CaveDeep_light2 = VoxelType.CRYSTAL_CYAN;
        protected bool CaveDeep_pinch = true;

        public Biome(string biomeName, string biomeVersion, OreMap oreMap, RockMap rockMap, float baseHeight, float maxHeight)
        {
            BiomeName = biomeName;
            BiomeVersion = biomeVersion;
            _oreMap = oreMap;
            _rockMap = rockMap;
            _baseHeight = baseHeight;
            _maxHeight = maxHeight;
        }

        /// <summary>
        /// This does nothing in the base class, so a biome that does not override it leaves the
        /// vlock as it is. Its corner arguments share names and order with CarveCave_Blended's ul,
        /// ur, ll, lr.
        /// </summary>
        public virtual void GenerateBiomeTerrain(VLockData vlock, float ul, float ur, float ll, float lr, byte blendSurfaceType)
        {

        }

        /// <summary>
        /// Writes one full column at local (x, z): bedrock at layer 0, rock-map material on layers
        /// 1 through h and NONE on every layer above up to 127. It also records h in HeightMap.
        /// Because the air loop ends at layer 127, h is expected to lie in 0..127.
        /// </summary>
        protected virtual void FillColumn(VLockData vlock, int x, int z, int h, float n_1, float n_02, float n_015)
        {
            // This is the index of the column's layer-0 voxel, and each higher layer sits 256
            // entries further on.
            int vectorPosition = z * 16 + x;
            float n2 = n_02 * 64;
            float n3 = n_015 * 64;
            float n4 = n_1 * 15;

            // Shift binds looser than +, so this is (world x + noise shift) >> 3 and one rock cell
            // spans 8 world columns. Example: VLockX 2, x 5 and n_02 0.5 give (32 + 5 + 32) >> 3 =
            // 8.
            x = vlock.VLockX * 16 + x + (int)n2 >> 3;
            z = vlock.VLockZ * 16 + z + (int)n3 >> 3;
            // Masking keeps both indices in 0..15, also after an arithmetic shift of a negative
            // world position, so the rock pattern repeats every 128 world columns.
            x &= 15;
            z &= 15;

            int rockNoisePointer = z * 16 + x;
            // This is the vertical phase of the strata: (int)(n_1*15) shifts which 16-layer slice
            // each layer reads.
            int rockOffset = (int)n4;

            byte[] v_data = vlock.VoxelData;
            byte[] rockLayers = _rockMap.RockLayers;

            vlock.HeightMap[vectorPosition] = (byte)h;
            v_data[vectorPosition] = (byte)VoxelType.BEDROCK;
            vectorPosition += 256;
            for (int v = 1; v <= h; v++)
            {
                // (rockOffset + v) >> 4 picks the slice and << 8 turns it into a byte offset.
                // Example: rockOffset 7 and v 10 give 17 >> 4 = 1, so the byte at 256 +
                // rockNoisePointer is read. RockLayers needs at least ((rockOffset + h) >> 4) + 1
                // slices.
                v_data[vectorPosition] = rockLayers[rockNoisePointer + ((rockOffset + v) >> 4 << 8)];
                vectorPosition += 256;
            }
            // Every layer above h up to 127 is written, so the column's result does not depend on
            // what VoxelData held before.
            for (int v = h + 1; v < 128; v++)
            {
                v_data[vectorPosition] = (byte)VoxelType.NONE;
                vectorPosition += 256;
            }
        }

        /// <summary>
        /// This overload works like the other one but lays two bands: rock on layers 1..h1, then
        /// setTo2 on h1+1..h2, then NONE. HeightMap records h2, the top of the second band. When h2
        /// equals h1 the second band is empty.
        /// </summary>
        protected virtual void FillColumn(VLockData vlock, int x, int z, int h1, float n_1, float n_02, float n_015, int h2, byte setTo2)
        {
            int vectorPosition = z * 16 + x;
            float n2 = n_02 * 64;
            float n3 = n_015 * 64;
            float n4 = n_1 * 15;

            x = vlock.VLockX * 16 + x + (int)n2 >> 3;
            z = vlock.VLockZ * 16 + z + (int)n3 >> 3;
            // Adding 16 before masking gives the same 0..15 result as the plain & 15 in the other
            // overload.
            x = (x + 16) & 15;
            z = (z + 16) & 15;

            int rockNoisePointer = z * 16 + x;
            int rockOffset = (int)n4;

            byte[] v_data = vlock.VoxelData;
            byte[] rockLayers = _rockMap.RockLayers;

            vlock.HeightMap[vectorPosition] = (byte)h2;
            v_data[vectorPosition] = (byte)VoxelType.BEDROCK;
            vectorPosition += 256;
            for (int v = 1; v <= h1; v++)
            {
                v_data[vectorPosition] = rockLayers[rockNoisePointer + ((rockOffset + v) >> 4 << 8)];
                vectorPosition += 256;
            }
            for (int v = h1 + 1; v <= h2; v++)
            {
                v_data[vectorPosition] = setTo2;
                vectorPosition += 256;
            }
            for (int v = h2 + 1; v < 128; v++)
            {
                v_data[vectorPosition] = (byte)VoxelType.NONE;
                vectorPosition += 256;
            }
        }

        /// <summary>
        /// Walks down the column from h - 2 in 8-layer steps while above layer 8. At each step it
        /// reads an ore byte from that depth's ore layer at a noise-shifted spot. A non-zero byte
        /// replaces a short run of solid voxels starting near the step. The voxel index uses x and
        /// z masked to 0..15, while noise inputs and light positions use them unmasked. Example: h
        /// 40 steps at 38, 30, 22 and 14 (ore layers 0..3), then stops at 6.
        /// </summary>
        protected virtual void DistributeOre(VLockData vlock, int h, int x, int z)
        {
            byte[] v_data = vlock.VoxelData;
            h -= 2;

            int columnDepthFactor = 10;
            float offsetDepth = PerlinSimplexNoise.noise(x * 0.05f, z * 0.1f) * 8f + 0.5f;
            float offsetY = PerlinSimplexNoise.noise(z * 0.05f, x * 0.1f) * 8f + 0.5f;
            float depthNoisePointer = 0f;
            // With columnDepthFactor fixed at 10 this is min(1, 1.2) = 1, so each step moves
            // exactly one ore layer deeper.
            float depthFactor = Math.Min(1f, (columnDepthFactor + 2f) / 10f);
            // Masking with & 63 wraps the shifted position into the 64-wide ore layer.
            int noisePointerX = (x + (int)offsetDepth) & 63;
            int noisePointerZ = (z + (int)offsetY) & 63;


            while (h > 8)
            {
                int oreDepth = Math.Min(9, (int)depthNoisePointer);
                byte oreType = _oreMap.OreLayers[oreDepth][noisePointerZ * 64 + noisePointerX];

                if (oreType != 0)
                {
                    float pocketNoise = PerlinSimplexNoise.noise(x * z * 0.05f, z * depthFactor * 0.5f);
                    float pocketFactor = pocketNoise * 5.0f;
                    int oreCount = (int)(1 + (PerlinSimplexNoise.noise(x * depthFactor * 0.5f, x * z * 0.05f) * 2.0f));
                    // The run starts pocketFactor layers below the current step, or above it when
                    // the pocket noise is negative.
                    int Y = h - (int)pocketFactor;
                    // The walk goes down one layer per pass and makes at most oreCount passes. The
                    // test v_pointer > 255 stops it before layer 0, so the bedrock layer is never
                    // replaced. Empty (0) voxels are left alone but still use up a pass.
                    for (
                        int v_pointer = (int)(z & 15) * 16 + (int)(x & 15) + Y * 256;
                        oreCount != 0 && v_pointer > 255;
                        v_pointer -= 256)
                    {
                        if (v_data[v_pointer] != 0)
                        {
                            // A light-emitting ore is also registered at (x, Y, z). Y moves down
                            // with v_pointer, so the light's layer matches the voxel written.
                            if (VET_TerrainSystem._voxelCodex.IsLight[oreType])
                            {
                                Prilerel.Primitive.VoxLight vl = new Prilerel.Primitive.VoxLight()
                                {
                                    Color = new Vector3b(VET_TerrainSystem._voxelCodex.LightColor[oreType]),
                                    Position = new Vector3i(x, Y, z),
                                    VoxType = oreType
                                };
                                vlock.SetLightSource(vl);
                            }
                            v_data[v_pointer] = oreType;
                        }
                        oreCount -= 1;
                        Y -= 1;
                    }
                }
                depthNoisePointer += depthFactor;
                h -= 8;
            }
        }

        /// <summary>
        /// For each of the 256 columns, decides from warped cell noise whether the column lies in a
        /// cave. It scores how centred the column sits on the cave ridge and turns that score into
        /// a vertical span around a noise-driven floor, which it clears. It may then set crystals
        /// into the ceiling or floor. x and y are the chunk's world origin in X and Z, wrapped
        /// every 16000 chunks, and yPos runs along Z. i is the column index yPos*16 + xPos and must
        /// advance on every path.
        /// </summary>
        protected void CarveCave(VLockData vlock, float baseHeight, float maxHeight, int caveSeed, float caveFreq, int in_radius, float height, VoxelType light1, VoxelType light2, bool pinch)
        {
            byte[] v_data = vlock.VoxelData;
            float x, y;

            x = (vlock.VLockX % 16000) * 16;
            y = (vlock.VLockZ % 16000) * 16;

            float heightRange = maxHeight - baseHeight;
            float topHeightReduction = height * 0.8f;
            float radius;
            float o;
            int i = 0;

            for (float yPos = 0; yPos < 16; yPos++)
            {
                for (float xPos = 0; xPos < 16; xPos++)
                {
                    float noise1 = PerlinSimplexNoise.noise((x + xPos) * 0.01f, (y + yPos) * 0.01f);
                    float noise2 = PerlinSimplexNoise.noise((y + yPos) * 0.02f, (x + xPos) * 0.02f);


                    // Pinch mode scales in_radius by 0.75*(noise1 + noise2), first capped at twice
                    // the companion value o, so the probe distance changes from column to column.
                    if (pinch)
                    {
                        radius = (noise1 + noise2) * 0.75f;
                        o = ((1f - noise2) + noise1) * 0.75f - 0.1f;
                        radius = Math.Min(radius, o * 2f);
                        o = Math.Min(o, radius * 2.0f);

                        radius *= in_radius;
                    }
                    else
                    {
                        radius = in_radius;
                        o = 1.0f;
                    }

                    // This is a domain warp. Each 0.1 that noise1 falls below 0.5 shifts the
                    // lookup 5 voxels in X, and each 0.1 for noise2 shifts it 2.5 in Z. The same
                    // offsets decide crystal placement below.
                    float caveOffsetX = (0.5f - noise1) * 50.0f;
                    float caveOffsetZ = (0.5f - noise2) * 25.0f;


                    

                    float cStandard = CellNoise.CellNoise2DFuncCaveFast2(((x + (float)xPos) + caveOffsetX) * caveFreq, ((y + (float)yPos) + caveOffsetZ) * caveFreq, caveSeed);
                    // A cell value under 1.5 means solid rock. i is advanced before continue so
                    // later columns still address their own voxels.
                    if (cStandard < 1.5f) 
                    {
                        i++;
                        continue;
                    }

                    //CaveFloor
                    float MaxDepthNoise = PerlinSimplexNoise.noise((y + (float)yPos) * 0.005f, (x + (float)xPos) * 0.005f) * heightRange;


                    
                    // Eight probes at distance radius around the warped point, on the axes and
                    // diagonals, are compared with the centre value below.
                    float cMinusY = CellNoise.CellNoise2DFuncCaveFast2(((x + (float)xPos) + caveOffsetX) * caveFreq, ((y + (float)yPos) - radius + caveOffsetZ) * caveFreq, caveSeed);
                    float cAddY = CellNoise.CellNoise2DFuncCaveFast2(((x + (float)xPos) + caveOffsetX) * caveFreq, ((y + (float)yPos) + radius + caveOffsetZ) * caveFreq, caveSeed);
                    float cMinusX = CellNoise.CellNoise2DFuncCaveFast2(((x + (float)xPos) - radius + caveOffsetX) * caveFreq, ((y + (float)yPos) + caveOffsetZ) * caveFreq, caveSeed);
                    float cAddX = CellNoise.CellNoise2DFuncCaveFast2(((x + (float)xPos) + radius + caveOffsetX) * caveFreq, ((y + (float)yPos) + caveOffsetZ) * caveFreq, caveSeed);
                    float cAddXMinusY = CellNoise.CellNoise2DFuncCaveFast2(((x + (float)xPos) + radius + caveOffsetX) * caveFreq, ((y + (float)yPos) - radius + caveOffsetZ) * caveFreq, caveSeed);
                    float cMinusXMinusY = CellNoise.CellNoise2DFuncCaveFast2(((x + (float)xPos) - radius + caveOffsetX) * caveFreq, ((y + (float)yPos) - radius + caveOffsetZ) * caveFreq, caveSeed);
                    float cAddXAddY = CellNoise.CellNoise2DFuncCaveFast2(((x + (float)xPos) + radius + caveOffsetX) * caveFreq, ((y + (float)yPos) + radius + caveOffsetZ) * caveFreq, caveSeed);
                    float cMinusXAddY = CellNoise.CellNoise2DFuncCaveFast2(((x + (float)xPos) - radius + caveOffsetX) * caveFreq, ((y + (float)yPos) + radius + caveOffsetZ) * caveFreq, caveSeed);



                   

                    // Each difference is positive where the centre value exceeds that probe.
                    float blendAmountMinusY = cStandard - cMinusY;
                    float blendAmountAddY = cStandard - cAddY;
                    float blendAmountMinusX = cStandard - cMinusX;
                    float blendAmountAddX = cStandard - cAddX;
                    float blendAmountMinusXMinusY = cStandard - cMinusXMinusY;
                    float blendAmountAddXMinusY = cStandard - cAddXMinusY;
                    float blendAmountMinusXAddY = cStandard - cMinusXAddY;
                    float blendAmountAddXAddY = cStandard - cAddXAddY;
                    float depthNoise = 0.0f;

                    // For each pair, if the centre is at least as high as both probes, the pair
                    // score is the smaller difference over the larger. The score lies in 0..1 and
                    // is 1 when both sides fall off equally; otherwise it is 0. Example:
                    // differences 0.2 and 0.4 score 0.5. The pairs are MinusY/AddY, MinusX/AddX,
                    // MinusXMinusY/AddXMinusY and AddXAddY/MinusXAddY.
                    if (blendAmountMinusY >= 0 && blendAmountAddY >= 0)
                    {
                        if (blendAmountMinusY > blendAmountAddY)
                        {
                            blendAmountMinusY = blendAmountAddY / blendAmountMinusY;
                        }
                        else
                        {
                            blendAmountMinusY = blendAmountMinusY / blendAmountAddY;
                        }
                    }
                    else { blendAmountMinusY = 0f; }

                    if (blendAmountMinusX >= 0 && blendAmountAddX >= 0)
                    {
                        if (blendAmountMinusX > blendAmountAddX)
                        {
                            blendAmountMinusX = blendAmountAddX / blendAmountMinusX;
                        }
                        else
                        {
                            blendAmountMinusX = blendAmountMinusX / blendAmountAddX;
                        }
                    }
                    else { blendAmountMinusX = 0f; }

                    if (blendAmountMinusXMinusY >= 0 && blendAmountAddXMinusY >= 0)
                    {
                        if (blendAmountMinusXMinusY > blendAmountAddXMinusY)
                        {
                            blendAmountMinusXMinusY = blendAmountAddXMinusY / blendAmountMinusXMinusY;
                        }
                        else
                        {
                            blendAmountMinusXMinusY = blendAmountMinusXMinusY / blendAmountAddXMinusY;
                        }
                    }
                    else { blendAmountMinusXMinusY = 0f; }
                    if (blendAmountAddXAddY >= 0 && blendAmountMinusXAddY >= 0)
                    {
                        if (blendAmountAddXAddY > blendAmountMinusXAddY)
                        {
                            blendAmountAddXAddY = blendAmountMinusXAddY / blendAmountAddXAddY;
                        }
                        else
                        {
                            blendAmountAddXAddY = blendAmountAddXAddY / blendAmountMinusXAddY;
                        }
                    }
                    else { blendAmountAddXAddY = 0f; }



                    // The best pair score drives the depth; a score of 0 means no pair brackets
                    // the centre, and the column is left alone.
                    depthNoise = Math.Max(Math.Max(blendAmountMinusY, blendAmountMinusX), Math.Max(blendAmountAddXAddY, blendAmountMinusXMinusY));

                    if (depthNoise > 0)
                    {
                        // A score s is eased to (1 - (1 - s)²) * height. So s = 1 gives height,
                        // and s = 0.5 gives 0.75 * height, which is 4.5 for height 6.
                        depthNoise = 1.0f - depthNoise;
                        depthNoise = depthNoise * depthNoise;
                        depthNoise = (1f - depthNoise) * height;


                        // Example: baseHeight 40 plus MaxDepthNoise 10 gives floor 50. A depth of
                        // 4.5 gives lower = 50 - (int)min(5.0, 4.8) = 46 and upper = 50 + 5 = 55,
                        // so layers 46..55 become NONE. The downward reach is capped at 0.8 *
                        // height and never goes below layer 1.
                        int floor_height = (int)(baseHeight + MaxDepthNoise);
                        int cavernYLower = Math.Max(1, floor_height - (int)Math.Min((depthNoise + 0.5f), topHeightReduction));
                        int cavernYUpper = floor_height + (int)(depthNoise + 0.5f);
                        int vPosition = i + cavernYLower * 256;
                        for (int VertLifePosition = cavernYLower; VertLifePosition <= cavernYUpper; VertLifePosition++)
                        {
                            // A light voxel is unregistered by world position before it is erased,
                            // so the vlock does not keep a light for a voxel that is now NONE.
                            if (VET_TerrainSystem._voxelCodex.IsLight[vlock.VoxelData[vPosition]])
                            {
                                vlock.RemoveLightSource(new Vector3i((int)(vlock.VLockX * 16 + xPos), VertLifePosition, (int)(vlock.VLockZ * 16 + yPos)));
                            }
                            v_data[vPosition] = (byte)VoxelType.NONE;
                            vPosition += 256;
                        }

                        // Crystals go in only where the X warp lies strictly within ±5 and light1
                        // is not NONE. After the carve loop vPosition already points one layer
                        // above cavernYUpper, so light1 grows upward from the ceiling. When the Z
                        // warp is negative, light2 is used instead, starting at cavernYLower - 1
                        // and going down into the floor.
                        if (caveOffsetX < 5 && caveOffsetX > -5 && (byte)light1 != (byte)VoxelType.NONE)
                        {
                            VoxelType lightType = light1;
                            int northSouthOffset = 256;
                            if (caveOffsetZ < 0)
                            {
                                lightType = light2;
                                vPosition = i + (cavernYLower - 1) * 256;
                                northSouthOffset = -256;
                            }
                            // The crater value sets the number of tries, stepping by 0.04 up to
                            // 0.08. A start of 0 gives two tries, 0.05 gives one, and 0.08 or more
                            // gives none. The walk also stops at layer 0. Only solid, non-light
                            // voxels are converted, and their light is registered at chunk-local
                            // (xPos, layer, yPos), unlike the world position used for removal.
                            for (float c = CellNoise.CellNoise2DFuncCraterFast2(((y + (float)yPos)) * 0.05f, ((x + (float)xPos)) * (0.05f), 12); c < 0.08f && vPosition > 255; c += 0.04f)
                            {
                                byte facing = v_data[vPosition];
                                if (facing != 0)
                                {
                                    if (!VET_TerrainSystem._voxelCodex.IsLight[vlock.VoxelData[vPosition]])
                                    {
                                        v_data[vPosition] = (byte)lightType;
                                        VoxLight cv = new VoxLight();
                                        VoxLight.GetVoxLight(lightType, ref cv, new Vector3i((int)xPos, vPosition / 256, (int)(yPos)));
                                        vlock.SetLightSource_PreWorldCoord(cv);
                                    }
                                }
                                vPosition += northSouthOffset;
                            }
                        }
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Carves like CarveCave but without pinch, with a fixed integer probe radius and with no
        /// 0.8 * height cap on the downward span. The cave is faded by a height value interpolated
        /// from the four corner values ul, ur, ll, lr across the chunk. Crystal placement follows
        /// CarveCave's rules.
        /// </summary>
        protected void CarveCave_Blended(VLockData vlock, float baseHeight, float maxHeight, int caveSeed, float caveFreq, int radius, float height, VoxelType light1, VoxelType light2, float ul, float ur, float ll, float lr)
        {
            byte[] v_data = vlock.VoxelData;
            float x = (vlock.VLockX % 16000) * 16;
            float y = (vlock.VLockZ % 16000) * 16;

            float heightRange = maxHeight - baseHeight;

            int i = 0;
            for (float yPos = 0; yPos < 16; yPos++)
            {
                for (float xPos = 0; xPos < 16; xPos++)
                {
                    // This is a bilinear blend with 0.0625 = 1/16, first along X on both edges and
                    // then along Z. Example: ul 0, ur 1, ll 0, lr 1 give 0.5 at xPos 8 for every
                    // yPos.
                    float blendedHeight = ul + (((ur - ul) * xPos) * 0.0625f);
                    float blendedHeight2 = ll + (((lr - ll) * xPos) * 0.0625f);
                    float blendedHeight3 = blendedHeight + (((blendedHeight2 - blendedHeight) * yPos) * 0.0625f);



                    // noise1 and noise2 become the same ±50 and ±25 warp offsets that CarveCave
                    // computes as caveOffsetX and caveOffsetZ.
                    float noise1 = 0.5f - PerlinSimplexNoise.noise((x + xPos) * 0.01f, (y + yPos) * 0.01f);
                    noise1 *= 50.0f;
                    float noise2 = 0.5f - PerlinSimplexNoise.noise((y + yPos) * 0.02f, (x + xPos) * 0.02f);
                    noise2 *= 25.0f;

                    float caveOffsetX = noise1;
                    float caveOffsetZ = noise2;

                    float cMap = CellNoise.CellNoise2DFuncCaveFast2(((x + (float)xPos) + caveOffsetX) * caveFreq, ((y + (float)yPos) + caveOffsetZ) * caveFreq, caveSeed);

                    if (cMap < 1.5f)
                    {
                        i++;
                        continue;
                    }

                    //CaveFloor
                    float MaxDepthNoise = PerlinSimplexNoise.noise((y + (float)yPos) * 0.005f, (x + (float)xPos) * 0.005f) * heightRange;
              

                    float cMinusY = CellNoise.CellNoise2DFuncCaveFast2(((x + (float)xPos) + caveOffsetX) * caveFreq, ((y + (float)yPos) - radius + caveOffsetZ) * caveFreq, caveSeed);
                    float cAddY = CellNoise.CellNoise2DFuncCaveFast2(((x + (float)xPos) + caveOffsetX) * caveFreq, ((y + (float)yPos) + radius + caveOffsetZ) * caveFreq, caveSeed);
                    float cMinusX = CellNoise.CellNoise2DFuncCaveFast2(((x + (float)xPos) - radius + caveOffsetX) * caveFreq, ((y + (float)yPos) + caveOffsetZ) * caveFreq, caveSeed);
                    float cAddX = CellNoise.CellNoise2DFuncCaveFast2(((x + (float)xPos) + radius + caveOffsetX) * caveFreq, ((y + (float)yPos) + caveOffsetZ) * caveFreq, caveSeed);
                    float cAddXMinusY = CellNoise.CellNoise2DFuncCaveFast2(((x + (float)xPos) + radius + caveOffsetX) * caveFreq, ((y + (float)yPos) - radius + caveOffsetZ) * caveFreq, caveSeed);
                    float cMinusXMinusY = CellNoise.CellNoise2DFuncCaveFast2(((x + (float)xPos) - radius + caveOffsetX) * caveFreq, ((y + (float)yPos) - radius + caveOffsetZ) * caveFreq, caveSeed);
                    float cAddXAddY = CellNoise.CellNoise2DFuncCaveFast2(((x + (float)xPos) + radius + caveOffsetX) * caveFreq, ((y + (float)yPos) + radius + caveOffsetZ) * caveFreq, caveSeed);
                    float cMinusXAddY = CellNoise.CellNoise2DFuncCaveFast2(((x + (float)xPos) - radius + caveOffsetX) * caveFreq, ((y + (float)yPos) + radius + caveOffsetZ) * caveFreq, caveSeed);

                    float blendAmountMinusY = cMap - cMinusY;
                    float blendAmountAddY = cMap - cAddY;
                    float blendAmountMinusX = cMap - cMinusX;
                    float blendAmountAddX = cMap - cAddX;
                    float blendAmountMinusXMinusY = cMap - cMinusXMinusY;
                    float blendAmountAddXMinusY = cMap - cAddXMinusY;
                    float blendAmountMinusXAddY = cMap - cMinusXAddY;
                    float blendAmountAddXAddY = cMap - cAddXAddY;
                    float depthNoise = 0.0f;

                    if (blendAmountMinusY >= 0 && blendAmountAddY >= 0)
                    {
                        if (blendAmountMinusY > blendAmountAddY)
                        {
                            blendAmountMinusY = blendAmountAddY / blendAmountMinusY;
                        }
                        else
                        {
                            blendAmountMinusY = blendAmountMinusY / blendAmountAddY;
                        }
                    }
                    else 
                    { 
                        blendAmountMinusY = 0f; 
                    }

                    if (blendAmountMinusX >= 0 && blendAmountAddX >= 0)
                    {
                        if (blendAmountMinusX > blendAmountAddX)
                        {
                            blendAmountMinusX = blendAmountAddX / blendAmountMinusX;
                        }
                        else
                        {
                            blendAmountMinusX = blendAmountMinusX / blendAmountAddX;
                        }
                    }
                    else 
                    { 
                        blendAmountMinusX = 0f; 
                    }

                    if (blendAmountAddXAddY >= 0 && blendAmountMinusXAddY >= 0)
                    {
                        if (blendAmountAddXAddY > blendAmountMinusXAddY)
                        {
                            blendAmountAddXAddY = blendAmountMinusXAddY / blendAmountAddXAddY;
                        }
                        else
                        {
                            blendAmountAddXAddY = blendAmountAddXAddY / blendAmountMinusXAddY;
                        }
                    }
                    else 
                    { 
                        blendAmountAddXAddY = 0f; 
                    }

                    if (blendAmountMinusXMinusY >= 0 && blendAmountAddXMinusY >= 0)
                    {
                        if (blendAmountMinusXMinusY > blendAmountAddXMinusY)
                        {
                            blendAmountMinusXMinusY = blendAmountAddXMinusY / blendAmountMinusXMinusY;
                        }
                        else
                        {
                            blendAmountMinusXMinusY = blendAmountMinusXMinusY / blendAmountAddXMinusY;
                        }
                    }
                    else 
                    { 
                        blendAmountMinusXMinusY = 0f; 
                    }


                    // Pair scores are at most 1, so subtracting twice the blended height removes
                    // the cave wherever the blend is 0.5 or more. Example: best score 0.9 with
                    // blend 0.2 leaves 0.5, which eases to 0.75 * height.
                    depthNoise = Math.Max(Math.Max(blendAmountMinusY, blendAmountMinusX), Math.Max(blendAmountAddXAddY, blendAmountMinusXMinusY));
                    depthNoise -= blendedHeight3 * 2;
                    if (depthNoise > 0)
                    {
                        depthNoise = 1.0f - depthNoise;
                        depthNoise *= depthNoise;
                        depthNoise = (1f - depthNoise) * height;

                        // Unlike CarveCave, the span is symmetric and truncated: floor 50 with
                        // depth 4.5 clears layers 46..54.
                        int floor_height = (int)(baseHeight + MaxDepthNoise);
                        int cavernYLower = Math.Max(1, floor_height - (int)(depthNoise));
                        int cavernYUpper = floor_height + (int)(depthNoise);
                        int vPosition = i + cavernYLower * 256;
                        for (int VertLifePosition = cavernYLower; VertLifePosition <= cavernYUpper; VertLifePosition++)
                        {
                            if (VET_TerrainSystem._voxelCodex.IsLight[vlock.VoxelData[vPosition]])
                            {
                                vlock.RemoveLightSource(new Vector3i((int)(vlock.VLockX * 16 + xPos), VertLifePosition, (int)(vlock.VLockZ * 16 + yPos)));
                            }
                            v_data[vPosition] = (byte)VoxelType.NONE;
                            vPosition += 256;
                        }

                        if (caveOffsetX < 5 && caveOffsetX > -5 && (byte)light1 != (byte)VoxelType.NONE)
                        {
                            VoxelType lightType = light1;
                            int northSouthOffset = 256;
                            if (caveOffsetZ < 0)
                            {
                                lightType = light2;
                                vPosition = i + (cavernYLower - 1) * 256;
                                northSouthOffset = -256;
                            }
                            for (float c = CellNoise.CellNoise2DFuncCraterFast2(((y + (float)yPos)) * 0.05f, ((x + (float)xPos)) * (0.05f), 12); c < 0.08f && vPosition > 255; c += 0.04f)
                            {
                                byte facing = v_data[vPosition];
                                if (facing != 0)
                                {
                                    if (!VET_TerrainSystem._voxelCodex.IsLight[vlock.VoxelData[vPosition]])
                                    {
                                        v_data[vPosition] = (byte)lightType;
                                        VoxLight cv = new VoxLight();
                                        VoxLight.GetVoxLight(lightType, ref cv, new Vector3i((int)xPos, vPosition / 256, (int)(yPos)));
                                        vlock.SetLightSource_PreWorldCoord(cv);
                                    }
                                }
                                vPosition += northSouthOffset;
                            }
                        }
                    }
                    i++;
                }
            }

        }
        /// <summary>
        /// Runs the cave test for one world column, using its X and Z as given. It returns true if
        /// the column is a cave and puts the bottom layer of the opening in caveFloorHeight, which
        /// stays 0 otherwise. Here the diagonal pairs are true opposites, the maximum covers the
        /// MinusY, MinusX, MinusXMinusY and AddXMinusY scores, the easing cubes, and the result is
        /// scaled by o, which must be positive.
        /// </summary>
        protected bool CaveFloor(Vector3i worldPosition, float baseHeight, float maxHeight, int caveSeed, float caveFreq, int in_radius, float height, bool pinch, out int caveFloorHeight)
        {
            caveFloorHeight = 0;
            int x = worldPosition.X;
            int y = worldPosition.Z;
            float heightRange = maxHeight - baseHeight;
            float topHeightReduction = height * 0.8f;
            float radius;
            float o;


            float noise1 = PerlinSimplexNoise.noise(x * 0.01f, y * 0.01f);
            float noise2 = PerlinSimplexNoise.noise(y * 0.02f, x * 0.02f);
        
            if(pinch)
            {
                radius = (noise1 + noise2) * 0.75f;
                o = ((1f - noise2) + noise1) * 0.75f - 0.1f;
                radius = Math.Min(radius, o * 2f);
                o = Math.Min(o, radius * 2.0f);
                radius *= in_radius;
            }
            else
            {
                radius = in_radius;
                o = 1.0f;
            }

            float caveOffsetX = (0.5f - noise1) * 50.0f;
            float caveOffsetZ = (0.5f - noise2) * 25.0f;

            float cStandard = CellNoise.CellNoise2DFuncCaveFast2((x + caveOffsetX) * caveFreq, (y + caveOffsetZ) * caveFreq, caveSeed);
            // A solid column returns false with caveFloorHeight left at 0.
            if (cStandard < 1.5f) 
            {
                
                return false;
            }

            //CaveFloor
            float MaxDepthNoise = PerlinSimplexNoise.noise(y * 0.005f, x * 0.005f) * heightRange;

            float cMinusY = CellNoise.CellNoise2DFuncCaveFast2((x + caveOffsetX) * caveFreq, (y - radius + caveOffsetZ) * caveFreq, caveSeed);
            float cAddY = CellNoise.CellNoise2DFuncCaveFast2((x + caveOffsetX) * caveFreq, (y + radius + caveOffsetZ) * caveFreq, caveSeed);
            float cMinusX = CellNoise.CellNoise2DFuncCaveFast2((x - radius + caveOffsetX) * caveFreq, (y + caveOffsetZ) * caveFreq, caveSeed);
            float cAddX = CellNoise.CellNoise2DFuncCaveFast2((x + radius + caveOffsetX) * caveFreq, (y + caveOffsetZ) * caveFreq, caveSeed);
            float cAddXMinusY = CellNoise.CellNoise2DFuncCaveFast2((x + radius + caveOffsetX) * caveFreq, (y - radius + caveOffsetZ) * caveFreq, caveSeed);
            float cMinusXMinusY = CellNoise.CellNoise2DFuncCaveFast2((x - radius + caveOffsetX) * caveFreq, (y - radius + caveOffsetZ) * caveFreq, caveSeed);
            float cAddXAddY = CellNoise.CellNoise2DFuncCaveFast2((x + radius + caveOffsetX) * caveFreq, (y + radius + caveOffsetZ) * caveFreq, caveSeed);
            float cMinusXAddY = CellNoise.CellNoise2DFuncCaveFast2((x - radius + caveOffsetX) * caveFreq, (y + radius + caveOffsetZ) * caveFreq, caveSeed);

            

            float blendAmountMinusY = cStandard - cMinusY;
            float blendAmountAddY = cStandard - cAddY;
            float blendAmountMinusX = cStandard - cMinusX;
            float blendAmountAddX = cStandard - cAddX;
            float blendAmountMinusXMinusY = cStandard - cMinusXMinusY;
            float blendAmountAddXMinusY = cStandard - cAddXMinusY;
            float blendAmountMinusXAddY = cStandard - cMinusXAddY;
            float blendAmountAddXAddY = cStandard - cAddXAddY;
            float depthNoise = 0.0f;

            if (blendAmountMinusY >= 0 && blendAmountAddY >= 0)
            {
                if (blendAmountMinusY > blendAmountAddY)
                {
                    blendAmountMinusY = blendAmountAddY / blendAmountMinusY;
                }
                else
                {
                    blendAmountMinusY = blendAmountMinusY / blendAmountAddY;
                }
            }
            else { blendAmountMinusY = 0f; }

            if (blendAmountMinusX >= 0 && blendAmountAddX >= 0)
            {
                if (blendAmountMinusX > blendAmountAddX)
                {
                    blendAmountMinusX = blendAmountAddX / blendAmountMinusX;
                }
                else
                {
                    blendAmountMinusX = blendAmountMinusX / blendAmountAddX;
                }
            }
            else { blendAmountMinusX = 0f; }

            if (blendAmountAddXMinusY >= 0 && blendAmountMinusXAddY >= 0)
            {
                if (blendAmountAddXMinusY > blendAmountMinusXAddY)
                {
                    blendAmountAddXMinusY = blendAmountMinusXAddY / blendAmountAddXMinusY;
                }
                else
                {
                    blendAmountAddXMinusY = blendAmountAddXMinusY / blendAmountMinusXAddY;
                }
            }
            else { blendAmountAddXMinusY = 0f; }

            if (blendAmountMinusXMinusY >= 0 && blendAmountAddXAddY >= 0)
            {
                if (blendAmountMinusXMinusY > blendAmountAddXAddY)
                {
                    blendAmountMinusXMinusY = blendAmountAddXAddY / blendAmountMinusXMinusY;
                }
                else
                {
                    blendAmountMinusXMinusY = blendAmountMinusXMinusY / blendAmountAddXAddY;
                }
            }
            else { blendAmountMinusXMinusY = 0f; }


            depthNoise = Math.Max(Math.Max(blendAmountMinusY, blendAmountMinusX), Math.Max(blendAmountMinusXMinusY, blendAmountAddXMinusY));

            if (depthNoise > 0 && o > 0)
            {
                depthNoise = 1.0f - depthNoise;
                // A score s becomes (1 - (1 - s)³) * height * o. For s = 0.5, height 6 and o 1
                // that is 5.25, so floor 50 yields 50 - (int)min(5.75, 4.8) = 46.
                depthNoise = depthNoise * depthNoise * depthNoise;
                depthNoise = (1f - depthNoise) * height * o;

                int floor_height = (int)(baseHeight + MaxDepthNoise);
                caveFloorHeight = Math.Max(1, floor_height - (int)Math.Min((depthNoise + 0.5f), topHeightReduction));
                
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Runs the pocket pass for the shallow set, then the deep set, appending to the same list.
        /// A chunk therefore adds at most two spawn points.
        /// </summary>
        public virtual void GenerateCaveMobSpawn(VLockData vlock, List <Vector3i> mobSpawnPoints)
        {
            GenerateCaveMobSpawn(vlock, mobSpawnPoints, 
                Cave_baseHeight, Cave_maxHeight, Cave_Seed, 
                Cave_Freq, Cave_radius, Cave_height, Cave_pinch);
            GenerateCaveMobSpawn(vlock, mobSpawnPoints,
                CaveDeep_baseHeight, CaveDeep_maxHeight, CaveDeep_Seed,
                CaveDeep_Freq, CaveDeep_radius, CaveDeep_height, CaveDeep_pinch);

        }
        /// <summary>
        /// Generates pockets on cave floors, these can then be skinned to look deeper than they actually are.
        /// </summary>
        protected virtual void GenerateCaveMobSpawn(VLockData vlock, List<Vector3i> mobSpawnPoints,
            float baseHeight, float maxHeight, int seed, float freq, 
            int radius, float height, bool pinch)
        {
            // Tests the chunk's centre column (local 8, 8). If it is a cave with a floor at layer
            // 8 or higher, a corridor is cut from the centre toward one edge at that floor.
            // Otherwise one neighbor's centre is tested. If the neighbor is a cave, a nest pocket
            // is hollowed here at the neighbor's floor height, a corridor is opened toward it and
            // a spawn point is added.
            int vlockX = vlock.VLockX;
            int vlockZ = vlock.VLockZ;
            Vector3i compareToWorldCoord = new Vector3i(vlock.VLockX * 16 + 8, 0, vlock.VLockZ * 16 + 8);
            int cavefloor = 0;

            if (this.CaveFloor(compareToWorldCoord, baseHeight, maxHeight, seed, freq, radius, height, pinch, out cavefloor)) // is-cave
            {
                if (cavefloor < 8)
                {
                    return;
                }
                // flip is 0..3: odd X adds 1 and odd Z adds 2. A cave chunk opens toward the
                // neighbor whose flip makes it look back. Flip 0 opens north (toward local z 0) to
                // a flip-2 chunk that checks +Z. Flip 1 opens east to a flip-0 chunk that checks
                // -X, flip 2 opens west to a flip-3 chunk that checks +X, and flip 3 opens south
                // to a flip-1 chunk that checks -Z. Both chunks use the cave chunk's CaveFloor
                // result, so the corridors meet at the same height.
                int flip = (vlockX & 1) + (vlockZ & 1) * 2;
                Vector3i wsc = new Vector3i(vlock.VLockX * 16, 0, vlock.VLockZ * 16);


                switch (flip)
                {
                    case 0: 
                        wsc.Z -= 16;
                        break;
                    case 1: 
                        wsc.X += 16;
                        break;
                    case 2: 
                        wsc.X -= 16;
                        break;
                    case 3: 
                        wsc.Z += 16;
                        break;
                }

                switch (flip)
                {
                    case 0:
                        this.CarveOpeningNorth(vlock, cavefloor); 
                        break;
                    case 1:
                        this.CarveOpeningEast(vlock, cavefloor);
                        break;
                    case 2:
                        this.CarveOpeningWest(vlock, cavefloor);
                        break;
                    case 3:
                        this.CarveOpeningSouth(vlock, cavefloor);
                        break;
                    default: break;
                }
            }
            else
            {
            
                // wsc becomes the centre column of the neighbor that, through its own flip, would
                // carve a corridor toward this chunk.
                Vector3i wsc = compareToWorldCoord;
                int flip = (vlockX & 1) + (vlockZ & 1) * 2;
                switch (flip)
                {
                    case 0:
                        wsc.X -= 16; 
                        break;
                    case 1:
                        wsc.Z -= 16; 
                        break;
                    case 2:
                        wsc.Z += 16; 
                        break;
                    case 3:
                        wsc.X += 16; 
                        break;
                    default: break;
                }

                if (this.CaveFloor(wsc, baseHeight, maxHeight, seed, freq, radius, height, pinch, out cavefloor) && cavefloor >= 8)
                {
                    byte[] v_data2 = vlock.VoxelData;

                    // filter masses
                    int adjust32 = ((cavefloor + 8) * 256);
                    // Counts NONE voxels in the 8 layers from cavefloor upward (2048 voxels). More
                    // than 512, a quarter of them, means the space is largely empty already, and
                    // no pocket is made.
                    int air32 = 0;
                    for (int zk = cavefloor * 256; zk < adjust32; zk++)
                    {
                        if (vlock.VoxelData[zk] == (byte)VoxelType.NONE)
                        {
                            air32++;
                        }
                    }
                    if (air32 > 512)
                    {
                        return;
                    }

                    // The pocket comes first because its nest shell overwrites whatever it covers.
                    // The corridor is carved afterward so it cuts through that shell.
                    GeneratePocket(vlock, cavefloor);

                    switch (flip)
                    {
                        case 0:
                            this.CarveOpeningWest(vlock, cavefloor);
                            break;
                        case 1:
                            this.CarveOpeningNorth(vlock, cavefloor);
                            break;
                        case 2:
                            this.CarveOpeningSouth(vlock, cavefloor);
                            break;
                        case 3:
                            this.CarveOpeningEast(vlock, cavefloor);
                            break;
                    }
                    // Index 136 is column (8, 8). The walk drops through empty layers and stops on
                    // the first non-zero voxel, which gets the eggs. The spawn point keeps the
                    // world centre X and Z and takes that layer as Y.
                    int voxelPointer = 136 + cavefloor * 256; // (8,8)
                    for (; v_data2[voxelPointer] == 0; voxelPointer -= 256)
                    {
                        cavefloor--;
                    }
                    XenoStructure.SetVoxel(vlock, 8, cavefloor, 8, (byte)VoxelType.VENATOR_EGGS); 
                    compareToWorldCoord.Y = cavefloor;
                    mobSpawnPoints.Add(compareToWorldCoord);
                }
            }
        }


        /// <summary>
        /// Cuts a corridor two layers high (cavefloor and cavefloor + 1) along z 8 from x 8 to x
        /// 15, the +X edge, and widens it at z 7 and z 9 by noise. A sample below 0.5 clears only
        /// the floor layer, 0.5 up to 0.75 clears both layers, and 0.75 or more leaves the side.
        /// Each sample is added to one noise input and subtracted from the other, so the side
        /// pattern changes along the corridor. Cleared voxels are written as 0.
        /// </summary>
        protected void CarveOpeningEast(VLockData vlock, int cavefloor)
        {
            float n_1 = vlock.VLockX * 0.15f;
            float n_02 = vlock.VLockZ * 0.25f;
       
            for (int i = 8; i <= 15; i++)
            {
                XenoStructure.SetVoxel(vlock, i, cavefloor, 8, 0);
                XenoStructure.SetVoxel(vlock, i, cavefloor + 1, 8, 0);
                float n = PerlinSimplexNoise.noise(n_1, n_02);
                if (n < 0.5f)
                {
                    XenoStructure.SetVoxel(vlock, i, cavefloor, 7, 0);
                }
                else if (n < 0.75f)
                {
                    XenoStructure.SetVoxel(vlock, i, cavefloor, 7, 0);
                    XenoStructure.SetVoxel(vlock, i, cavefloor + 1, 7, 0);
                }
                n_1 += n;
                n_02 -= n;
                n = PerlinSimplexNoise.noise(n_1, n_02);
                if (n < 0.5f)
                {
                    XenoStructure.SetVoxel(vlock, i, cavefloor, 9, 0);
                }
                else if (n < 0.75f)
                {
                    XenoStructure.SetVoxel(vlock, i, cavefloor, 9, 0);
                    XenoStructure.SetVoxel(vlock, i, cavefloor + 1, 9, 0);
                }
                n_1 += n;
                n_02 -= n;
            }
            return;
        }
        /// <summary>
        /// This is the same corridor as CarveOpeningEast, mirrored to x 0..7 so it runs to the -X
        /// edge.
        /// </summary>
        protected void CarveOpeningWest(VLockData vlock, int cavefloor)
        {
            float n_1 = vlock.VLockX * 0.15f;
            float n_02 = vlock.VLockZ * 0.25f;
            float n_015;
            for (int i = 0; i <= 7; i++)
            {
                XenoStructure.SetVoxel(vlock, i, cavefloor, 8, 0);
                XenoStructure.SetVoxel(vlock, i, cavefloor + 1, 8, 0);
                n_015 = PerlinSimplexNoise.noise(n_1, n_02);
                if (n_015 < 0.5f)
                {
                    XenoStructure.SetVoxel(vlock, i, cavefloor, 7, 0);
                }
                else if (n_015 < 0.75f)
                {
                    XenoStructure.SetVoxel(vlock, i, cavefloor, 7, 0);
                    XenoStructure.SetVoxel(vlock, i, cavefloor + 1, 7, 0);
                }
                n_1 += n_015;
                n_02 -= n_015;
                n_015 = PerlinSimplexNoise.noise(n_1, n_02);
                if (n_015 < 0.5f)
                {
                    XenoStructure.SetVoxel(vlock, i, cavefloor, 9, 0);
                }
                else if (n_015 < 0.75f)
                {
                    XenoStructure.SetVoxel(vlock, i, cavefloor, 9, 0);
                    XenoStructure.SetVoxel(vlock, i, cavefloor + 1, 9, 0);
                }
                n_1 += n_015;
                n_02 -= n_015;
            }
            return;
        }
        /// <summary>
        /// The same pattern runs on the Z axis: column x 8 from z 0 to z 7 (the -Z edge), widened
        /// at x 7 and x 9.
        /// </summary>
        protected void CarveOpeningNorth(VLockData vlock, int cavefloor)
        {
            float n_1 = vlock.VLockX * 0.15f;
            float n_02 = vlock.VLockZ * 0.25f;
            float n_014;
            for (int i = 0; i <= 7; i++)
            {
                XenoStructure.SetVoxel(vlock, 8, cavefloor, i, 0);
                XenoStructure.SetVoxel(vlock, 8, cavefloor + 1, i, 0);
                n_014 = PerlinSimplexNoise.noise(n_1, n_02);
                if (n_014 < 0.5f)
                {
                    XenoStructure.SetVoxel(vlock, 7, cavefloor, i, 0);
                }
                else if (n_014 < 0.75f)
                {
                    XenoStructure.SetVoxel(vlock, 7, cavefloor, i, 0);
                    XenoStructure.SetVoxel(vlock, 7, cavefloor + 1, i, 0);
                }
                n_1 += n_014;
                n_02 -= n_014;
                n_014 = PerlinSimplexNoise.noise(n_1, n_02);
                if (n_014 < 0.5f)
                {
                    XenoStructure.SetVoxel(vlock, 9, cavefloor, i, 0);
                }
                else if (n_014 < 0.75f)
                {
                    XenoStructure.SetVoxel(vlock, 9, cavefloor, i, 0);
                    XenoStructure.SetVoxel(vlock, 9, cavefloor + 1, i, 0);
                }
                n_1 += n_014;
                n_02 -= n_014;
            }
            return;
        }
        /// <summary>
        /// Works as CarveOpeningNorth does, but over z 8..15 so it reaches the +Z edge.
        /// </summary>
        protected void CarveOpeningSouth(VLockData vlock, int cavefloor)
        {
            float n_1 = vlock.VLockX * 0.15f;
            float n_02 = vlock.VLockZ * 0.25f;
            float n_014;
            for (int i = 8; i <= 15; i++)
            {
                XenoStructure.SetVoxel(vlock, 8, cavefloor, i, 0);
                XenoStructure.SetVoxel(vlock, 8, cavefloor + 1, i, 0);
                n_014 = PerlinSimplexNoise.noise(n_1, n_02);
                if (n_014 < 0.5f)
                {
                    XenoStructure.SetVoxel(vlock, 7, cavefloor, i, 0);
                }
                else if (n_014 < 0.75f)
                {
                    XenoStructure.SetVoxel(vlock, 7, cavefloor, i, 0);
                    XenoStructure.SetVoxel(vlock, 7, cavefloor + 1, i, 0);
                }
                n_1 += n_014;
                n_02 -= n_014;
                n_014 = PerlinSimplexNoise.noise(n_1, n_02);
                if (n_014 < 0.5f)
                {
                    XenoStructure.SetVoxel(vlock, 9, cavefloor, i, 0);
                }
                else if (n_014 < 0.75f)
                {
                    XenoStructure.SetVoxel(vlock, 9, cavefloor, i, 0);
                    XenoStructure.SetVoxel(vlock, 9, cavefloor + 1, i, 0);
                }
                n_1 += n_014;
                n_02 -= n_014;
            }
            return;
        }


        /// <summary>
        /// This scratch buffer for GeneratePocket's five centres belongs to the instance and is
        /// fully rewritten at the start of each call.
        /// </summary>
        private Vector3i[] seeds = new Vector3i[5];
        /// <summary>
        /// Hollows a cluster of five spheres of radius 2 on layer cavefloor. One is centred at
        /// column (8, 8) and four are shifted by chunk-seeded noise by up to 4 voxels in X and Z.
        /// The cluster is wrapped in a one-voxel VENATOR_NEST shell.
        /// </summary>
        protected void GeneratePocket(VLockData vlock, int cavefloor)
        {
            Vector3i origin = new Vector3i(8, cavefloor, 8);
            seeds[0] = origin;

            for (int i = 1; i < 5; i++)
            {
                float nX = PerlinSimplexNoise.noise((vlock.VLockX + i * 10) * 0.235f, (vlock.VLockZ - i * 10) * 0.875f);
                float nZ = PerlinSimplexNoise.noise((vlock.VLockZ + i * 10) * 0.678f, (vlock.VLockX - i * 10) * 0.432f);


                // Offset examples: noise 0.6 gives 1.6, truncated to 1; noise 0.9 gives 6.4,
                // clamped to 4; noise 0.2 gives -4.8, clamped to -4.
                float offsetX = (nX - 0.5f) * 16f;
                offsetX = Math.Min(4f, Math.Max(-4f, offsetX));
                float offsetZ = (nZ - 0.5f) * 16f;
                offsetZ = Math.Min(4f, Math.Max(-4f, offsetZ));
                seeds[i] = origin + new Vector3i((int)offsetX, 0, (int)offsetZ);
            }
            Vector3i wc = new Vector3i();

            // Scans 11 layers around cavefloor across the whole chunk; callers pass floors of 8 or
            // more, so the lowest layer scanned is 3. A squared distance to the nearest centre of
            // 4 or less (within 2) becomes 0, and 5 to 9 becomes nest, whatever the voxel held
            // before.
            for (wc.Y = cavefloor - 5; wc.Y <= cavefloor + 5; wc.Y++)
            {
                for (wc.Z = 0; wc.Z <= 15; wc.Z++)
                {
                    for (wc.X = 0; wc.X <= 15; wc.X++)
                    {
                        int min = 99999;
                        for (int i = 0; i < 5; i++)
                        {
                            min = Math.Min(Vector3i.DistanceSquared(seeds[i], wc), min);
                        }
                        if (min <= 4)
                        {
                            XenoStructure.SetVoxel(vlock, wc.X, wc.Y, wc.Z, 0);
                        }
                        else if (min <= 9)
                        {
                            XenoStructure.SetVoxel(vlock, wc.X, wc.Y, wc.Z, (byte)VoxelType.VENATOR_NEST);
                        }
                    }
                }
            }
        }
    }
}
