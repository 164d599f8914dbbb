/*
 * Fills the voxel-type property tables from the VoxelTypes content asset and then runs the base
 * class initialisation. Each property is a 256-entry array indexed by the voxel type byte.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Prilerel.TerrainSystem;
using System.Collections.Generic;

namespace SpaceMiner.XM_TerrainSystem {

    public class Norrira_VoxelTypeCodex : VoxelTypeCodex {

        public void Initialize(ContentManager contentManager) {
            // Sized 256 so any byte value can index them. Types absent from the asset keep default
            // values (null, 0 or false).
            DisplayName = new string[256];
            Density = new int[256];
            Translucent = new bool[256];
            RadiationTranslucent = new bool[256];
            IsLight = new bool[256];
            IsModel = new bool[256];
            Walkable = new bool[256];
            LightColor = new UInt16[256];
            RadioActivity = new byte[256];
            CanDoorFrameSuck = new bool[256];
            IsMobSpawn = new bool[256];

            List<ZalbeTo.VoxelTypeProperty> blockTypeProperties = contentManager.Load<List<ZalbeTo.VoxelTypeProperty>>("VoxelTypes");
            foreach (ZalbeTo.VoxelTypeProperty blockTypeProperty in blockTypeProperties) {
                // The byte cast keeps only the low 8 bits, so the index is always 0 to 255. If two
                // entries share a type, the later one overwrites the earlier.
                int type = (byte)blockTypeProperty.Type;
                DisplayName[type] = blockTypeProperty.DisplayName;
                Density[type] = blockTypeProperty.Density;
                RadiationTranslucent[type] = blockTypeProperty.IsRadiationTranslucent;
                Translucent[type] = blockTypeProperty.IsTranslucent;
                IsLight[type] = blockTypeProperty.IsLight;
                IsModel[type] = blockTypeProperty.IsModel;
                Walkable[type] = blockTypeProperty.IsWalkable;
                LightColor[type] = blockTypeProperty.LightColor;
                RadioActivity[type] = blockTypeProperty.RadioActivity;
                CanDoorFrameSuck[type] = blockTypeProperty.CanDoorFrameSuck;
                IsMobSpawn[type] = blockTypeProperty.IsMobSpawn;
            }
            // Runs after the tables are filled; moving it earlier would leave them at their
            // defaults when it runs.
            base.Initialize();
        }
    }
}
