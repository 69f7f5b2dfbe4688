using System;
using System.Collections.Generic;
using Delta.ContentSystem;
using Delta.ContentSystem.Graphics;
using ShaderFeatures = Delta.ContentSystem.Graphics.ShaderFeatures;
using Delta.ContentSystem.Xml;
using BralaVan;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;
using Delta.Utilities.Xml;
using Delta.Rendering;
using System.IO;
using Delta.Rendering.Basics.Materials;
using Delta.Rendering.Enums;
using Delta.Graphics;
using Color = Delta.Utilities.Datatypes.Color;
using Rectangle = Delta.Utilities.Datatypes.Rectangle;

namespace Delta.Rendering.Basics.Fonts
{
    /// <summary>
    /// Class for rendering text in the engine.
    /// </summary>
    public class Font : XmlContent
    {
        #region Variables
        /// <summary>
        /// Style passed to every font created through GetFont; it is part of the content name of
        /// fonts not rendered as distance fields.
        /// </summary>
        private const FontStyle DefaultStyle = FontStyle.Bold | FontStyle.HighContrast;
        private string fontName;
        private bool useDistanceFieldRendering;
        private int fontSize;
        private float fontSizeScale;
        private FontStyle style;
        private int lineHeightPixels;
        private int trackingPercentage;
        private const int MinFontSize = 8;
        private const int MaxFontSize = 800;

        /// <summary>
        /// Created on first access of Default; GetDefaultFont hands out clones of it per draw
        /// layer, never this instance.
        /// </summary>
        private static Font defaultFont = null; 
        public static Font Default // lazy load it
        {
            get
            {
                if (defaultFont == null)
                    defaultFont = new Font("Verdana", 12, FontStyle.AddOutline);

                return defaultFont;
            }
        }

        /// <summary>
        /// Font which should be used in the game!
        /// </summary>
        public static string GameFontName { get { return "HeroesOfSoulcraftFont"; } }

        private static List<int> fontSizes;
        private static Dictionary<string, Font> fontMap;

        /// <summary>Returns the Fontsize of the font.</summary>
        public int FontSize { get { return fontSize; } }

        /// <summary>Returns the Fontname of the font.</summary>
        public string FontName { get { return fontName; } }

        /// <summary>
        /// Gets or sets the font height
        /// <remarks>It is recalculated in normalized screenspace on a resolution change.</remarks>
        /// </summary>
        public float LineHeight { get; private set; }

        /// <summary>
        /// Gets or sets when this font should be rendered
        /// </summary>
        public RenderLayer DrawLayer { get; set; }

        #endregion

        #region Public + Static Methods

        /// <summary>
        /// Default Font as fallback. If we are not able to create any other font, we at least need one font in every case.
        /// </summary>
        /// <param name="drawLayer">Render Layer</param>
        /// <returns></returns>
        public static Font GetDefaultFont(RenderLayer drawLayer)
        {
            Font font = null;
            // The default font is cached per draw layer only, with no size in the key, so every
            // request for it shares one size.
            string fontKey = Default.FontName + "_" + drawLayer.ToString();
            if (FontMap.TryGetValue(fontKey, out font))
                return font;

            // A clone is used so that setting DrawLayer here does not change the shared Default
            // instance or other layers.
            Font newFont = Default.Clone();
            newFont.DrawLayer = drawLayer;
            FontMap.Add(fontKey, newFont);
            return newFont;
        }

        /// <summary>
        /// Return a Font object that represents the specified font, FontStyle and fontSize.
        /// This is usually a cached object, so the same Font may be returned for a given input. 
        /// </summary>
        /// <param name="font">Font original</param>
        /// <param name="drawLayer">Render Layer</param>
        /// <returns>A Font object that represents the input</returns>
        public static Font GetFont(Font font, RenderLayer drawLayer)
        {
            // Same layer means the passed instance is returned as is, even if it was never put in
            // the cache.
            if (font.DrawLayer == drawLayer)
                return font;

            return GetFont(font.FontName, font.FontSize, drawLayer);
        }

