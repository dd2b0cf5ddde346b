namespace SpreadsheetGear
{
    /// <summary>
    ///   Colors defined by the RGB scheme with pre-defined names.
    /// </summary>
    public sealed class Colors
    {
        #region Private Static Member Functions
        
        /// <summary>
        /// Forces full opacity by OR-ing 0xFF into the alpha byte, so 0xF0F8FF becomes 0xFFF0F8FF;
        /// the input must fit in 24 bits or its high byte bleeds into alpha.
        /// </summary>
        private static Color FromRGB(int rgb)
        {
            // The unchecked cast is needed because 0xFF000000 exceeds int.MaxValue as a literal.
            return Color.FromArgb(unchecked((int)0xFF000000) | rgb);
        }

        #endregion Private Static Member Functions
        #region Public Static Fields
        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color fully transparent.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an A of 0 and an RGB value of 0x00FFFFFF.</value>
        public static readonly Color Transparent = Color.FromKnownColor(Color.KnownColor.Transparent);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color alice blue.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFF0F8FF.</value>
        public static readonly Color AliceBlue = FromRGB(0xF0F8FF);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color antique white.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFAEBD7.</value>
        public static readonly Color AntiqueWhite = FromRGB(0xFAEBD7);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color aqua.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF00FFFF.</value>
        public static readonly Color Aqua = FromRGB(0x00FFFF);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color aquamarine.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF7FFFD4.</value>
        public static readonly Color Aquamarine = FromRGB(0x7FFFD4);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color azure.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFF0FFFF.</value>
        public static readonly Color Azure = FromRGB(0xF0FFFF);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color beige.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFF5F5DC.</value>
        public static readonly Color Beige = FromRGB(0xF5F5DC);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color bisque.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFFE4C4.</value>
        public static readonly Color Bisque = FromRGB(0xFFE4C4);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color black.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF000000.</value>
        public static readonly Color Black = FromRGB(0x000000);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color blanched almond.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFFEBCD.</value>
        public static readonly Color BlanchedAlmond = FromRGB(0xFFEBCD);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color blue.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF0000FF.</value>
        public static readonly Color Blue = FromRGB(0x0000FF);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color blue violet.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF8A2BE2.</value>
        public static readonly Color BlueViolet = FromRGB(0x8A2BE2);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color brown.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFA52A2A.</value>
        public static readonly Color Brown = FromRGB(0xA52A2A);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color burlywood.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFDEB887.</value>
        public static readonly Color BurlyWood = FromRGB(0xDEB887);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color cadet blue.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF5F9EA0.</value>
        public static readonly Color CadetBlue = FromRGB(0x5F9EA0);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color chartreuse.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF7FFF00.</value>
        public static readonly Color Chartreuse = FromRGB(0x7FFF00);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color chocolate.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFD2691E.</value>
        public static readonly Color Chocolate = FromRGB(0xD2691E);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color coral.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFF7F50.</value>
        public static readonly Color Coral = FromRGB(0xFF7F50);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color cornflower blue.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF6495ED.</value>
        public static readonly Color CornflowerBlue = FromRGB(0x6495ED);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color cornsilk.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFFF8DC.</value>
        public static readonly Color Cornsilk = FromRGB(0xFFF8DC);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color crimson.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFDC143C.</value>
        public static readonly Color Crimson = FromRGB(0xDC143C);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color cyan.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF00FFFF.</value>
        public static readonly Color Cyan = FromRGB(0x00FFFF);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color dark blue.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF00008B.</value>
        public static readonly Color DarkBlue = FromRGB(0x00008B);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color dark cyan.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF008B8B.</value>
        public static readonly Color DarkCyan = FromRGB(0x008B8B);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color dark goldenrod.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFB8860B.</value>
        public static readonly Color DarkGoldenrod = FromRGB(0xB8860B);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color dark gray.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFA9A9A9.</value>
        public static readonly Color DarkGray = FromRGB(0xA9A9A9);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color dark green.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF006400.</value>
        public static readonly Color DarkGreen = FromRGB(0x006400);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color dark khaki.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFBDB76B.</value>
        public static readonly Color DarkKhaki = FromRGB(0xBDB76B);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color dark magenta.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF8B008B.</value>
        public static readonly Color DarkMagenta = FromRGB(0x8B008B);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color dark olive green.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF556B2F.</value>
        public static readonly Color DarkOliveGreen = FromRGB(0x556B2F);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color dark orange.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFF8C00.</value>
        public static readonly Color DarkOrange = FromRGB(0xFF8C00);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color dark orchid.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF9932CC.</value>
        public static readonly Color DarkOrchid = FromRGB(0x9932CC);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color dark red.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF8B0000.</value>
        public static readonly Color DarkRed = FromRGB(0x8B0000);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color dark salmon.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFE9967A.</value>
        public static readonly Color DarkSalmon = FromRGB(0xE9967A);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color dark sea green.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF8FBC8F.</value>
        public static readonly Color DarkSeaGreen = FromRGB(0x8FBC8F);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color dark slate blue.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF483D8B.</value>
        public static readonly Color DarkSlateBlue = FromRGB(0x483D8B);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color dark slate gray.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF2F4F4F.</value>
        public static readonly Color DarkSlateGray = FromRGB(0x2F4F4F);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color dark turquoise.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF00CED1.</value>
        public static readonly Color DarkTurquoise = FromRGB(0x00CED1);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color dark violet.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF9400D3.</value>
        public static readonly Color DarkViolet = FromRGB(0x9400D3);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color deep pink.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFF1493.</value>
        public static readonly Color DeepPink = FromRGB(0xFF1493);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color deep sky blue.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF00BFFF.</value>
        public static readonly Color DeepSkyBlue = FromRGB(0x00BFFF);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color dim gray.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF696969.</value>
        public static readonly Color DimGray = FromRGB(0x696969);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color dodger blue.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF1E90FF.</value>
        public static readonly Color DodgerBlue = FromRGB(0x1E90FF);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color firebrick.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFB22222.</value>
        public static readonly Color FireBrick = FromRGB(0xB22222);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color floral white.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFFFAF0.</value>
        public static readonly Color FloralWhite = FromRGB(0xFFFAF0);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color forest green.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF228B22.</value>
        public static readonly Color ForestGreen = FromRGB(0x228B22);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color fuchsia.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFF00FF.</value>
        public static readonly Color Fuchsia = FromRGB(0xFF00FF);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color gainsboro.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFDCDCDC.</value>
        public static readonly Color Gainsboro = FromRGB(0xDCDCDC);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color ghost white.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFF8F8FF.</value>
        public static readonly Color GhostWhite = FromRGB(0xF8F8FF);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color gold.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFFD700.</value>
        public static readonly Color Gold = FromRGB(0xFFD700);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color goldenrod.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFDAA520.</value>
        public static readonly Color Goldenrod = FromRGB(0xDAA520);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color gray.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF808080.</value>
        public static readonly Color Gray = FromRGB(0x808080);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color green.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF008000.</value>
        public static readonly Color Green = FromRGB(0x008000);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color green yellow.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFADFF2F.</value>
        public static readonly Color GreenYellow = FromRGB(0xADFF2F);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color honeydew.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFF0FFF0.</value>
        public static readonly Color Honeydew = FromRGB(0xF0FFF0);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color hot pink.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFF69B4.</value>
        public static readonly Color HotPink = FromRGB(0xFF69B4);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color indian red.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFCD5C5C.</value>
        public static readonly Color IndianRed = FromRGB(0xCD5C5C);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color indigo.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF4B0082.</value>
        public static readonly Color Indigo = FromRGB(0x4B0082);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color ivory.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFFFFF0.</value>
        public static readonly Color Ivory = FromRGB(0xFFFFF0);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color khaki.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFF0E68C.</value>
        public static readonly Color Khaki = FromRGB(0xF0E68C);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color lavender.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFE6E6FA.</value>
        public static readonly Color Lavender = FromRGB(0xE6E6FA);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color lavender blush.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFFF0F5.</value>
        public static readonly Color LavenderBlush = FromRGB(0xFFF0F5);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color lawn green.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF7CFC00.</value>
        public static readonly Color LawnGreen = FromRGB(0x7CFC00);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color lemon chiffon.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFFFACD.</value>
        public static readonly Color LemonChiffon = FromRGB(0xFFFACD);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color light blue.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFADD8E6.</value>
        public static readonly Color LightBlue = FromRGB(0xADD8E6);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color light coral.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFF08080.</value>
        public static readonly Color LightCoral = FromRGB(0xF08080);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color light cyan.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFE0FFFF.</value>
        public static readonly Color LightCyan = FromRGB(0xE0FFFF);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color light goldenrod yellow.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFAFAD2.</value>
        public static readonly Color LightGoldenrodYellow = FromRGB(0xFAFAD2);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color light green.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF90EE90.</value>
        public static readonly Color LightGreen = FromRGB(0x90EE90);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color light gray.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFD3D3D3.</value>
        public static readonly Color LightGray = FromRGB(0xD3D3D3);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color light pink.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFFB6C1.</value>
        public static readonly Color LightPink = FromRGB(0xFFB6C1);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color light salmon.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFFA07A.</value>
        public static readonly Color LightSalmon = FromRGB(0xFFA07A);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color light sea green.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF20B2AA.</value>
        public static readonly Color LightSeaGreen = FromRGB(0x20B2AA);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color light sky blue.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF87CEFA.</value>
        public static readonly Color LightSkyBlue = FromRGB(0x87CEFA);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color light slate gray.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF778899.</value>
        public static readonly Color LightSlateGray = FromRGB(0x778899);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color light steel blue.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFB0C4DE.</value>
        public static readonly Color LightSteelBlue = FromRGB(0xB0C4DE);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color light yellow.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFFFFE0.</value>
        public static readonly Color LightYellow = FromRGB(0xFFFFE0);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color lime.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF00FF00.</value>
        public static readonly Color Lime = FromRGB(0x00FF00);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color lime green.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF32CD32.</value>
        public static readonly Color LimeGreen = FromRGB(0x32CD32);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color linen.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFAF0E6.</value>
        public static readonly Color Linen = FromRGB(0xFAF0E6);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color magenta.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFF00FF.</value>
        public static readonly Color Magenta = FromRGB(0xFF00FF);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color maroon.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF800000.</value>
        public static readonly Color Maroon = FromRGB(0x800000);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color medium aquamarine.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF66CDAA.</value>
        public static readonly Color MediumAquamarine = FromRGB(0x66CDAA);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color medium blue.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF0000CD.</value>
        public static readonly Color MediumBlue = FromRGB(0x0000CD);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color medium orchid.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFBA55D3.</value>
        public static readonly Color MediumOrchid = FromRGB(0xBA55D3);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color medium purple.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF9370DB.</value>
        public static readonly Color MediumPurple = FromRGB(0x9370DB);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color medium sea green.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF3CB371.</value>
        public static readonly Color MediumSeaGreen = FromRGB(0x3CB371);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color medium slate blue.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF7B68EE.</value>
        public static readonly Color MediumSlateBlue = FromRGB(0x7B68EE);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color medium spring green.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF00FA9A.</value>
        public static readonly Color MediumSpringGreen = FromRGB(0x00FA9A);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color medium turquoise.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF48D1CC.</value>
        public static readonly Color MediumTurquoise = FromRGB(0x48D1CC);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color medium violet red.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFC71585.</value>
        public static readonly Color MediumVioletRed = FromRGB(0xC71585);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color midnight blue.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF191970.</value>
        public static readonly Color MidnightBlue = FromRGB(0x191970);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color mint cream.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFF5FFFA.</value>
        public static readonly Color MintCream = FromRGB(0xF5FFFA);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color misty rose.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFFE4E1.</value>
        public static readonly Color MistyRose = FromRGB(0xFFE4E1);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color moccasin.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFFE4B5.</value>
        public static readonly Color Moccasin = FromRGB(0xFFE4B5);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color navajo white.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFFDEAD.</value>
        public static readonly Color NavajoWhite = FromRGB(0xFFDEAD);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color navy.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF000080.</value>
        public static readonly Color Navy = FromRGB(0x000080);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color old lace.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFDF5E6.</value>
        public static readonly Color OldLace = FromRGB(0xFDF5E6);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color olive.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF808000.</value>
        public static readonly Color Olive = FromRGB(0x808000);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color olive drab.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF6B8E23.</value>
        public static readonly Color OliveDrab = FromRGB(0x6B8E23);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color orange.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFFA500.</value>
        public static readonly Color Orange = FromRGB(0xFFA500);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color orange red.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFF4500.</value>
        public static readonly Color OrangeRed = FromRGB(0xFF4500);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color orchid.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFDA70D6.</value>
        public static readonly Color Orchid = FromRGB(0xDA70D6);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color pale goldenrod.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFEEE8AA.</value>
        public static readonly Color PaleGoldenrod = FromRGB(0xEEE8AA);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color pale green.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF98FB98.</value>
        public static readonly Color PaleGreen = FromRGB(0x98FB98);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color pale turquoise.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFAFEEEE.</value>
        public static readonly Color PaleTurquoise = FromRGB(0xAFEEEE);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color pale violet red.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFDB7093.</value>
        public static readonly Color PaleVioletRed = FromRGB(0xDB7093);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color papaya whip.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFFEFD5.</value>
        public static readonly Color PapayaWhip = FromRGB(0xFFEFD5);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color peach puff.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFFDAB9.</value>
        public static readonly Color PeachPuff = FromRGB(0xFFDAB9);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color peru.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFCD853F.</value>
        public static readonly Color Peru = FromRGB(0xCD853F);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color pink.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFFC0CB.</value>
        public static readonly Color Pink = FromRGB(0xFFC0CB);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color plum.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFDDA0DD.</value>
        public static readonly Color Plum = FromRGB(0xDDA0DD);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color powder blue.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFB0E0E6.</value>
        public static readonly Color PowderBlue = FromRGB(0xB0E0E6);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color purple.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF800080.</value>
        public static readonly Color Purple = FromRGB(0x800080);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color red.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFF0000.</value>
        public static readonly Color Red = FromRGB(0xFF0000);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color rosy brown.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFBC8F8F.</value>
        public static readonly Color RosyBrown = FromRGB(0xBC8F8F);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color royal blue.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF4169E1.</value>
        public static readonly Color RoyalBlue = FromRGB(0x4169E1);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color saddle brown.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF8B4513.</value>
        public static readonly Color SaddleBrown = FromRGB(0x8B4513);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color salmon.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFA8072.</value>
        public static readonly Color Salmon = FromRGB(0xFA8072);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color sandy brown.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFF4A460.</value>
        public static readonly Color SandyBrown = FromRGB(0xF4A460);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color sea green.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF2E8B57.</value>
        public static readonly Color SeaGreen = FromRGB(0x2E8B57);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color sea shell.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFFF5EE.</value>
        public static readonly Color Seashell = FromRGB(0xFFF5EE);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color sienna.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFA0522D.</value>
        public static readonly Color Sienna = FromRGB(0xA0522D);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color silver.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFC0C0C0.</value>
        public static readonly Color Silver = FromRGB(0xC0C0C0);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color sky blue.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF87CEEB.</value>
        public static readonly Color SkyBlue = FromRGB(0x87CEEB);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color slate blue.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF6A5ACD.</value>
        public static readonly Color SlateBlue = FromRGB(0x6A5ACD);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color slate gray.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF708090.</value>
        public static readonly Color SlateGray = FromRGB(0x708090);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color snow.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFFFAFA.</value>
        public static readonly Color Snow = FromRGB(0xFFFAFA);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color spring green.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF00FF7F.</value>
        public static readonly Color SpringGreen = FromRGB(0x00FF7F);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color steel blue.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF4682B4.</value>
        public static readonly Color SteelBlue = FromRGB(0x4682B4);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color tan.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFD2B48C.</value>
        public static readonly Color Tan = FromRGB(0xD2B48C);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color teal.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF008080.</value>
        public static readonly Color Teal = FromRGB(0x008080);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color thistle.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFD8BFD8.</value>
        public static readonly Color Thistle = FromRGB(0xD8BFD8);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color tomato.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFF6347.</value>
        public static readonly Color Tomato = FromRGB(0xFF6347);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color turquoise.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF40E0D0.</value>
        public static readonly Color Turquoise = FromRGB(0x40E0D0);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color violet.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFEE82EE.</value>
        public static readonly Color Violet = FromRGB(0xEE82EE);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color wheat.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFF5DEB3.</value>
        public static readonly Color Wheat = FromRGB(0xF5DEB3);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color white.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFFFFFF.</value>
        public static readonly Color White = FromRGB(0xFFFFFF);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color white smoke.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFF5F5F5.</value>
        public static readonly Color WhiteSmoke = FromRGB(0xF5F5F5);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color yellow.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFFFFFF00.</value>
        public static readonly Color Yellow = FromRGB(0xFFFF00);

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color yellow green.
        /// </summary>
        /// <value>A <see cref="Color" /> object with an RGB value of 0xFF9ACD32.</value>
        public static readonly Color YellowGreen = FromRGB(0x9ACD32);

        #endregion Public Static Fields

        #region Internal Static Fields

        /// <summary>
        ///   Gets a <see cref="Color" /> object representing the color whose
        ///   properties are not set.
        /// </summary>
        /// <value>A <see cref="Color" /> object.</value>
        internal static readonly Color Empty;

        #endregion Internal Static Fields
    }
}
