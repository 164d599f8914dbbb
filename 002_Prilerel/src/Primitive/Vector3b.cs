using System;
using System.Globalization;

namespace Prilerel.Primitive
{
    /// <summary>
    /// A byte colour triple (X red, Y green, Z blue, each 0..255), used for light colours.
    /// </summary>
    public struct Vector3b
    {
        public byte X;
        public byte Y;
        public byte Z;

        public Vector3b(byte r, byte g, byte b)
        {
            X = r;
            Y = g;
            Z = b;
        }

        /// <summary>
        /// Unpacks a 5,5,5 colour: red in the top five bits, then green, then blue, and the lowest
        /// bit unused. Each 5-bit channel is widened to 8 bits, so 31 becomes 255.
        /// </summary>
        public Vector3b(ushort packed555)
        {
            X = Widen(packed555 >> 11);
            Y = Widen(packed555 >> 6);
            Z = Widen(packed555 >> 1);
        }

        static byte Widen(int channel)
        {
            channel &= 31;
            return (byte)((channel << 3) | (channel >> 2));
        }

        /// <summary>
        /// Reads the "r,g,b" form that Serialize writes.
        /// </summary>
        public static Vector3b Parse(string value)
        {
            string[] parts = value.Split(',');
            return new Vector3b(byte.Parse(parts[0].Trim(), CultureInfo.InvariantCulture),
                                byte.Parse(parts[1].Trim(), CultureInfo.InvariantCulture),
                                byte.Parse(parts[2].Trim(), CultureInfo.InvariantCulture));
        }

        public string Serialize()
        {
            return X + "," + Y + "," + Z;
        }
    }
}
