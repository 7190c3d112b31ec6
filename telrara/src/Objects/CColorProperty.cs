/*
 * Colour property that reads text such as "#80FF0000" into alpha, red, green and blue bytes and
 * stores the resulting Color. Blank input, or input shorter than nine characters, returns opaque
 * black without changing the stored value.
 */
using System.Windows.Media;
using telrara.Common;

namespace telrara.Objects
{
    public class CColorProperty:CProperty<Color>
   {
		public CColorProperty()
		{

		}

		public CColorProperty(string name, IObject linkedObject, string fieldName)
			:base(name, linkedObject, fieldName)
		{

		}

        public override object parse(string str)
        {
            if (string.IsNullOrWhiteSpace(str) || str.Length<9)
            {
                return Color.FromRgb(0, 0, 0);
            }

            byte red;
            byte green;
            byte blue;
            byte transparency;

            int currentIndex = 1;

            // The first character is skipped. A pair of characters that is not hex leaves that
            // channel at 0.
            byte.TryParse(str.Substring(currentIndex, 2), System.Globalization.NumberStyles.HexNumber, null, out transparency);
            currentIndex += 2;
            byte.TryParse(str.Substring(currentIndex, 2), System.Globalization.NumberStyles.HexNumber, null, out red);
            currentIndex += 2;
            byte.TryParse(str.Substring(currentIndex, 2), System.Globalization.NumberStyles.HexNumber, null, out green);
            currentIndex += 2;
            byte.TryParse(str.Substring(currentIndex, 2), System.Globalization.NumberStyles.HexNumber, null, out blue);
            currentIndex += 2;

            // For example "#80FF0000" gives alpha 128, red 255, green 0 and blue 0. Characters
            // after the ninth are ignored.
            Color resultColor = Color.FromArgb(transparency, red, green, blue);

            setValue(resultColor);

            return resultColor;
        }
    }
}