        /// <summary>
        /// Return a Font object that represents the specified font, FontStyle and fontSize.
        /// This is usually a cached object, so the same Font may be returned for a given input. 
        /// </summary>
        /// <param name="fontName">Name of the font to look up and load.</param>
        /// <param name="lineHeight">Height of the font in normalized screenspace units</param>
        /// <param name="drawLayer">Render Layer</param>
        /// <returns>A Font object that represents the input</returns>
        public static Font GetFont(string fontName, float lineHeight, RenderLayer drawLayer)
        {
            // Line height is taken in units of 1/1024, then scaled to the screen width; for
            // example 0.03 gives 30 before scaling.
            return GetFont(fontName, GetScaledFontSize((int)(lineHeight * 1024f)), drawLayer);
        }

        /// <summary>
        /// Return a Font object that represents the specified font, FontStyle and fontSize.
        /// This is usually a cached object, so the same Font may be returned for a given input. 
        /// </summary>
        /// <param name="fontName">Name of the font to look up and load.</param>
        /// <param name="fontSize">Font point size.</param>
        /// <param name="drawLayer">Render Layer</param>
        /// <returns>A Font object that represents the input</returns>
        public static Font GetFont(string fontName, int fontSize, RenderLayer drawLayer)
        {
            // Requests for the default font name ignore fontSize and always return the per layer
            // default clone.
            if (fontName == Default.FontName)
                return GetDefaultFont(drawLayer);

            // Odd sizes are rounded down to even so they match the cached steps of 8, 10, 12 and
            // so on; for example 13 becomes 12.
            if (fontSize % 2 != 0)
                fontSize--;

            // Clamped after the even rounding; both limits are even, so the result stays even.
            if (fontSize < MinFontSize)
                fontSize = MinFontSize;
            else if (fontSize > MaxFontSize)
                fontSize = MaxFontSize;

            Font font = null;
            // The key holds the size after rounding and clamping, so 13 and 12 share one cached
            // font.
            string fontKey = fontName + "_" + fontSize + "_" + drawLayer.ToString();

            if (FontMap.TryGetValue(fontKey, out font))
                return font;

            // Only the game font is loaded as a distance field font; its content name then has no
            // size in it.
            bool distanceFieldRendering = fontName == GameFontName;
            Font newFont = new Font(fontName, fontSize, DefaultStyle, 0, distanceFieldRendering);
            newFont.DrawLayer = drawLayer;
            FontMap.Add(fontKey, newFont);

            return newFont;
        }

        /// <summary>
        /// Calculates a scaled font size based on the resolution scale. 
        /// </summary>
        /// <param name="originSize">The font size in its original resolution.</param>
        /// <returns>The scaled font size.</returns>
        public static int GetScaledFontSize(int originSize)
        {
            // Sizes are relative to a 1280 pixel wide screen; at 640 pixels width an origin size
            // of 20 becomes 10.
            int fontSize = (int)(originSize * (Screen.ActualWidth / 1280f));

            if (fontSizes == null)
                Initialize();

            // one smaller to left
            for (int i = 0; i < fontSizes.Count; i++)
            {
                if (fontSize < fontSizes[i])
                {
                    int index = i - 1;
                    if (index < 0)
                        index = 0;

                    fontSize = fontSizes[index];
                    break;
                }
            }

            return fontSize;
        }

        /// <summary>
        /// Resets all calculated fonts in the system.
        /// Use this to free memory by top level content systems (i.e. GUI System)
        /// </summary>
        public static void Clear()
        {
            // Only drops cache entries; the removed fonts are not disposed here, so their resize
            // handlers stay attached.
            FontMap.Clear();
        }

        #endregion

        #region Private + Static Methods

        private static void Initialize()
        {
            // Even steps from MinFontSize to MaxFontSize inclusive, matching the rounding in
            // GetFont.
            fontSizes = new List<int>();
            for (int i = MinFontSize; i <= MaxFontSize; i += 2)
            {
                fontSizes.Add(i);
            }
        }

        /// <summary>
        /// Text is skipped when the center of its rectangle lies outside -2 to 2 on either axis.
        /// </summary>
        private static Rectangle CheckRectangle = new Rectangle(-2, -2, 4, 4);

