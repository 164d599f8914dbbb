/*
 * Declares an empty internal class with no members.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens.BotScreenStuff
{
    class BotEntry
    {
    }
}
