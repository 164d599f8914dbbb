/*
 * Adds minimap and culled 3D drawing to an item grid whose items sit in dictionaries under long
 * block keys. The minimap draws every voxel-type item, at any distance. World drawing first keeps
 * the blocks near the camera whose boxes touch the frustum and counts item types. It then draws
 * those blocks' items grouped by type, testing each item against the frustum again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Prilerel.Primitive;
using SpaceMiner.GameObjects;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.RenderProcessors;

namespace SpaceMiner
{
    public class WorldItemGrid : ItemGrid
    {
        /// <summary>
        /// Compared against the horizontal (XZ) squared distance only: 16384 = 128².
        /// </summary>
        private const float ITEM_DRAW_SQUARED = 16384; // 128m

        /// <summary>
        /// Each voxel-type item is drawn as a dot at its XZ offset from the player, one unit per
        /// pixel. Grid items also get a range ring scaled by Radius / 50, so a radius of 100 draws
        /// the ring at scale 2.
        /// </summary>
        public void MiniMapRender(Vector3 playerPosition, SpriteBatch miniMapSpriteBatch, Vector2 center)
        {
            foreach (Dictionary<ushort, BaseItem> items in _itemGrid.Values)
            {
                foreach (BaseItem item in items.Values)
                {
                    VoxelTypeItem voxItem = item as VoxelTypeItem;
                    if (voxItem == null)
                    {
                        continue;
                    }

                    Vector3 radarPos = voxItem.Location - playerPosition;
                    Color color = voxItem.MapColor;

                    miniMapSpriteBatch.Draw(MapItem._mapDot,
                        center + new Vector2(radarPos.X, radarPos.Z),
                        null, color, 0, new Vector2(MapItem._mapDot.Width / 2f, MapItem._mapDot.Height / 2f),
                        1f, SpriteEffects.None, 0f);

                    GridItem gridItem = voxItem as GridItem;
                    if (gridItem != null)
                    {
                        miniMapSpriteBatch.Draw(MapItem._mapRangeRing,
                        center + new Vector2(radarPos.X, radarPos.Z),
                        null, color, 0, new Vector2(MapItem._mapRangeRing.Width / 2f, MapItem._mapRangeRing.Height / 2f),
                        gridItem.Radius / 50f, SpriteEffects.None, 0f);
                    }
                }
            }
        }

        private List<long> _drawableKeys = new List<long>();
        /// <summary>
        /// Size of the box tested for each block key: 16 across, 128 high and 16 deep, measured
        /// from the block's unpacked corner.
        /// </summary>
        private Vector3 _vlockRange = new Vector3(16f, 128f, 16f);
        private int[] _voxTypeCounts = new int[255];

        public void DrawWorldItems(GameTime gameTime, Player player, float brightness, Frustrum drawFrustrum)
        {
            // Keys that will be drawn in the next step.
            _drawableKeys.Clear();

            // Count voxel types before drawing, for faster shader switching.
            Array.Clear(_voxTypeCounts, 0, _voxTypeCounts.Length);
            BoundingBox _aabb = new BoundingBox();
            foreach (long key in _itemGrid.Keys)
            {
                _aabb.Min = VLockChangeLog.UnpackVLockKeyToWorldPosition(key) - player.Camera.position;
                // Distance is taken from the block's corner, not its centre, and height is
                // ignored. A corner 100 units off on X and 100 on Z gives 20000, which is at least
                // 16384, so that block is skipped.
                float squaredDistance = _aabb.Min.X * _aabb.Min.X + _aabb.Min.Z * _aabb.Min.Z;
                if (squaredDistance >= ITEM_DRAW_SQUARED)
                {
                    continue; // Out of visible range.
                }

                _aabb.Max = _aabb.Min + _vlockRange;
                if (drawFrustrum.CullTest(_aabb) != Frustrum.CullResult.Outside)
                {
                    _drawableKeys.Add(key);
                    foreach (BaseItem item in _itemGrid[key].Values)
                    {
                        IVoxelItem voxelItem = item as IVoxelItem;
                        if (voxelItem != null)
                        {
                            _voxTypeCounts[(byte)voxelItem.VoxType]++;
                        }
                    }
                }
            }

            if (_drawableKeys.Count == 0)
            {
                return;
            }

            // Draw nearest items in world.
            for (int voxType = 128;
                voxType < 140;
                voxType++)
            {
                if (_voxTypeCounts[voxType] == 0)
                {
                    continue;
                }

                foreach (long key in _drawableKeys)
                {
                    foreach (BaseItem item in _itemGrid[key].Values)
                    {
                        IVoxelItem voxelItem = item as IVoxelItem;
                        if (voxelItem == null || (byte)voxelItem.VoxType != voxType)
                        {
                            continue;
                        }

                        Vector3 offsetPos = voxelItem.RenderPosition - player.Camera.position;
                        // Each item is tested again as a 1.5-unit sphere around its render
                        // position. It is offset by the camera position, as in the block test.
                        if (drawFrustrum.CullTest(offsetPos, 1.5f) != Frustrum.CullResult.Outside)
                        {
                            voxelItem.Render(player.Camera, gameTime, brightness);
                        }
                    }
                }
            }
        }
    }
}