        private static Dictionary<string, Font> FontMap
        {
            get
            {
                if (fontMap == null)
                {
                    // Also fills fontSizes, so GetScaledFontSize works even if the map was touched
                    // first.
                    Initialize();
                    fontMap = new Dictionary<string, Font>();
                }

                return fontMap;
            }
        }

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the Font class.</summary>
        /// <param name="setFontName">Name of the font to look up and load.</param>
        /// <param name="setFontSize">Font point size.</param>
        /// <param name="setFontStyle">Style of font on from a list of predefined styles.</param>
        public Font(string setFontName, int setFontSize, FontStyle setFontStyle)
            : this(setFontName, setFontSize, setFontStyle, 0, false)
        {
        }

        /// <summary>Initializes a new instance of the Font class.</summary>
        /// <param name="setFontName">Name of the font to look up and load.</param>
        /// <param name="setFontSize">Font point size.</param>
        /// <param name="setFontStyle">Style of font on from a list of predefined styles.</param>
        /// <param name="trackingPercentage">Percentage increase of width for character advance</param>
        /// <param name="setDistanceFieldRendering">True if this font is rendered as a distance field font</param>
        public Font(string setFontName, int setFontSize, FontStyle setFontStyle, int trackingPercentage, bool setDistanceFieldRendering)
            : base(
                (setDistanceFieldRendering == true ?
                            setFontName :
                            setFontName + "_" + setFontSize + "_" + (int)setFontStyle + "_" + "Font"),
                ContentType.XmlData
            )
        {
            DrawLayer = RenderLayer.GUI;
            useDistanceFieldRendering = setDistanceFieldRendering;

            // Only sizes below 5 are rejected; there is no upper check here, whatever the message
            // says.
            if (setFontSize < 5)
            {
                throw new ArgumentOutOfRangeException("setFontPointSize", "Font size must be in valid range (5-72): " + setFontSize);
            }

            this.trackingPercentage = trackingPercentage;

            // Distance field data is authored at size 48, so a size 24 font scales all pixel
            // metrics by 0.5.
            fontSizeScale = (setDistanceFieldRendering == true ? setFontSize / 48f : 1f);
            fontName = setFontName;
            fontSize = setFontSize;
            style = setFontStyle;
            // This estimate is used until the XML data provides LineHeight; for example size 12
            // gives 15 pixels.
            lineHeightPixels = (int)(setFontSize * 1.33f);

            CalculateLineHeight();

            // kinda hacky, but so be it
            UpdateData(data);
        }

        /// <summary>Initializes a new instance of the Font class.</summary>
        /// <param name="reader">Reader.</param>
        public Font(BinaryReader reader) : base("<default>", ContentType.XmlData)
        {
            // Leaves fonts made this way without any size or glyph data set.
            DrawLayer = RenderLayer.GUI;
        }

        private void CalculateLineHeight()
        {
            // Converts the pixel height to the screen's quadratic space; it is rerun on window
            // resize.
            LineHeight = Screen.ToQuadraticSpace(new Size(0, lineHeightPixels)).Height;
        }
        #endregion

        protected override object LoadData(string relativeContentPath)
        {
            return base.LoadData(relativeContentPath);
        }

