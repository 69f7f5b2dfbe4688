namespace Delta.Rendering.Basics.Fonts
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using Delta.Graphics;
    using Delta.Rendering.Basics.Materials;
    using Delta.Rendering.Enums;
    using Delta.Rendering.Helpers;
    using Delta.Rendering.Resources;
    using Delta.Utilities.Datatypes;
    using Delta.Utilities.Xml;
    using BralaVan;
    using Delta.ContentSystem;
    using Delta.Utilities.Helpers;
    using Delta.ContentSystem.Xml;
    using Delta.ContentSystem.Graphics.ShaderFeatures;

    #endregion

    /// <summary>
    /// Represents a font, it specifies the look of a string when drawn with it
    /// </summary>
    public class Font : XmlContent
    {
        #region Constants and Fields

        /// <summary>
        /// Style used for fonts created through GetFont
        /// </summary>
        private const FontStyle DefaultStyle = FontStyle.AddColorOutline | FontStyle.AddOutline;

        /// <summary>
        /// Minimum font size
        /// </summary>
        private const int MinFontSize = 8;

        /// <summary>
        /// Maximum font size
        /// </summary>
        private const int MaxFontSize = 50;

        /// <summary>
        /// The default font
        /// </summary>
        private static Font defaultFont;

        /// <summary>
        /// The possible font sizes
        /// </summary>
        private static List<int> fontSizes;

        /// <summary>
        /// Contains the cached fonts by name, size and draw layer
        /// </summary>
        private static Dictionary<string, Font> fontMap;

        /// <summary>
        /// The name of the font
        /// </summary>
        private string fontName;

        /// <summary>
        /// The font size
        /// </summary>
        private int fontSize;

        /// <summary>
        /// The font style
        /// </summary>
        private FontStyle style;

        /// <summary>
        /// Line height in pixels for this font
        /// </summary>
        private int lineHeightPixels;

        /// <summary>
        /// Space between the letters
        /// </summary>
        private int trackingPercentage;

        #endregion

        #region Properties

        /// <summary>
        /// The default font (Verdana, size 12)
        /// </summary>
        public static Font Default
        {
            get
            { 
                if( defaultFont == null)
                {
                    // This uses only AddOutline, while fonts from GetFont use DefaultStyle. The
                    // style is part of the content name, so the default loads different XML from a
                    // Verdana font created through GetFont.
                    defaultFont = new Font("Verdana", 12, FontStyle.AddOutline);
                }

                return defaultFont;
            }
        }

        /// <summary>
        /// Changes with the language setting
        /// </summary>
        public static string GameFontName
        {
            get
            {
                string name = "SoulcraftFont";

                // The language strings must match Settings.Language exactly. Any other value keeps
                // the base font name.
                if ( Settings.Language == "Chinese" )
                {
                    name = "Chinese" + name;
                }
                else if( Settings.Language == "Korean" )
                {
                    name = "Korea" + name;
                }

                return name;
            }
        }

        /// <summary>
        /// The FontMap to store the fonts
        /// </summary>
        private static Dictionary<string, Font> FontMap
        {
            get
            {
                // The first access also fills the size list, because GetScaledFontSize and GetFont
                // both rely on it.
                if( fontMap == null )
                {
                    Initialize();
                    fontMap = new Dictionary<string, Font>();
                }

                return fontMap;
            }
        }

		/// <summary>
		/// Gets the default font.
		/// </summary>
		/// <returns>The default font.</returns>
        public static Font GetDefaultFont(RenderLayer drawLayer)
        {
            Font font = null;
			// This key has no size part, unlike the keys built in GetFont, so it cannot collide
			// with a sized entry of the same name.
			string identifier = Default.FontName + "_" + drawLayer.ToString ();
            if ( FontMap.TryGetValue( identifier, out font ) )
            {
                return font;
            }
        
            // Clone builds a fresh font whose DrawLayer is Text, so the layer must be set before
            // the font is cached.
            Font newFont =Default.Clone();
			newFont.DrawLayer = drawLayer;   
			FontMap.Add( identifier, newFont );
		
            return newFont;
        }

        /// <summary>
        /// Gets font with same params but different DrawLayer
        /// </summary>
        /// <param name="font"></param>
        /// <param name="drawLayer"></param>
        /// <returns></returns>
        public static Font GetFont(Font font, RenderLayer drawLayer)
        {
            // Returns the same instance when the layer already matches. Otherwise the font is
            // looked up by its name and size, which go through the even-size and clamp rules
            // again.
            if (font.DrawLayer == drawLayer)
            {
                return font;
            }
            return GetFont(font.FontName, font.FontSize, drawLayer);
        }

        /// <summary>
        /// Gets the specified font with size modification.
        /// </summary>
        /// <param name="fontName">The target font name.</param>
        /// <param name="lineHeight">The target font lineHeight.</param>
        /// <param name="drawLayer">The text draw layer</param>
        /// <returns>The font found.</returns>
        public static Font GetFont(string fontName, float lineHeight, RenderLayer drawLayer)
        {
            // The line height is in screen-relative units, and multiplying by 1024 turns it into a
            // pixel-like size before screen scaling. For example, 0.02 becomes 20 (20.48
            // truncated), which GetScaledFontSize then scales and snaps.
            return GetFont(fontName, GetScaledFontSize((int)(lineHeight*1024)), drawLayer);
        }

        /// <summary>
        /// Gets the specified font with size modification.
        /// </summary>
        /// <param name="fontName">The target font name.</param>
        /// <param name="fontSize">The target font size.</param>
        /// <param name="drawLayer">The text draw layer</param>
        /// <returns>The font found.</returns>
        /// <remarks>
        /// Odd sizes are truncated to the next smaller even size (127 => 126).
        /// Sizes are clamped to the range MinFontSize to MaxFontSize.
        /// Fonts are stored in a dictionary so that every font is only created once.
        /// </remarks>
        public static Font GetFont(string fontName, int fontSize, RenderLayer drawLayer)
        {
			// Any request naming the default face ignores fontSize and returns the size-12 default
			// for that layer.
			if ( fontName == Font.Default.FontName ) {
				return GetDefaultFont ( drawLayer );
			}
		
            // Only even sizes are cached, so a request for 13 shares the size-12 font. A negative
            // odd size also steps down, for example -3 to -4, and is then clamped up to
            // MinFontSize.
            if(fontSize%2 != 0)
            {
                fontSize--;
            }

            // The clamp range 8..50 lies inside the constructor's accepted range 5..72, so fonts
            // created here never throw ArgumentOutOfRangeException.
            if (fontSize < MinFontSize)
            {
                fontSize = MinFontSize;
            }
            else if (fontSize > MaxFontSize)
            {
                fontSize = MaxFontSize;
            }
        
            Font font = null;
			// The key joins name, size and layer, so each combination is created and loaded only
			// once. The same face on two layers gives two separate instances.
			string identifier = fontName + "_" + fontSize + "_" + drawLayer.ToString();
            if (FontMap.TryGetValue(identifier, out font))
            {
                return font;
            }
            
            Font newFont = new Font(fontName, fontSize, DefaultStyle);
            newFont.DrawLayer = drawLayer;            
            FontMap.Add(identifier, newFont);
            
			return newFont;
        }

        /// <summary>
        /// Scales a fontsize. If the fontsize is the font size is all right it will be returned without any change. 
        /// Otherwise the next smaller suitable font size will be returned.
        /// </summary>
        /// <param name="originSize">The origin size before modifying.</param>
        /// <returns>The modified size.</returns>
        public static int GetScaledFontSize(int originSize)
        {
            // Sizes are tuned for a 1280-pixel-wide screen and grow or shrink with the actual
            // width. For example, 20 at a width of 1920 becomes 30, and at 1024 it becomes 16.
            int fontSize = (int)(originSize * (Screen.ActualWidth / 1280f));

            if( fontSizes == null )
            {
                Initialize();
            }

            // Picks the largest listed size not above the scaled value, so 31 gives 30 and 29
            // gives 28. Anything below 8 gives 8. A value above 50 never breaks the loop and comes
            // back unchanged; GetFont clamps it afterwards.
            for (int i = 0; i < fontSizes.Count; i++)
            {
                if (fontSize < fontSizes[i])
                {
                    int pick = i - 1;
                    if(pick < 0)
                    {
                        pick = 0;
                    }
                    fontSize = fontSizes[pick];
                    break;
                }
            }

          
            return fontSize;
        }

        /// <summary>
        /// Clears the font map.
        /// </summary>
        public static void Clear()
        {
            // Entries are dropped from the cache but not disposed here, so fonts already handed
            // out stay usable.
            FontMap.Clear();
        }

        /// <summary>
        /// Initializes the list of possible font sizes
        /// </summary>
        private static void Initialize()
        {
            // Produces 8, 10, ... 50, which is 22 ascending even sizes. GetScaledFontSize depends
            // on this ascending order.
            fontSizes = new List<int>();
            for (int i = MinFontSize; i <= MaxFontSize; i += 2)
            {
                fontSizes.Add(i);
            }
        }
        #endregion
        
        #region Properties

        /// <summary>
        /// Gets the line height
        /// </summary>
        public float LineHeight { get; private set; }

        /// <summary>
        /// The render layer the text is drawn on (Screen, 3D, GUI ect)
        /// </summary>
        public RenderLayer DrawLayer { get; private set; }

        /// <summary>
        /// Gets the font size
        /// </summary>
        public int FontSize
        {
            get
            {
                return this.fontSize;
            }
        }

        /// <summary>
        /// Gets the font name
        /// </summary>
        public string FontName
        {
            get
            {
                return this.fontName;
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the Font class
        /// </summary>
        /// <param name="setFontName">the name of the font face</param>
        /// <param name="setFontSize">point size in the range 5 to 72</param>
        /// <param name="setFontStyle">Font Style. Can be added of substract glows and shadows</param>
        public Font( string setFontName, int setFontSize, FontStyle setFontStyle )
            : this( setFontName, setFontSize, setFontStyle, 0 ) 
        {
        }
        

        #region Im/Export

        private List<BaseMaterial> materialList = new List<BaseMaterial>();
        private Dictionary<char, Glyph> glyphDictionary = new Dictionary<char, Glyph>();
        private Dictionary<char, Dictionary<char, int>> kernDictionary = new Dictionary<char, Dictionary<char, int>>();

        /// <summary>
        /// Initializes a new instance of the Font class
        /// </summary>
        /// <param name="setFontName">the name of the font face</param>
        /// <param name="setFontSize">point size in the range 5 to 72</param>
        /// <param name="setFontStyle">Font Style. Can be added of substract glows and shadows</param>
        /// <param name="trackingPercentage">100 will sperate the letters evenly</param>
        public Font( string setFontName, int setFontSize, FontStyle setFontStyle, int trackingPercentage )
            : base( setFontName + "_" + setFontSize + "_" + ((int) setFontStyle) + "_Font", ContentType.Xml )
        {
            DrawLayer = RenderLayer.Text;

            if (setFontSize < 5 || setFontSize > 72)
            {
                throw new ArgumentOutOfRangeException("setFontPointSize", "Font size must be in valid range (5-72): " + setFontSize);
            }

            this.trackingPercentage = trackingPercentage;
            this.fontName = setFontName;
            this.fontSize = setFontSize;
            this.style = setFontStyle;
            // This is a first estimate of about 1.33 pixels per point, for example 12 gives 15
            // after truncation. It is replaced by the XML LineHeight attribute once the data
            // loads.
            this.lineHeightPixels = (int) ( setFontSize * 1.33f );

            // LineHeight is valid before the font data arrives, so text layout can be measured
            // early.
            CalculateLineHeight();
        }

        public Font(System.IO.BinaryReader reader)
            : base("<default>", ContentType.Xml)
        {
            DrawLayer = RenderLayer.Text;
        }

        /// <summary>
        /// Calculates the line height for this font
        /// </summary>
        private void CalculateLineHeight()
        {
            // The value depends on the current screen size, which is why it is recomputed on
            // window resize.
            this.LineHeight =
                Screen.ToQuadraticSpace(new Size(0, lineHeightPixels)).Height;
        }

        /// <summary>
        /// Loads the specified content path.
        /// </summary>
        /// <param name="relativeContentPath">The relative content path.</param>
        /// <returns></returns>
        protected override object LoadData(string relativeContentPath)
        {
            return base.LoadData(relativeContentPath);
        }

        /// <summary>
        /// Updates the data.
        /// </summary>
        /// <param name="updatedContentHandle">The updated content handle.</param>
        protected override void UpdateData(object updatedContentHandle)
        {
            base.UpdateData(updatedContentHandle);

            XmlNode rootNode = this.XmlData;
            if(rootNode == null)
            {
                // Returning here leaves the glyph and material lists empty. Write then returns 0
                // for every call because XmlData is null.
                Log.Warning("Unable to load font data, FontRootNode is not set and we seem to have no fallback there working either ;(\nFont rendering is completely disabled now, please make sure that at least the fallback as defined in Graphic.InfoFont works.");
                return;
            }

            try
            {
                if (rootNode.Name != "Font")
                    throw new NotSupportedException("This xml file is not a font, unable to load font data! rootNode.Name=" + rootNode.Name);

                // If the attribute is missing, the point size is used as the pixel line height.
                this.lineHeightPixels = rootNode.GetAttributeAs<int>("LineHeight", this.fontSize);

                // Clearing first allows UpdateData to run again on reload without duplicate-key
                // exceptions from the dictionaries.
                materialList.Clear();
                glyphDictionary.Clear();
                kernDictionary.Clear();

                List<Size> bitMapSize = new List<Size>();
                
                foreach (XmlNode node in rootNode.Children)
                {
                    string setName;
                    int width;
                    int height;

                    switch (node.Name)
                    {
                        case "Bitmap":
                            setName = node.GetAttribute("Filename");
                            width = node.GetAttributeAs<int>("Width", 1);
                            height = node.GetAttributeAs<int>("Height", 1);
                            bitMapSize.Add(new Size(width, height));

                            BaseMaterial newMaterial = new Material(Image.Create(setName), Shader.Create(ShaderFeatureFlags.Texture | ShaderFeatureFlags.Fading)) { DrawLayer = RenderLayer.Text };
                            materialList.Add(newMaterial);
                            break;
                        case "Glyphs":
                            foreach (XmlNode glyphNode in node.Children)
                            {
                                // Bitmap elements must come before Glyphs in the XML, because each
                                // glyph needs a bitmap's size to build its UVs.
                                if (materialList.Count == 0)
                                {
                                    throw new NotSupportedException("We cannot add and calculate font glyphs with no bitmap fonts defined. The font xml data is not complete!");
                                }

                                char c = glyphNode.GetAttributeAs<char>("char", ' ');

                                Glyph glyph = new Glyph
                                                  {
                                                      BitmapNumber = glyphNode.GetAttributeAs<int>("bitmap", 0),
                                                      uv = Rectangle.FromColladaString(glyphNode.GetAttribute("uv")),
                                                      LeftSideBearingPixels = glyphNode.GetAttributeAs<float>("leftBearing", 0f),
                                                      HasKernDistances = false
                                                  };

                                // An index past the last bitmap is redirected to the last one, so
                                // later indexing into materialList and bitMapSize stays in range.
                                if (glyph.BitmapNumber >= materialList.Count)
                                {
                                    Log.Warning("Unable to use BitmapNumber=" + glyph.BitmapNumber + " for this glyph because we only have " + materialList.Count + " font bitmaps. Reseting BitmapNumber to " + (materialList.Count - 1));
                                    glyph.BitmapNumber = materialList.Count - 1;
                                }

                                // The default advance is the glyph width minus 2, and 1 is then
                                // added to every advance, read or defaulted. For example, a uv
                                // width of 20 with no attribute gives 19.
                                glyph.AdvanceWidthPixels = 1 + glyphNode.GetAttributeAs<float>("advanceWidth", (glyph.uv.Width - 2));
                                Size bitSize = bitMapSize[glyph.BitmapNumber];

                                glyph.BitmapUv = Rectangle.BuildUVRectangle(glyph.uv, bitSize);

                                // Add throws on a repeated character. The outer catch then logs
                                // the error and leaves the font with only the glyphs read so far.
                                glyphDictionary.Add(c, glyph);
                            }
                            break;
                        
                        case "Kernings":
                            foreach (XmlNode kernNode in node.Children)
                            {
                                char firstCharacter = kernNode.GetAttributeAs<char>("first", ' ');
                                char secondCharacter = kernNode.GetAttributeAs<char>("second", ' ');
                                
                                int distance = kernNode.GetAttributeAs<int>("distance", 0);

                                Dictionary<char, int> kernLookupTable;

                                if (kernDictionary.ContainsKey(firstCharacter))
                                {
                                    kernLookupTable = kernDictionary[firstCharacter];
                                }
                                else
                                {
                                    kernLookupTable = new Dictionary<char, int>();
                                    kernDictionary.Add(firstCharacter, kernLookupTable);
                                }

                                // For a repeated pair, the first distance read is kept and later
                                // ones are ignored.
                                if (!kernLookupTable.ContainsKey(secondCharacter))
                                {
                                    kernLookupTable.Add(secondCharacter, distance);
                                }
                            }
                            break;
                    }
                }

                //set to true if kern distances available
                foreach (char c in this.glyphDictionary.Keys)
                {
                    if(kernDictionary.ContainsKey(c))
                    {
                        this.glyphDictionary[c].HasKernDistances = true;
                    }
                }

                this.CalculateLineHeight();

                // The handler keeps LineHeight in step with the window size. Dispose removes it.
                Application.Window.ResizeEvent += CalculateLineHeight;
            }
            catch (Exception ex)
            {
                // Load failures are logged rather than rethrown, so a font can remain partly
                // loaded and still be used.
                Log.Warning(string.Format("Failed to load font data for {0}: {1}", Name, ex));
            }
        }
        public override void Dispose()
        {
            base.Dispose();

            // Unregister event
            Application.Window.ResizeEvent -= CalculateLineHeight;
        }

        /// <summary>
        /// Loads the fallback data.
        /// </summary>
        /// <returns></returns>
        protected override object LoadFallbackData()
        {
            // No fallback exists, so a missing file leaves XmlData null and the warning above is
            // logged.
            return null;
        }

        /// <summary>
        /// Returns the horizontal kern distance between the characters left and right
        /// </summary>
        /// <param name="chLeft">left character</param>
        /// <param name="chRight">right character</param>
        /// <returns>Returns the kern distance</returns>
        private int CalcKern(char chLeft, char chRight)
        {
            if(kernDictionary.ContainsKey(chLeft))
            {
                Dictionary<char, int> kernLookupTable = kernDictionary[chLeft];

                if (kernLookupTable.ContainsKey(chRight))
                {
                    return kernLookupTable[chRight];
                }
            }
            return 0;
        }
        #endregion

        #region Writing

        /// <summary>
        /// Calculates the length of the given text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>The length of the given text.</returns>
        public float TextWidth(string text)
        {
            // This runs the full layout with render set to false. Rectangle.One has a center that
            // passes the on-screen test, and Center alignment matches how the Write overloads use
            // this width. The result is in screen-relative units.
            return Write(Rectangle.One, Rectangle.One, text, Color.White, 0, TextAlignmentType.Center, 1, false);
        }

        /// <summary>
        /// Writes the specified text to the given position
        /// </summary>
        /// <param name="position">position which is the center of the drawn text</param>
        /// <param name="text">text to draw</param>
        /// <returns>Width of the written text</returns>
        public float Write(Point position, string text)
        {
            float textScreenWidth = TextWidth(text);
            Rectangle rect = Rectangle.FromCenter(position, new Size(textScreenWidth, LineHeight));

            return Write(rect, Rectangle.One, text, Color.White, 0, TextAlignmentType.Center, textScreenWidth, true);
        }

        /// <summary>
        /// Writes the specified text to the given position
        /// </summary>
        /// <param name="position">position which is the center of the drawn text</param>
        /// <param name="text">text to draw</param>
        /// <param name="alignment">The alignment the text uses</param>
        /// <returns>Width of the written text</returns>
        public float Write(Point position, string text, TextAlignmentType alignment)
        {
            Size size = new Size(TextWidth(text), LineHeight);

            Rectangle rect = alignment == TextAlignmentType.Center
                                 ? Rectangle.FromCenter(position, size)
                                 : new Rectangle(position, size);

            return Write(rect, Rectangle.One, text, Color.White, 0, alignment, size.Width, true);
        }

        /// <summary>
        /// Writes the specified text to the given position width the given color.
        /// </summary>
        /// <param name="position">position which is the center of the drawn text</param>
        /// <param name="text">text to draw</param>
        /// <param name="textColor">color of the text</param>
        /// <returns>Width of the written text</returns>
        public float Write(Point position, string text, Color textColor)
        {
            float textScreenWidth = TextWidth(text);
            Rectangle rect = Rectangle.FromCenter(position, new Size(textScreenWidth, LineHeight));

            return Write(rect, Rectangle.One, text, textColor, 0, TextAlignmentType.Center, textScreenWidth, true);
        }

        /// <summary>
        /// Writes the specified text to the given position width the given color and rotation
        /// </summary>
        /// <param name="position">position which is the center of the drawn text</param>
        /// <param name="text">text to draw</param>
        /// <param name="textColor">color of the text</param>
        /// <param name="rotation">rotation of the text IN RADIAN!</param>
        /// <returns>Width of the written text</returns>
        public float Write(Point position, string text, Color textColor, float rotation)
        {
            float textScreenWidth = TextWidth(text);
            Rectangle rect = Rectangle.FromCenter(position, new Size(textScreenWidth, LineHeight));

            return Write(rect, Rectangle.One, text, textColor, rotation, TextAlignmentType.Center, textScreenWidth, true);
        }

        /// <summary>
        /// Writes the specified text to the given position width the given color and rotation
        /// </summary>
        /// <param name="rect">position which is the center of the drawn text</param>
        /// <param name="text">text to draw</param>
        /// <param name="textColor">color of the text</param>
        /// <param name="rotation">rotation of the text IN RADIAN!</param>
        /// <param name="alignment">The alignment the text uses</param>
        /// <returns>Width of the written text</returns>
        public float Write(Rectangle rect, string text, Color textColor, float rotation,
                           TextAlignmentType alignment)
        {
            float textScreenWidth = TextWidth(text);

            return Write(rect, Rectangle.One, text, textColor, rotation, alignment, textScreenWidth, true);
        }

        /// <summary>
        /// Writes the specified text to the given position width the given color and rotation
        /// </summary>
        /// <param name="rect">position which is the center of the drawn text</param>
        /// <param name="clipArea">The clip area.</param>
        /// <param name="text">text to draw</param>
        /// <param name="textColor">color of the text</param>
        /// <param name="rotation">rotation of the text IN RADIAN!</param>
        /// <param name="alignment">The alignment the text uses</param>
        /// <returns>Width of the written text</returns>
        public float Write(Rectangle rect, Rectangle clipArea, string text, Color textColor, float rotation,
                           TextAlignmentType alignment)
        {
            float textScreenWidth = TextWidth(text);

            return Write(rect, clipArea, text, textColor, rotation, alignment, textScreenWidth, true);
        }
        
        /// <summary>
        /// Writes top left aligned text in white color on the screen area
        /// </summary>
        /// <param name="text">text to draw</param>
        /// <returns>Returns the width of the drawn text</returns>
        public float WriteTopLeft( string text )
        {
            return Write( Screen.Area, Rectangle.One, text, Color.White, 0, TextAlignmentType.TopLeft, 1, true );
        }
        
        /// <summary>
        /// Writes the specified text with all features
        /// </summary>
        /// <param name="rect">the destination rectangle</param>
        /// <param name="clipArea">The clip area.</param>
        /// <param name="text">text to draw</param>
        /// <param name="textColor">color of the text</param>
        /// <param name="rotation">rotation of the text IN RADIAN!</param>
        /// <param name="alignment">The alignment the text uses</param>
        /// <param name="textScreenWidth">The width of the drawn text</param>
        /// <param name="render">If set toe true the text will be drawn</param>
        /// <returns>Width of the written text</returns>
        private float Write(Rectangle rect, Rectangle clipArea, string text, Color textColor, float rotation, TextAlignmentType alignment, float textScreenWidth, bool render)
        {
            // Empty text and a font with no loaded data or no bitmaps both measure and draw as 0.
            if (string.IsNullOrEmpty(text) || this.XmlData == null || this.materialList.Count == 0)
            {
                return 0;
            }

            // Check for onscreen
            if(!CheckRectangle.Intersects(rect.Center))
            {
                return 0;
            }

            char charL = '\0';

            // Apply rotate
            Point corner = new Point(textScreenWidth / 2.0f, 0);
            Point up = new Point(1.0f, 0);
            if (rotation != 0)
            {
                corner.Rotate(rotation);
                up.Rotate(rotation);
            }

            // Get position of text (considering alignment)
            Point drawPos = alignment == TextAlignmentType.Center 
                                ? (rect.Center - corner)
                                : rect.Position;

            // If text is centered vertically we assume our left/right alignment may also be vertically centered
            if (alignment == TextAlignmentType.Left)
            {
                // Left and Right alignment center a single line vertically in the rectangle
                // instead of using its top.
                drawPos.Y = rect.Center.Y - LineHeight * 0.5f;
            }

            if (alignment == TextAlignmentType.Right)
            {
                drawPos.Y = rect.Center.Y - LineHeight * 0.5f;
                drawPos.X = rect.Right - this.TextWidth(text);
            }

            Size currentPixelSize = Screen.ToQuadraticSpace(Size.One);
            // After scaling, one unit of currentXPos is one pixel along the rotated baseline.
            up *= (Point)currentPixelSize;

            float currentXPos = 0;
            bool firstLetter = true;

            foreach (char ch in text)
            {
                if (ch == '\n')
                {
                  // A new line restarts at the rectangle's left edge without rotation. Resetting
                  // charL stops kerning across the line break.
                  drawPos.X = rect.X;
                  drawPos.Y += LineHeight;
                  currentXPos = 0;
                  charL = '\0';
                }
                else if (ch >= ' ')
                {
                    Glyph glyph;
                    if (this.glyphDictionary.TryGetValue(ch, out glyph))
                    {
                        if (glyph.HasKernDistances)
                        {
                            // At the start of a line the left character is '\0', which normally
                            // has no kerning entry, so nothing is added.
                            currentXPos += CalcKern(charL, ch);
                        }

                        // The first glyph's left bearing is skipped so the text starts flush with
                        // its position.
                        if (firstLetter)
                        {
                            firstLetter = false;
                        }
                        else
                        {
                            currentXPos += glyph.LeftSideBearingPixels;
                        }
                        // With Center alignment, half the advance is added before drawing and half
                        // after. The glyph rectangle is then centered on that midpoint. Other
                        // alignments add the full advance afterwards and place the rectangle by
                        // its corner.
                        if (alignment == TextAlignmentType.Center)
                        {
                            currentXPos += glyph.AdvanceWidthPixels * 0.5f;
                        }

                        if (trackingPercentage != 0)
                        {
                            // Tracking is a percentage of each glyph's advance. For example, an
                            // advance of 20 at 50 adds 10 pixels.
                            currentXPos += glyph.AdvanceWidthPixels * trackingPercentage / 100;
                        }

                        if (glyph.uv.Width > 0 && ch != ' ')
                        {
                            Size glyphSize = glyph.uv.Size * currentPixelSize;
                            // The position is truncated to a whole pixel before drawing, and the
                            // truncated value carries on to the next glyph.
                            currentXPos = (int)currentXPos;
                            Point glyphPos = drawPos + up * currentXPos;

                            Rectangle glyphRect = alignment == TextAlignmentType.TopLeft ||
                                                  alignment == TextAlignmentType.Left || 
                                                  alignment == TextAlignmentType.Right
                                                      ? new Rectangle(glyphPos, glyphSize)
                                                      : Rectangle.FromCenter(glyphPos, glyphSize);

                            if (render)
                            {
                                // draw
                                BaseMaterial material = materialList[glyph.BitmapNumber];
                                if (this.DrawLayer == RenderLayer.Dynamic)
                                {
                                    // Only the Dynamic layer receives the clip area. Other layers
                                    // draw without clipping.
                                    MaterialManager.dynamicManager.Add(material, glyphRect, clipArea, rotation, textColor, glyph.BitmapUv);
                                }
                                else
                                {
                                    // The manager keeps six slots per render layer, one per blend
                                    // mode, so the index is layer times six plus blend mode.
                                    MaterialManager.layers[(int)DrawLayer * 6 + (int)material.blendMode].Add(material, glyphRect, rotation, textColor, glyph.BitmapUv);
                                }
                            }
                        }
                        if (alignment == TextAlignmentType.Center)
                        {
                            currentXPos += glyph.AdvanceWidthPixels * 0.5f;
                        }
                        else
                        {
                            currentXPos += glyph.AdvanceWidthPixels;
                        }

                        charL = ch;
                    }
                }
            }
            // The pixel count is converted back to screen-relative width. With newlines, this is
            // the width of the last line only.
            return (currentXPos*currentPixelSize.Width);
        }

        /// <summary>
        /// Clones the instance of the font.
        /// </summary>
        /// <returns></returns>
        public Font Clone()
        {
            // The tracking percentage is not passed on, and DrawLayer returns to Text.
            return new Font(this.fontName, this.fontSize, this.style);
        }
        #endregion

        /// <summary>
        /// Rectangle required to draw at least one pixel
        /// </summary>
        private static Rectangle CheckRectangle = new Rectangle(-2, -2, 4, 4);

        /// <summary>
        /// Per-character layout data. uv is in bitmap pixels, BitmapUv is the same area normalised
        /// to its bitmap, and the widths are in pixels.
        /// </summary>
        public class Glyph
        {
            public int BitmapNumber;
            public Rectangle uv;
            public float AdvanceWidthPixels;
            public float LeftSideBearingPixels;
            public Rectangle BitmapUv;
            public bool HasKernDistances;
        }
    }
}
