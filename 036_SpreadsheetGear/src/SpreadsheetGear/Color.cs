namespace SpreadsheetGear
{
    using System.Text;

    /// <summary>
    ///   Represents an ARGB (alpha, red, green, blue) color.
    /// </summary>
    public struct Color
    {

        #region Private Member Variables

        /// <summary>
        /// Raw ARGB bits, used only when the ARGB flag is set; a known color stores zero here.
        /// </summary>
        private readonly int _value;

        /// <summary>
        /// Meaningful only when the Known flag is set; ARGB colors store Transparent here so
        /// equality and hashing stay consistent.
        /// </summary>
        private readonly KnownColor _knownColor;

        /// <summary>
        /// None means the default struct, which is how Colors.Empty is represented.
        /// </summary>
        private readonly Flags _flags;

        #endregion Private Member Variables
        #region Private Constructors

        /// <summary>
        /// Known colors resolve their ARGB lazily through KnownColors, so no value is stored.
        /// </summary>
        private Color(KnownColor knownColor)
        {
            _value = 0;
            _knownColor = knownColor;
            _flags = Flags.Known;
        }

        /// <summary>
        /// The known-color slot is fixed to Transparent so two ARGB colors with equal bits always
        /// compare equal.
        /// </summary>
        private Color(int value)
        {
            _value = value;
            _knownColor = KnownColor.Transparent;
            _flags = Flags.ARGB;
        }
        #endregion Private Constructors
        #region Public Properties
        /// <summary>
        ///   Gets the alpha component value for this <see cref="Color" />.
        /// </summary>
        /// <value>
        ///   The alpha component value for this <see cref="Color" />. The value ranges from 0 (fully
        ///   transparent) to 255 (fully opaque).
        /// </value>
        public byte A { get { return unchecked((byte)(Value >> 24)); } }

        /// <summary>
        ///   Gets the red component value for this <see cref="Color" />.
        /// </summary>
        /// <value>
        ///   The red component value for this <see cref="Color" />. The value ranges from 0 (no red) to
        ///   255 (full red).
        /// </value>
        public byte R { get { return unchecked((byte)(Value >> 16)); } }

        /// <summary>
        ///   Gets the green component value for this <see cref="Color" />.
        /// </summary>
        /// <value>
        ///   The green component value for this <see cref="Color" />. The value ranges from 0 (no green)
        ///   to 255 (full green).
        /// </value>
        public byte G { get { return unchecked((byte)(Value >> 8)); } }

        /// <summary>
        ///   Gets the blue component value for this <see cref="Color" />.
        /// </summary>
        /// <value>
        ///   The blue component value for this <see cref="Color" />. The value ranges from 0 (no blue)
        ///   to 255 (full blue).
        /// </value>
        public byte B { get { return unchecked((byte)Value); } }
        #endregion Public Properties
        #region Public Operators

        /// <summary>
        ///   Tests whether two structures are equivalent.
        /// </summary>
        /// <param name="a">
        ///   The <see cref="Color" /> structure that is to the left of the equality operator.
        /// </param>
        /// <param name="b">
        ///   The <see cref="Color" /> structure that is to the right of the equality operator.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the two <see cref="Color" /> structures are equal;
        ///   otherwise, <see langword="false" />.
        /// </returns>
        public static bool operator ==(Color a, Color b)
        {
            // Compares the stored fields, not the resolved ARGB, so a known color and an ARGB
            // color with the same components are unequal.
            return a._value == b._value && a._knownColor == b._knownColor && a._flags == b._flags;
        }

        /// <summary>
        ///   Tests whether two structures are different.
        /// </summary>
        /// <param name="a">
        ///   The <see cref="Color" /> structure that is to the left of the inequality operator.
        /// </param>
        /// <param name="b">
        ///   The <see cref="Color" /> structure that is to the right of the inequality operator.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the two <see cref="Color" /> structures are different;
        ///   otherwise, <see langword="false" />.
        /// </returns>
        public static bool operator !=(Color a, Color b)
        {
            return !(a == b);
        }
        #endregion Public Operators
        #region Public Member Functions

        /// <summary>
        ///   Tests whether the specified object is a <see cref="Color" /> structure and is
        ///   equivalent to this <see cref="Color" /> structure.
        /// </summary>
        /// <param name="other">The <see cref="Color" /> to be tested.</param>
        /// <returns>
        ///   <see langword="true" /> if the specified <see cref="Color" /> is equal to the current
        ///   <see cref="Color" />; otherwise, <see langword="false" />.
        /// </returns>
        public bool Equals(Color other)
        {
            return this == other;
        }

        /// <summary>
        ///   Returns a value indicating whether the provided <paramref name="obj"/> is equal to this
        ///   instance.
        /// </summary>
        /// <param name="obj">The object to compare with this instance for equality.</param>
        /// <returns>
        ///   <see langword="true" /> if <paramref name="obj" /> is a <see cref="Color" /> and has the
        ///   same field values as this instance; otherwise, <see langword="false" />.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Boxed values of other types, and null, return false rather than throwing.
            return obj is Color && this == (Color)obj;
        }
        #endregion Public Member Functions
        #region Public Static Functions

        /// <summary>
        ///   Creates a <see cref="Color" /> structure from a 32-bit ARGB value.
        /// </summary>
        /// <param name="argb">
        ///   A value specifying the 32-bit ARGB value.
        /// </param>
        /// <returns>The <see cref="Color" /> structure that this method creates.</returns>
        public static Color FromArgb(int argb)
        {
            // No range check is done; every 32-bit value is accepted, with the alpha in the top
            // byte.
            return new Color(argb);
        }
        /// <summary>
        ///   Creates a <see cref="Color" /> structure from the four ARGB component (alpha, red, green,
        ///   and blue) values.
        /// </summary>
        /// <param name="alpha">
        ///   The alpha component. Valid values are 0 through 255.
        /// </param>
        /// <param name="red">
        ///   The red component. Valid values are 0 through 255.
        /// </param>
        /// <param name="green">
        ///   The green component. Valid values are 0 through 255.
        /// </param>
        /// <param name="blue">
        ///   The blue component. Valid values are 0 through 255.
        /// </param>
        /// <returns>The <see cref="Color" /> this method creates.</returns>
        public static Color FromArgb(int alpha, int red, int green, int blue)
        {
            // Each component must lie in 0..255, so the byte casts that follow never truncate.
            CheckValue(alpha);
            CheckValue(red);
            CheckValue(green);
            CheckValue(blue);

            return new Color(MakeValue(
                unchecked((byte)alpha),
                unchecked((byte)red),
                unchecked((byte)green),
                unchecked((byte)blue)));
        }
        /// <summary>
        ///   Creates a <see cref="Color" /> structure from the specified 8-bit color values (red,
        ///   green, and blue).  The alpha value is implicitly 255 (fully opaque).
        /// </summary>
        /// <param name="red">
        ///   The red component value for the new <see cref="Color" />. Valid values are 0 through 255.
        /// </param>
        /// <param name="green">
        ///   The green component value for the new <see cref="Color" />. Valid values are 0 through 255.
        /// </param>
        /// <param name="blue">
        ///   The blue component value for the new <see cref="Color" />. Valid values are 0 through 255.
        /// </param>
        /// <returns>
        ///   The <see cref="Color" /> that this method creates.
        /// </returns>
        public static Color FromArgb(int red, int green, int blue)
        {
            // Alpha is fixed at 255, so the result is fully opaque.
            return Color.FromArgb(255, red, green, blue);
        }
        #endregion Public Static Functions


        /// <summary>
        ///   Returns a hash code for this <see cref="Color" /> structure.
        /// </summary>
        /// <returns>An integer value that specifies the hash code for this <see cref="Color" />.</returns>
        public override int GetHashCode()
        {
            // The enum fields are widened through ushort so their hashes match their stored width.
            return _value.GetHashCode() ^ ((ushort)_knownColor).GetHashCode() ^ ((ushort)_flags).GetHashCode();
        }

        /// <summary>
        ///   Gets the ARGB value of this <see cref="Color" /> structure.
        /// </summary>
        /// <returns>
        ///   The 32-bit ARGB value of this <see cref="Color" />.
        /// </returns>
        public int ToArgb()
        {
            // Known colors are resolved through KnownColors, and Empty yields 0.
            return Value;
        }

        /// <summary>
        ///   Converts this <see cref="Color" /> structure to a human-readable string.
        /// </summary>
        /// <returns>
        ///   A string that is the name of this <see cref="Color" />.
        /// </returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(32);
            sb.Append(GetType().Name);
            sb.Append(" [");
            // ARGB is checked first, so a color that has both flags prints its components.
            if (IsARGB)
            {
                sb.Append("A=");
                sb.Append(A);
                sb.Append(", R=");
                sb.Append(R);
                sb.Append(", G=");
                sb.Append(G);
                sb.Append(", B=");
                sb.Append(B);
            }
            else if (IsKnownColor)
            {
                sb.Append(KnownColorValue.ToString());
            }
            else if (IsEmpty)
            {
                sb.Append("Empty");
            }
            sb.Append("]");
            return sb.ToString();
        }

        #region Internal Member Variables/Internal Properties

        /// <summary>
        ///   Gets a value byte indicating whether this instance is defined in ARGB form.
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if this instance is ARGB; otherwise, <see langword="false" />.
        /// </value>
        internal bool IsARGB
        {
            get { return ((_flags & Flags.ARGB) != 0); }
        }

        /// <summary>
        ///   Gets a value indicating whether this instance has neither an ARGB value nor a known color.
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if this instance is <see cref="Colors.Empty" />;
        ///   otherwise, <see langword="false" />.
        /// </value>
        internal bool IsEmpty
        {
            get { return _flags == Flags.None; }
        }

        /// <summary>
        ///   Gets a value indicating whether this instance is a transparent or empty color.
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if this instance is <see cref="Colors.Empty" /> or
        ///   <see cref="Colors.Transparent" />; otherwise, <see langword="false" />.
        /// </value>
        internal bool IsEmptyOrTransparent
        {
            get { return IsEmpty || (IsKnownColor && KnownColorValue == KnownColor.Transparent); }
        }

        /// <summary>
        ///   Gets a value indicating whether this instance is a known color.
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if this instance is a known color; otherwise,
        ///   <see langword="false" />.
        /// </value>
        internal bool IsKnownColor
        {
            get { return ((_flags & Flags.Known) != 0); }
        }

        /// <summary>
        ///   Gets a value indicating whether this instance is a system color.
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if this instance is a system color; otherwise,
        ///   <see langword="false" />.
        /// </value>
        internal bool IsSystemColor
        {
            // System colors are the contiguous enum range from ActiveCaption through WindowText,
            // so new entries must stay inside that range.
            get { return IsKnownColor && _knownColor >= KnownColors.FirstSystemColor && _knownColor <= KnownColors.LastSystemColor; }
        }

        /// <summary>
        ///   Gets the known color that this instance is, if it is.
        /// </summary>
        /// <value>
        ///   The known color of this instance, or <see cref="KnownColor.Transparent" /> if this
        ///   instance is not a known color.
        /// </value>
        internal KnownColor KnownColorValue
        {
            get { return _knownColor; }
        }
        #endregion Internal Member Variables/Internal Properties

        #region Internal Member Functions

        /// <summary>
        /// Weighted RGB distance that weights red by the mean red and gives green a fixed weight of
        /// 4; the result is squared and not rooted. Example: black against pure red gives rmean 127
        /// and r 255, so ((512+127)*65025)&gt;&gt;8 = 162306. Alpha is ignored.
        /// </summary>
        internal int Distance(Color other)
        {
            int red1 = R;
            int green1 = G;
            int blue1 = B;

            int red2 = other.R;
            int green2 = other.G;
            int blue2 = other.B;

            int rmean = (red1 + red2) >> 1;
            int r = red1 - red2;
            int g = green1 - green2;
            int b = blue1 - blue2;

            // The shifts by 8 divide by 256, which keeps the red and blue weights near 2 to 3
            // relative to green's 4.
            return (((512+rmean)*r*r)>>8) + 4*g*g + (((767-rmean)*b*b)>>8);
        }

        /// <summary>
        /// Lets callers pass uint hex literals such as 0xFF000000 without writing unchecked casts
        /// themselves.
        /// </summary>
        internal static Color FromArgb(uint argb)
        {
            return new Color(unchecked((int)argb));
        }

        /// <summary>
        /// Keeps the RGB of the given color and replaces its alpha; the alpha goes through the
        /// usual 0..255 check.
        /// </summary>
        internal static Color FromArgb(int alpha, Color color)
        {
            return FromArgb(alpha, color.R, color.G, color.B);
        }

        /// <summary>
        ///   Creates a named (predefined) color.
        /// </summary>
        /// <param name="color">
        ///   The predefined known <see cref="Color" /> that will be instantiated by this
        ///   method.
        /// </param>
        /// <returns>
        ///   The named <see cref="Color" /> that was requested by this method.
        /// </returns>
        internal static Color FromKnownColor(KnownColor color)
        {
            return new Color(color);
        }
        #endregion Internal Member Functions
        #region Private Properties

        /// <summary>
        /// Resolution order is ARGB bits, then the known-color lookup, then 0 for Empty.
        /// </summary>
        private int Value
        {
            get
            {
                if (IsARGB)
                {
                    return _value;
                }
                if (IsKnownColor)
                {
                    return KnownColors.ToArgb(KnownColorValue);
                }
                else
                {
                    return 0;
                }
            }
        }
        #endregion Private Properties
        #region Private Static Member Functions

        private static void CheckValue(int value)
        {
            // Out-of-range values throw instead of wrapping silently in the byte cast.
            if (value < 0 || value > 255)
            {
                throw new System.ArgumentException("Invalid RGB value.");
            }
        }

        private static int MakeValue(byte alpha, byte red, byte green, byte blue)
        {
            // Alpha shifted by 24 can set the sign bit, so opaque colors are negative ints.
            return (alpha << 24) | (red << 16) | (green << 8) | blue;
        }
        #endregion Private Static Member Functions

        #region Private Types

        /// <summary>
        /// Bit flags; the default struct has None, which marks it as empty.
        /// </summary>
        private enum Flags : ushort
        {
            None = 0,
            ARGB = 1,
            Known = 2,
        }
        #endregion Private Types

        #region Internal Nested Types

        /// <summary>
        /// Enumeration of the predefined colors.
        /// </summary>
        internal enum KnownColor : ushort
        {
            #region Public Fields
            /// <summary>
            /// Values are indexes into KnownColors.DefaultArgbs, so the order must match that array
            /// exactly.
            /// </summary>
            Transparent = 0,

            Black = 1,

            Blue = 2,

            Brown = 3,

            Cyan = 4,

            DarkGray = 5,

            Gray = 6,

            Green = 7,

            LightGray = 8,

            Lime = 9,

            Magenta = 10,

            Orange = 11,

            Purple = 12,

            Red = 13,

            White = 14,

            Yellow = 15,

            ActiveCaption = 16,

            ActiveCaptionText = 17,

            ButtonFace = 18,

            ButtonHighlight = 19,

            ButtonShadow = 20,

            Control = 21,

            ControlDark = 22,

            ControlLight = 23,

            ControlLightLight = 24,

            ControlText = 25,

            GrayText = 26,

            Highlight = 27,

            HighlightText = 28,

            InactiveCaption = 29,

            InactiveCaptionText = 30,

            Info = 31,

            InfoText = 32,

            Menu = 33,

            MenuText = 34,

            ScrollBar = 35,

            Window = 36,

            WindowFrame = 37,
            WindowText = 38,

            /// <summary>
            /// Alias for the highest value; it must move if colors are added after WindowText.
            /// </summary>
            LastColor = WindowText,
            #endregion Public Fields
        }

        /// <summary>
        /// Provides the ARGB values of the predefined colors.
        /// </summary>
        internal static class KnownColors
        {
            #region Internal Const Fields
            
            internal const KnownColor FirstKnownColor = KnownColor.Transparent;

            internal const KnownColor LastKnownColor = KnownColor.WindowText;

            /// <summary>
            /// Start of the system-color range tested by IsSystemColor.
            /// </summary>
            internal const KnownColor FirstSystemColor = KnownColor.ActiveCaption;

            /// <summary>
            /// End of the system-color range; it shares its value with LastKnownColor.
            /// </summary>
            internal const KnownColor LastSystemColor = KnownColor.WindowText;
            #endregion Internal Const Fields

            #region Internal Static Fields

            /// <summary>
            ///   The array populated with ARGB colors.
            /// </summary>
            internal static readonly int[] DefaultArgbs = new int[]
            {
			    /* Transparent */           unchecked((int)0x00FFFFFF),
                /* Black */                 unchecked((int)0xFF000000),
			    /* Blue */                  unchecked((int)0xFF0000FF),
			    /* Brown */                 unchecked((int)0xFFA52A2A),
			    /* Cyan */                  unchecked((int)0xFF00FFFF),
			    /* DarkGray */              unchecked((int)0xFFA9A9A9),
			    /* Gray */                  unchecked((int)0xFF808080),
			    /* Green */                 unchecked((int)0xFF008000),
			    /* LightGray */             unchecked((int)0xFFD3D3D3),
			    /* Lime */                  unchecked((int)0xFF00FF00),
			    /* Magenta */               unchecked((int)0xFFFF00FF),
			    /* Orange */                unchecked((int)0xFFFFA500),
			    /* Purple */                unchecked((int)0xFF800080),
			    /* Red */                   unchecked((int)0xFFFF0000),
			    /* White */                 unchecked((int)0xFFFFFFFF),
			    /* Yellow */                unchecked((int)0xFFFFFF00),
			    /* ActiveCaption */         unchecked((int)0xFF800080),
			    /* ActiveCaptionText */     unchecked((int)0xFFFFFFFF),
			    /* ButtonFace */            unchecked((int)0x33000000),
			    /* ButtonHighlight */       unchecked((int)0x66000000),
			    /* ButtonShadow */          unchecked((int)0xFF808080),
			    /* Control */               unchecked((int)0xFFE6E6E6),
			    /* ControlDark */           unchecked((int)0xFFE6E6E6),
			    /* ControlLight */          unchecked((int)0xFFF2F2F2),
			    /* ControlLightLight */     unchecked((int)0xFFF2F2F2),
			    /* ControlText */           unchecked((int)0xFF000000),
			    /* GrayText */              unchecked((int)0x66000000),
			    /* Highlight */             unchecked((int)0xFF29B8CC),
			    /* HighlightText */         unchecked((int)0xFF29B8CC),
			    /* InactiveCaption */       unchecked((int)0xFF008000),
			    /* InactiveCaptionText */   unchecked((int)0xFFFFFFFF),
			    /* Info */                  unchecked((int)0xFFF2F2F2),
			    /* InfoText */              unchecked((int)0xFF000000),
			    /* Menu */                  unchecked((int)0xFFF2F2F2),
			    /* MenuText */              unchecked((int)0xFF000000),
			    /* ScrollBar */             unchecked((int)0xFFF2F2F2),
			    /* Window */                unchecked((int)0xFFFFFFFF),
			    /* WindowFrame */           unchecked((int)0xFFFFFFFF),
			    /* WindowText */            unchecked((int)0xFF000000),
            };
            #endregion Internal Static Fields

            #region Internal Static Functions
            /// <summary>
            /// Resolves from the static table without touching the graphics provider; Window and
            /// WindowText are overridden by DefaultSystemColors when those hold ARGB values.
            /// </summary>
            internal static int GetArgb(KnownColor knownColor)
            {
                if (knownColor == KnownColor.Window)
                {
                    if (!DefaultSystemColors.Window.IsKnownColor)
                    {
                        return DefaultSystemColors.Window.ToArgb();
                    }
                }
                else if (knownColor == KnownColor.WindowText)
                {
                    if (!DefaultSystemColors.WindowText.IsKnownColor)
                    {
                        return DefaultSystemColors.WindowText.ToArgb();
                    }
                }
                // The index relies on the enum values matching the table order; a value outside
                // the range throws.
                return DefaultArgbs[(ushort)knownColor];
            }

            /// <summary>
            /// Created on first use and then cached for every later known-color lookup.
            /// </summary>
            private static ChartSource _graphicsCore = null;

            /// <summary>
            /// Same Window and WindowText overrides as GetArgb, but other colors are resolved by
            /// the current graphics provider and not by the table.
            /// </summary>
            internal static int ToArgb(KnownColor knownColor)
            {
                if (knownColor == KnownColor.Window)
                {
                    if (!DefaultSystemColors.Window.IsKnownColor)
                    {
                        return DefaultSystemColors.Window.ToArgb();
                    }
                }
                else if (knownColor == KnownColor.WindowText)
                {
                    if (!DefaultSystemColors.WindowText.IsKnownColor)
                    {
                        return DefaultSystemColors.WindowText.ToArgb();
                    }
                }
                
                // The lazy creation has no lock, so concurrent first calls may each create a
                // source.
                if (_graphicsCore == null)
                    _graphicsCore = GraphicsProvider.GetCurrent().CreateChartSource();
                
                return _graphicsCore.ArgbFromKnownColor(knownColor);
            }
            #endregion Internal Static Functions
        }
        #endregion Internal Nested Types
    }
}