        protected override void UpdateData(object updatedContentHandle)
        {
            base.UpdateData(updatedContentHandle);
            XmlNode rootNode = XmlData;

            if (rootNode == null)
            {
                Log.Warning("Unable to load font data, FontRootNode is not set and we seem to have no fallback there working either ;(\n" +
                    "Font rendering is completely disabled now, please make sure that at least the fallback as defined in Graphic.InfoFont works.");
                return;
            }

            try
            {
                if (string.IsNullOrEmpty(rootNode.Name) || rootNode.Name != "Font")
                {
                    throw new NotSupportedException("This xml file is not a font, unable to load font data! rootNode.Name=" + rootNode.Name);
                }

                // Fonts made through the BinaryReader constructor never set the scale, so a zero
                // here would make every metric zero.
                if (fontSizeScale == 0)
                    fontSizeScale = 1;

                // The XML attribute overrides the constructor flag. The scale chosen in the
                // constructor stays unchanged.
                useDistanceFieldRendering = rootNode.GetAttributeAs<bool>("DistanceFieldFont", false);
                lineHeightPixels = (int)(rootNode.GetAttributeAs<int>("LineHeight", fontSize) * fontSizeScale);

                // clean up
                materialList.Clear();
                // Cleared first because UpdateData can run again on reload; otherwise
                // glyphDictionary.Add would throw on duplicate keys.
                glyphDictionary.Clear();
                kernDictionary.Clear();

                // for calculating the size of the bitmap
                List<Size> sizes = new List<Size>();

                foreach (XmlNode node in rootNode.Children)
                {
                    switch (node.Name)
                    {
                        // Bitmap
                        case "Bitmap":
                            {
                                // Bitmaps are indexed in the order they appear, and glyph "bitmap"
                                // attributes refer to that order.
                                string fileName = node.GetAttribute("Filename");
                                int width = node.GetAttributeAs<int>("Width", 1);
                                int height = node.GetAttributeAs<int>("Height", 1);

                                sizes.Add(new Size(width, height));

                                // Shaders are created before the XML flag is known for later
                                // bitmaps only if Bitmap nodes come after the root attribute; here
                                // the root attribute is read first.
                                ShaderFeatures.ShaderFeatureFlags shaderFeatureFlags = ShaderFeatures.ShaderFeatureFlags.Texture0 | ShaderFeatures.ShaderFeatureFlags.AlphaMask;
                                if (useDistanceFieldRendering == true)
                                    shaderFeatureFlags = shaderFeatureFlags | ShaderFeatures.ShaderFeatureFlags.DistanceField;

                                BaseMaterial material = new Materials.Material(Image.Create(fileName),
                                    Shader.Create(shaderFeatureFlags))
                                    {
                                        DrawLayer = RenderLayer.GUI
                                    };

                                materialList.Add(material);
                                break;
                            }

                        // Glyphs
                        case "Glyphs":
                            {
                                foreach (XmlNode glyph in node.Children)
                                {
                                    // Glyph nodes need at least one Bitmap node read before them,
                                    // since each glyph takes its UVs from a bitmap size.
                                    if (materialList.Count == 0)
                                        throw new NotSupportedException("We cannot add and calculate font glyphs with no bitmap fonts defined. The font xml data is not complete!");

                                    char ch = glyph.GetAttributeAs<char>("char", ' ');

                                    // adding the glyph
                                    Glyph g = new Glyph();
                                    g.BitmapNumber = glyph.GetAttributeAs<int>("bitmap", 0);
                                    g.uv = Rectangle.FromColladaString(glyph.GetAttribute("uv"));
                                    g.LeftSideBearingPixels = (int)(glyph.GetAttributeAs<float>("leftBearing", 0) * fontSizeScale);
                                    g.HasKernDistances = false;

                                    if (g.BitmapNumber >= materialList.Count)
                                    {
                                        // A bitmap index that is too large is clamped to the last
                                        // bitmap so that sizes[] and materialList[] stay in range.
                                        Log.Warning("Unable to use BitmapNumber=" + g.BitmapNumber + " for this glyph because we only have " + materialList.Count + " font bitmaps. Reseting BitmapNumber to " + (materialList.Count - 1));
                                        g.BitmapNumber = materialList.Count - 1;
                                    }

                                    // The default advance is the UV width minus 2, plus 1; for
                                    // example a UV 10 wide gives 9 before scaling. The cast
                                    // truncates only the unscaled value.
                                    g.AdvanceWidthPixels = (int)(1 + glyph.GetAttributeAs<float>("advanceWidth", g.uv.Width - 2)) * fontSizeScale;

                                    Size bitmapSize = sizes[g.BitmapNumber];
                                    g.BitmapUv = Rectangle.BuildUVRectangle(g.uv, bitmapSize);

                                    // Add this Glyph
                                    glyphDictionary.Add(ch, g);
                                }
                                break;
                            }

                        // Kerning
                        case "Kernings":
                            {
                                foreach (XmlNode kern in node.Children)
                                {
                                    char first = kern.GetAttributeAs<char>("first", ' ');
                                    char second = kern.GetAttributeAs<char>("second", ' ');

                                    // The value is cast after scaling; for example a distance of
                                    // -3 at scale 0.5 gives -1.
                                    int distance = (int)(kern.GetAttributeAs<int>("distance", 0) * fontSizeScale);

                                    Dictionary<char, int> inner;

                                    if (kernDictionary.ContainsKey(first))
                                        inner = kernDictionary[first];
                                    else
                                    {
                                        inner = new Dictionary<char, int>();
                                        kernDictionary.Add(first, inner);
                                    }

                                    // For a repeated pair, the first distance listed wins.
                                    if (!inner.ContainsKey(second))
                                        inner.Add(second, distance);
                                }

                                break;
                            }
                    }
                }

                // Set HasKernDistances for all glyphs which has them in the kerning dictionary
                foreach (char fontC in glyphDictionary.Keys)
                {
                    if (kernDictionary.ContainsKey(fontC))
                        glyphDictionary[fontC].HasKernDistances = true;
                }

                CalculateLineHeight();
                // Each successful load adds another handler, so reloads register
                // CalculateLineHeight more than once; Dispose removes only one.
                BralaVan.Application.Window.ResizeEvent += CalculateLineHeight;
            }
            catch (Exception ex)
            {
                // All load errors are swallowed; the font keeps whatever tables were filled before
                // the failure.
                Log.Warning(string.Format("Failed to load font data for {0}: {1}", Name, ex));
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Unsubscribing is required, or the window event keeps the font alive after Dispose.
            BralaVan.Application.Window.ResizeEvent -= CalculateLineHeight;
        }

        protected override object LoadFallbackData()
        {
            return null;
        }

        #region Measurement

        /// <summary>Calculates the kern between two characters.</summary>
        /// <param name="chLeft">Left character.</param>
        /// <param name="chRight">Right character.</param>
        /// <returns>Returns the amount of kerning between chLeft and chRight.</returns>
        private int CalcKern(char chLeft, char chRight)
        {
            // Missing pairs give 0; at the start of a line the left character is '\0'.
            if (kernDictionary.ContainsKey(chLeft))
            {
                Dictionary<char, int> dict = kernDictionary[chLeft];

                if (dict.ContainsKey(chRight))
                    return dict[chRight];
            }
            return 0;
        }

        /// <summary>Determines the width of the specified character string.</summary>
        /// <param name="text">String to measure.</param>
        /// <returns>The width of the specified text string.</returns>
        public float TextWidth(string text)
        {
            // This measures by running the layout pass without drawing: the render flag is false.
            // It uses centered advances, with a dummy width of 1.
            return Write(Delta.Utilities.Datatypes.Rectangle.One, Delta.Utilities.Datatypes.Rectangle.One, text, Delta.Utilities.Datatypes.Color.White, 0.0f, TextAlignmentType.Center, 1, false);
        }
        #endregion

        #region Write

        /// <summary>Renders the specified text string using this Font object. 
        /// Uses default color.</summary>
        /// <param name="position">Center position of the text.</param>
        /// <param name="text">The text to render.</param>
        public float Write(Point position, string text)
        {
            // The width is measured first, because centering needs it before any glyph is placed.
            float textScreenWidth = TextWidth(text);
            Rectangle rect = Rectangle.FromCenter(position, new Size(textScreenWidth, LineHeight));

            return Write(rect, Delta.Utilities.Datatypes.Rectangle.One, text, Delta.Utilities.Datatypes.Color.White, 0, TextAlignmentType.Center, textScreenWidth, true);
        }

        /// <summary>Renders the specified text string using this Font object.
        /// Uses default color.</summary>
        /// <param name="position">Center position of the text.</param>
        /// <param name="text">The text to render.</param>
        /// <param name="alignment">The alignment of the text.</param>
        public float Write(Point position, string text, TextAlignmentType alignment)
        {
            Size textScreenSize = new Size(TextWidth(text), LineHeight);

            // Only Center treats the position as the middle of the text; the other alignments
            // treat it as the top left corner.
            Rectangle rect = (alignment == TextAlignmentType.Center)
                ? Rectangle.FromCenter(position, textScreenSize)
                : new Rectangle(position, textScreenSize);

            return Write(rect, Delta.Utilities.Datatypes.Rectangle.One, text, Delta.Utilities.Datatypes.Color.White, 0, alignment, textScreenSize.Width, true);
        }

        /// <summary>Renders the specified text string using this Font object.
        /// Uses custom color.</summary>
        /// <param name="position">Center position of the text.</param>
        /// <param name="text">The text to render.</param>
        /// <param name="textColor">Color for rendering the text.</param>
        public float Write(Point position, string text, Delta.Utilities.Datatypes.Color textColor)
        {
            float textScreenWidth = TextWidth(text);
            Rectangle rect = Rectangle.FromCenter(position, new Size(textScreenWidth, LineHeight));

            return Write(rect, Delta.Utilities.Datatypes.Rectangle.One, text, textColor, 0, TextAlignmentType.Center, textScreenWidth, true);
        }

        /// <summary>Renders the specified text string using this Font object.
        /// Uses custom color.</summary>
        /// <param name="position">Center position of the text.</param>
        /// <param name="text">The text to render.</param>
        /// <param name="textColor">Color for rendering the text.</param>
        /// <param name="rotation">Text rotation.</param>
        public float Write(Point position, string text, Delta.Utilities.Datatypes.Color textColor, float rotation)
        {
            float textScreenWidth = TextWidth(text);
            Rectangle rect = Rectangle.FromCenter(position, new Size(textScreenWidth, LineHeight));

            return Write(rect, Delta.Utilities.Datatypes.Rectangle.One, text, textColor, rotation, TextAlignmentType.Center, textScreenWidth, true);
        }

        /// <summary>Renders the specified text string using this Font object.
        /// Uses custom color and handles rotation and scaling.</summary>
        /// <param name="rect">Position and bounding rect of the text.</param>
        /// <param name="text">The text to render.</param>
        /// <param name="textColor">Color for rendering the text.</param>
        /// <param name="rotation">Text rotation.</param>
        /// <param name="alignment">The text alignment.</param>
        public float Write(Rectangle rect, string text, Delta.Utilities.Datatypes.Color textColor, float rotation, TextAlignmentType alignment)
        {
            float textScreenWidth = TextWidth(text);
            return Write(rect, Delta.Utilities.Datatypes.Rectangle.One, text, textColor, rotation, alignment, textScreenWidth, true);
        }

        /// <summary>Renders the specified text string using this Font object.
        /// Uses custom color and handles rotation and scaling and a clipping rectangle.</summary>
        /// <param name="rect">Position and bounding rect of the text.</param>
        /// <param name="text">The text to render.</param>
        /// <param name="textColor">Color for rendering the text.</param>
        /// <param name="rotation">Text rotation.</param>
        /// <param name="alignment">The text alignment.</param>
        public float Write(Rectangle rect, Delta.Utilities.Datatypes.Rectangle clipArea, string text, Delta.Utilities.Datatypes.Color textColor, float rotation, TextAlignmentType alignment)
        {
            float textScreenWidth = TextWidth(text);
            return Write(rect, clipArea, text, textColor, rotation, alignment, textScreenWidth, true);
        }

        /// <summary>Renders the specified text string using this Font object.
        /// Uses default color.</summary>
        /// <param name="text">The text to render.</param>
        public float WriteTopLeft(string text)
        {
            // Placed at the screen origin; the width argument of 1 only affects center alignment,
            // which is not used here.
            return Write(Screen.Area, Delta.Utilities.Datatypes.Rectangle.One, text, Delta.Utilities.Datatypes.Color.White, 0, TextAlignmentType.TopLeft, 1, true);
        }

        /// <summary>Renders the specified text string using this Font object.
        /// Uses custom color and handles rotation and scaling.</summary>
        /// <param name="rect">Position and bounding rect of the text.</param>
        /// <param name="text">The text to render.</param>
        /// <param name="textColor">Color for rendering the text.</param>
        /// <param name="rotation">Text rotation.</param>
        /// <param name="alignment">The text alignment.</param>
        private float Write(Rectangle rect, Delta.Utilities.Datatypes.Rectangle clipArea, string text, Delta.Utilities.Datatypes.Color textColor, float rotation, TextAlignmentType alignment, float textScreenWidth, bool render)
        {
            // Empty text, unloaded data, no bitmaps, or off screen rects all return 0 without
            // drawing.
            if (string.IsNullOrEmpty(text) || XmlData == null || materialList.Count == 0 || !CheckRectangle.Intersects(rect.Center))
                return 0;

            char lastChar = '\0'; // for further checks

            // Each line of centered text is centered by its own width, so a text of several lines
            // starts half its first line's width left of the rect center; the offset is rotated
            // together with the pen direction.
            string[] lines = alignment == TextAlignmentType.Center ? text.Split('\n') : null;
            if (lines != null && lines.Length > 1)
                textScreenWidth = TextWidth(lines[0]);
            Point startOffset = new Point(textScreenWidth / 2, 0);
            Point progression = new Point(1, 0); // texts are drawn from the pen, from left to right

            // rotation
            if (rotation != 0)
            {
                startOffset.Rotate(rotation);
                progression.Rotate(rotation);
            }

            Point start = (alignment == TextAlignmentType.Center) ? rect.Center - startOffset : rect.Position;

            if (alignment == TextAlignmentType.Left)
            {
                start.Y = rect.Center.Y - LineHeight * 0.5f;
            }

            if (alignment == TextAlignmentType.Right)
            {
                start.Y = rect.Center.Y - LineHeight * 0.5f;
                // Right alignment measures the text a second time to place its right edge at
                // rect.Right.
                start.X = rect.Right - TextWidth(text);
            }

            Size sizeFactor = Screen.ToQuadraticSpace(Size.One);
            // The pen advances in pixels; this converts each pixel step into quadratic screen
            // space.
            progression *= (Point)sizeFactor;

            float pointerMove = 0f;
            float widestLine = 0f;
            int line = 0;
            bool isFirst = true;

            foreach (char character in text)
            {
                // manual line break
                if (character == '\n')
                {
                    // After a line break the pen returns to rect.X, or for centered text to half
                    // the next line's width left of the rect center.
                    start.X = (alignment == TextAlignmentType.Center) ? rect.Center.X - TextWidth(lines[++line]) / 2 : rect.X;
                    start.Y = start.Y + LineHeight;
                    widestLine = Math.Max(widestLine, pointerMove);
                    pointerMove = 0;
                    lastChar = '\0';
                }
                else if (character >= 32)
                {
                    Glyph g;
                    if (glyphDictionary.TryGetValue(character, out g))
                    {
                        // apply kerning, looked up through the left-hand glyph of the pair
                        if (lastChar != '\0' && glyphDictionary[lastChar].HasKernDistances)
                            pointerMove += CalcKern(lastChar, character);

                        // The left bearing is skipped for the first glyph, so the text starts
                        // flush at the pen.
                        if (isFirst == true) isFirst = false;
                        else
                            pointerMove += g.LeftSideBearingPixels;

                        // centered glyphs are advanced by half their width before drawing
                        if (alignment == TextAlignmentType.Center)
                            pointerMove += g.AdvanceWidthPixels * 0.5f;

                        if (trackingPercentage != 0)
                        {
                            pointerMove += g.AdvanceWidthPixels * trackingPercentage / 100f;
                        }

                        //Draw Glyph
                        if (g.uv.Width > 0 && character != ' ')
                        {
                            Size size = g.uv.Size * sizeFactor;
                            size *= fontSizeScale;

                            // round is needed, because of the case that we are never able to overgrap the pixel because of floating points
                            // and because of all logical positions, we want to have precisal positions. Additionally it could have the effect,
                            // that we go outside the texture by 1 pixel our move in and this would end up in a distorted text.
                            pointerMove = (int)pointerMove;

                            Point tempPos = start + progression * pointerMove;
                            // Center places a glyph by its middle, which is why centered mode adds
                            // half an advance before drawing and half after.
                            Rectangle area = (alignment == TextAlignmentType.TopLeft || alignment == TextAlignmentType.Left || alignment == TextAlignmentType.Right) ? new Rectangle(tempPos, size) : Rectangle.FromCenter(tempPos, size);

                            if (render)
                            {
                                var mat = materialList[g.BitmapNumber];

                                if (DrawLayer == RenderLayer.GUIRoundedDynamic)
                                {
                                    MaterialManager.dynamicManager.Add(mat,
                                                                    area,
                                                                    clipArea,
                                                                    rotation,
                                                                    textColor,
                                                                    g.BitmapUv);
                                }
                                else
                                {
                                    // Layers are laid out as six blend modes per draw layer; layer
                                    // 2 with blend mode 1 uses slot 13.
                                    MaterialManager.layers[(int)DrawLayer * 6 + (int)mat.blendMode].Add(mat,
                                                                    area,
                                                                    rotation,
                                                                    textColor,
                                                                    g.BitmapUv);
                                }
                            }
                        }

                        // now again right
                        if (alignment == TextAlignmentType.Center)
                            pointerMove += g.AdvanceWidthPixels * 0.5f;
                        else
                            pointerMove += g.AdvanceWidthPixels;

                        lastChar = character;
                    }
                }
            }

            // Returns the pen travel of the widest line, converted to screen width; when render
            // is false this is the measured width.
            return (Math.Max(widestLine, pointerMove) * sizeFactor.Width);
        }

        #endregion

        public Font Clone()
        {
            // The clone loads its data again and gets a fresh DrawLayer of GUI; DrawLayer is not
            // copied.
            return new Font(fontName, fontSize, style, trackingPercentage, useDistanceFieldRendering);
        }

        #region Glyph
        /// <summary>Represents a glyph in the font. How and where to draw it, how large it is, etc.</summary>
        public class Glyph
        {
            /// <summary>
            /// Index into materialList and into the bitmap sizes read during loading.
            /// </summary>
            public int BitmapNumber;
            /// <summary>
            /// Pixel rectangle in the bitmap; BitmapUv is the same area normalized to the bitmap
            /// size.
            /// </summary>
            public Rectangle uv;
            public float AdvanceWidthPixels;
            public float LeftSideBearingPixels;
            public Rectangle BitmapUv;
            public bool HasKernDistances;

            public Glyph()
            {
            }
        }

        /// <summary>
        /// These tables are rebuilt on every UpdateData and read by Write.
        /// </summary>
        private List<BaseMaterial> materialList = new List<BaseMaterial>();
        private Dictionary<char, Glyph> glyphDictionary = new Dictionary<char, Glyph>();
        private Dictionary<char, Dictionary<char, int>> kernDictionary = new Dictionary<char, Dictionary<char, int>>();
        #endregion

        public class Tests
        {
            private const string MoreText = "ABCDEFGHIJKLMNOPQRSTUVWXYZ\nabcdefghijklmnopqrstuvwxyz";

            public static void Write()
            {
                Font fontBigger = null;
                Font FontNormal = null;
                Font fontBigger2 = null;
                Material2D backMat = new Material2D("TheCheckBoxNo");
                BralaVan.Application.Start(null, () =>
                {
                    if (fontBigger == null) fontBigger = new Font("HeroesOfSoulcraftFont", 32, FontStyle.Bold | FontStyle.HighContrast);
                    if (FontNormal == null) FontNormal = new Font("HeroesOfSoulcraftFont", 16, FontStyle.Bold | FontStyle.HighContrast);
                    if (fontBigger2 == null) fontBigger2 = new Font("HeroesOfSoulcraftFont", 48, FontStyle.Bold | FontStyle.HighContrast);

                    backMat.Draw(Rectangle.One);
                    FontNormal.Write(Screen.Area.TopLeft + new Point(0.4f, 0.1f), MoreText);

                    fontBigger.Write(Screen.Area.TopLeft + new Point(0.4f, 0.2f), MoreText);
                    fontBigger2.Write(Screen.Area.TopLeft + new Point(0.4f, 0.4f), MoreText);
                });
            }
        }
    }
}
