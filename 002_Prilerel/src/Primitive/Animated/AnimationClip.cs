using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Prilerel.Primitive.Animated
{
    /// <summary>
    /// One animation take: for every frame, the local transform of every bone. Frames are 30 a
    /// second, so frame 30 starts at one second.
    /// </summary>
    public class AnimationClip
    {
        public const float FramesPerSecond = 30f;

        public string Name { get; private set; }

        /// <summary>
        /// Frames[frame][bone] is the bone's transform relative to its parent.
        /// </summary>
        public Matrix[][] Frames { get; private set; }

        public int FrameCount { get { return Frames.Length; } }

        public AnimationClip(string name, Matrix[][] frames)
        {
            Name = name;
            Frames = frames;
        }

        /// <summary>
        /// Reads the clips a model carries in its Tag: a dictionary from clip name to the bone
        /// transforms of all its frames, frame after frame, boneCount matrices each. Clips keep
        /// the dictionary's order, so Clips[0] is the first take.
        /// </summary>
        public static List<AnimationClip> FromTag(object tag, int boneCount)
        {
            List<AnimationClip> clips = new List<AnimationClip>();
            Dictionary<string, Matrix[]> takes = tag as Dictionary<string, Matrix[]>;
            if (takes == null || boneCount == 0)
                return clips;
            foreach (KeyValuePair<string, Matrix[]> take in takes)
            {
                Matrix[][] frames = new Matrix[take.Value.Length / boneCount][];
                for (int f = 0; f < frames.Length; f++)
                {
                    frames[f] = new Matrix[boneCount];
                    System.Array.Copy(take.Value, f * boneCount, frames[f], 0, boneCount);
                }
                clips.Add(new AnimationClip(take.Key, frames));
            }
            return clips;
        }
    }
}
