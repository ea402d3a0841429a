/*
 * Holds an RGB colour as three bytes. It converts the colour to and from a '#'-prefixed hex string
 * of four bytes whose first (alpha) byte is written as 255 and ignored when read.
 */
using System;
using System.Linq;

namespace ZalroRo.DataEditingSoftware.ViewModels
{
    /// <summary>
    /// Colorクラスの代わり。
    /// </summary>
    public class ViewItemColor
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public ViewItemColor()
        {

        }

        public ViewItemColor(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }

        public string ToHexadecimal()
        {
            // XAMLで使用できる形式ではない。HoverColor判定用
            string hex = BitConverter.ToString(new byte[] { 255, R, G, B });
            // BitConverter produces dash-separated pairs. For example, 255,16,32,48 becomes
            // FF-10-20-30, and stripping the dashes gives #FF102030.
            hex = hex.Replace("-", string.Empty);
            return string.Format("#{0}", hex);
        }

        public static ViewItemColor ToColor(string source)
        {
            // Drops the leading '#' and any dashes, groups the remaining digits in pairs, and
            // parses each pair as hex. For example, #FF102030 gives FF,10,20,30.
            byte[] colorArray = source.TrimStart('#')
                                      .Where(b => b != '-')
                                      .Select((c, i) => Tuple.Create(c, i))
                                      .GroupBy(b => b.Item2 / 2, b => b.Item1)
                                      .OrderBy(b => b.Key)
                                      .Select(b => byte.Parse(new string(b.ToArray()), System.Globalization.NumberStyles.HexNumber))
                                      .ToArray();

            // Bytes 1 to 3 become R, G and B, so #FF102030 gives R=16, G=32, B=48. Fewer than four
            // bytes throws, and a non-hex digit makes byte.Parse throw.
            return new ViewItemColor(colorArray[1], colorArray[2], colorArray[3]);
        }
    }
}
