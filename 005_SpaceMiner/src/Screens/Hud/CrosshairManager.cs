/*
 * Maps a player's current tool to a registered Crosshairs object by name, falling back to a
 * default when the name is unknown. GetCrosshairs remembers the last name it handed out, so it
 * returns an object only on the call where the name changes, and null otherwise.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;

namespace SpaceMiner.Screens.Hud
{
    public class CrosshairManager
    {
        private readonly Dictionary<String, Crosshairs> _crosshairs = new Dictionary<string, Crosshairs>();
        /// <summary>
        /// This starting value matches no tool's name or null, so the first GetCrosshairs call
        /// always reports a change.
        /// </summary>
        private String _currentCrosshair = "Crosshairs not set";
        private String _default;

        public void Add(Crosshairs crosshair)
        {
            if (crosshair == null) return;
            // Adding a second crosshair with the same name replaces the first, and the first name
            // ever added becomes the default.
            _crosshairs[crosshair.Name] = crosshair;
            if (_default == null) { _default = crosshair.Name; }
        }

        public void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            foreach (var crosshair in _crosshairs.Values)
            {
                crosshair.LoadContent(contentManager, font);
            }
        }

        /// <summary>
        /// Returns null with change false when the name is unchanged, and null with change true
        /// when the player or tool becomes null. Example: tool A, tool A, no tool gives (object,
        /// true), (null, false), (null, true).
        /// </summary>
        public Crosshairs GetCrosshairs(Player player, out bool change)
        {
            change = false;
            String newCrosshair = null;
            if (player != null)
            {
                PlayerToolBase tool = player.GetTool();
                newCrosshair = tool != null ? (tool.Crosshairs ?? _default) : null;
            }
            change = _currentCrosshair != newCrosshair;
            Crosshairs requestedCrosshair = null;

            if (change)
            {
                _currentCrosshair = newCrosshair;
                if (_currentCrosshair != null)
                {
                    if (!_crosshairs.TryGetValue(_currentCrosshair, out requestedCrosshair))
                    {
                        requestedCrosshair = _crosshairs[_default];
                    }
                    // The chosen crosshair is told which player it now belongs to each time it is
                    // handed out.
                    requestedCrosshair.Owner = player;
                }
            }
            return requestedCrosshair;
        }
    }
}
