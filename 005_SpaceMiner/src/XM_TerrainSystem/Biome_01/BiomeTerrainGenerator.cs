/*
 * Generates terrain for one vlock by choosing a main biome from four fixed biome instances, or the
 * classic layout when the system's biome log includes it. A second biome adds only its surface
 * type. The weights from the terrain system go straight to whichever generator runs.
 */
using System;
using System.Collections.Generic;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;

namespace SpaceMiner.XM_TerrainSystem.Biome_01
{
	public class BiomeTerrainGenerator : TerrainGenerator
	{
		private readonly NorriraBiome_TerrainSystem _TerrainSystem;
		private readonly ClassicTerrain _classicBiome;
		private readonly Biome[] _biomes = new Biome[4];

		public BiomeTerrainGenerator(NorriraBiome_TerrainSystem terrainSystem)
		{
			_TerrainSystem = terrainSystem;
			if(terrainSystem.BiomeTypeLog.ContainsClassic)
				_classicBiome = new ClassicTerrain();

			_biomes[0] = new Biome_BadLands(terrainSystem.OreDistributionMap, terrainSystem.RockDistributionMap);
			_biomes[1] = new Biome_Crater(terrainSystem.OreDistributionMap, terrainSystem.RockDistributionMap);
			_biomes[2] = new Biome_Plateau(terrainSystem.OreDistributionMap, terrainSystem.RockDistributionMap);
			_biomes[3] = new Biome_SkyIsland(terrainSystem.OreDistributionMap, terrainSystem.RockDistributionMap);
		}

		public override void Generate(VLockData vlock, List<Vector3i> mobSpawnPoints)
		{
			int main = _TerrainSystem.SelectBiome(vlock.VLockX, vlock.VLockZ, _biomes.Length);
			float mainS = 0, second = 0, mainA = 0, secondA = 0;
			int sec = 3;

			_TerrainSystem.GetBiomeWeight(vlock.VLockX, vlock.VLockZ, _biomes.Length, ref mainS, ref second, ref mainA, ref secondA, ref sec);

			// A negative main index sends the vlock to classic terrain when it exists, and that
			// branch returns before VLockGenerated is called. Without classic it falls back to
			// index 1.
			if(main < 0)
			{
				if (_TerrainSystem.BiomeTypeLog.ContainsClassic)
				{
					//Terrain is being set to have classic planet layout
					_classicBiome.Generate(vlock, mobSpawnPoints, mainS, second, mainA, secondA);
					return;
				}
				else
					main = 1;
			}


			if (_TerrainSystem.BiomeTypeLog.ContainsClassic && sec == -1)
				sec = 1;

			//Because sec could technically be -1...
			sec = Math.Max(0, Math.Min(_biomes.Length - 1, sec));
			
			// Only the second biome's surface type, cast to a byte, is used. The clamp above keeps
			// sec between 0 and 3, so a -1 becomes 0 when there is no classic layout.
			_biomes[main].GenerateBiomeTerrain(vlock,mainS,second,mainA,secondA, (byte)_biomes[sec].SurfaceType);
			_biomes[main].GenerateCaveMobSpawn(vlock, mobSpawnPoints);

			_TerrainSystem.VLockGenerated(vlock);
		}
	}
}
