/*
 * Holds one tutorial entry as a title string and a body text string.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace Prilerel
{
    public class TutorialProperty
    {
        public String Title { get; set; }
        public String Text { get; set; }
    }
}
