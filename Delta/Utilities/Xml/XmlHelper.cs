using Delta.Utilities.Helpers;
using Delta.Utilities.Testing;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Delta.Utilities.Xml
{
    /// <summary>
    /// Class to provide methods for serializing and de-serializing an object or to provide methods for generating XML documents.
    /// 
    /// Example:
    /// XmlHelper.Serialize("filePath", obj);
    /// object filedata = XmlHelper.Deserialize("fileName", typeof(desired return type));
    /// </summary>
    public class XmlHelper
    {
        /// <summary>
        /// Serializes an XML object.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="obj">The object.</param>
        public static void Serialize(string filePath, object obj)
        {
            using (StreamWriter sw = new StreamWriter(FileHelper.Open(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(obj.GetType());
                XmlWriter writer = XmlWriter.Create(sw);

                xmlSerializer.Serialize(writer, obj);
            }
        }

        /// <summary>
        /// De-serializes an XML object.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="type">The type.</param>
        /// <returns>An object of type "type".</returns>
        public static object Deserialize(string fileName, Type type)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(type);
            XmlReader reader = XmlReader.Create(FileHelper.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), new XmlReaderSettings { CloseInput = true });
            object obj = xmlSerializer.Deserialize(reader);
            reader.Close();

            return obj;
        }


        /// <summary>
        /// Adds the declaration to an XML document.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="encoding">The encoding.</param>
        /// <returns>The declaration.</returns>
        public static string AddDeclaration(string version, string encoding)
        {
            return "<?xml version=\"" + version + "\" encoding=\"" + encoding + "\"?>";
        }

        /// <summary>
        /// Adds a tag to the XMl document.
        /// </summary>
        /// <param name="tagName">Name of the tag.</param>
        /// <returns>The tag name with angle brackets.</returns>
        public static string AddTag(string tagName)
        {
            return "<" + tagName + ">";
        }

        /// <summary>
        /// Adds a tag to the XMl document along with adding a tab space.
        /// </summary>
        /// <param name="tagName">Name of the tag.</param>
        /// <param name="depth">The depth.</param>
        /// <returns>The tag name with angle brackets and space.</returns>
        public static string AddTag(string tagName, int depth)
        {
            string spaceAmount = "";
            for (int i = 0; i < depth; i++)
            {
                spaceAmount = spaceAmount + "  ";
            }
            return spaceAmount + AddTag(tagName);
        }

        /// <summary>
        /// Adds the ending tag.
        /// </summary>
        /// <param name="tagName">Name of the tag.</param>
        /// <returns>The ending tag.</returns>
        public static string AddTagEnd(string tagName)
        {
            return "</" + tagName + ">";
        }

        /// <summary>
        /// Adds the ending tag with a tab space.
        /// </summary>
        /// <param name="tagName">Name of the tag.</param>
        /// <param name="depth">The depth.</param>
        /// <returns>The ending tag.</returns>
        public static string AddTagEnd(string tagName, int depth)
        {
            string spaceAmount = "";
            for (int i = 0; i < depth; i++)
            {
                spaceAmount = spaceAmount + "  ";
            }
            return spaceAmount + AddTagEnd(tagName);
        }


        /// <summary>
        /// Adds an element to the XML document.
        /// Example output: <tag>element</tag>
        /// </summary>
        /// <param name="tagName">Name of the tag.</param>
        /// <param name="element">The element.</param>
        /// <returns>The element.</returns>
        public static string AddElement(string tagName, string element)
        {
            return "<" + tagName + ">" + element + "</" + tagName + ">";
        }

        /// <summary>
        /// Adds an element to the XML document with a tab space.
        /// Example output: <tag>element</tag>
        /// </summary>
        /// <param name="tagName">Name of the tag.</param>
        /// <param name="element">The element.</param>
        /// <param name="depth">The depth.</param>
        /// <returns>The element.</returns>
        public static string AddElement(string tagName, string element, int depth)
        {
            string spaceAmount = new String(' ', depth * 2);
            return spaceAmount + AddElement(tagName, element);
        }


        /// <summary>
        /// Adds attributes to the XML tag.
        /// Example output: <tag attribute1="value1" attribute2="value2">
        /// </summary>
        /// <param name="tagName">Name of the tag.</param>
        /// <param name="attributeNames">The attribute names.</param>
        /// <param name="attributeValues">The attribute values.</param>
        /// <returns>All desired attributes as well as tag.</returns>
        public static string AddAttribute(string tagName, string[] attributeNames, string[] attributeValues)
        {
            //If the amount of attribute names doesn't equal the amount of attribute values, then just return a simple tag.
            if (attributeNames.Length != attributeValues.Length)
                return AddTag(tagName) + AddTagEnd(tagName);
            else
            {
                //Add any attributes from the arrays
                string stringToReturn = "<" + tagName;
                for (int i = 0; i < attributeNames.Length; i++)
                {
                    stringToReturn = stringToReturn + " " + attributeNames[i] + "=\"" + attributeValues[i] + "\"";
                }
                //Close the XML tag and return
                return stringToReturn + ">";
            }
        }

        /// <summary>
        /// Adds attributes to the XML tag with a tab depth.
        /// Example output: <tag attribute1="value1" attribute2="value2">
        /// </summary>
        /// <param name="tagName">Name of the tag.</param>
        /// <param name="attributeNames">The attribute names.</param>
        /// <param name="attributeValues">The attribute values.</param>
        /// <param name="depth">The depth.</param>
        /// <returns>All desired attributes as well as tag.</returns>
        public static string AddAttribute(string tagName, string[] attributeNames, string[] attributeValues, int depth)
        {
            string spaceAmount = new String(' ', depth * 2);
            return spaceAmount + AddAttribute(tagName, attributeNames, attributeValues);
        }

        /// <summary>
        /// Adds attributes to an XML tag and closes it.
        /// Example output: <tag attribute1="value1" attribute2="value2"/>
        /// </summary>
        /// <param name="tagName">Name of the tag.</param>
        /// <param name="attributeNames">The attribute names.</param>
        /// <param name="attributeValues">The attribute values.</param>
        /// <returns>XML element.</returns>
        public static string AddAttributeEnd(string tagName, string[] attributeNames, string[] attributeValues)
        {
            //If the amount of attribute names doesn't equal the amount of attribute values, then just return a simple tag.
            if (attributeNames.Length != attributeValues.Length)
                return AddTag(tagName) + AddTagEnd(tagName);
            else
            {
                //Add any attributes from the arrays
                string stringToReturn = "<" + tagName;
                for (int i = 0; i < attributeNames.Length; i++)
                {
                    stringToReturn = stringToReturn + " " + attributeNames[i] + "=\"" + attributeValues[i] + "\"";
                }
                //Close the XML tag and return
                return stringToReturn + "/>";
            }
        }

        /// <summary>
        /// Adds attributes to an XML tag and closes it with a tab depth.
        /// Example output: <tag attribute1="value1" attribute2="value2"/>
        /// </summary>
        /// <param name="tagName">Name of the tag.</param>
        /// <param name="attributeNames">The attribute names.</param>
        /// <param name="attributeValues">The attribute values.</param>
        /// <param name="depth">The depth.</param>
        /// <returns>XML element.</returns>
        public static string AddAttributeEnd(string tagName, string[] attributeNames, string[] attributeValues, int depth)
        {
            string spaceAmount = new String(' ', depth * 2);
            return spaceAmount + AddAttributeEnd(tagName, attributeNames, attributeValues);
        }


        /// <summary>
        /// Adds attributes to an XML tag and adds an element to it.
        /// Example output: <tag attribute1="value1" attribute2="value2">element</tag>
        /// </summary>
        /// <param name="tagName">Name of the tag.</param>
        /// <param name="attributeNames">The attribute names.</param>
        /// <param name="attributeValues">The attribute values.</param>
        /// <param name="element">The element.</param>
        /// <returns>XML element with desired attributes and element.</returns>
        public static string AddAttributeElement(string tagName, string[] attributeNames, string[] attributeValues, string element)
        {
            //If the amount of attribute names doesn't equal the amount of attribute values, then just return a simple tag.
            if (attributeNames.Length != attributeValues.Length)
                return AddTag(tagName) + AddTagEnd(tagName);
            else
            {
                //Add any attributes from the arrays
                string stringToReturn = "<" + tagName;
                for (int i = 0; i < attributeNames.Length; i++)
                {
                    stringToReturn = stringToReturn + " " + attributeNames[i] + "=\"" + attributeValues[i] + "\"";
                }
                if (String.IsNullOrEmpty(element))
                    return stringToReturn + "/>";
                //Close the XML tag by adding the element and adding the ending tag.
                return stringToReturn + ">" + element + AddTagEnd(tagName);
            }
        }

        /// <summary>
        /// Adds attributes to an XML tag and adds an element to it with a tab depth.
        /// Example output: <tag attribute1="value1" attribute2="value2">element</tag>
        /// </summary>
        /// <param name="tagName">Name of the tag.</param>
        /// <param name="attributeNames">The attribute names.</param>
        /// <param name="attributeValues">The attribute values.</param>
        /// <param name="element">The element.</param>
        /// <param name="depth">The depth.</param>
        /// <returns>XML element with desired attributes and element.</returns>
        public static string AddAttributeElement(string tagName, string[] attributeNames, string[] attributeValues, string element, int depth)
        {
            string spaceAmount = new String(' ', depth * 2);
            return spaceAmount + AddAttributeElement(tagName, attributeNames, attributeValues, element);
        }

        /// <summary>
        /// Converts values that could be in a XML-Document into there XML-Safe counterparts
        /// </summary>
        /// <param name="inputText">The original string</param>
        /// <returns>A XML-Document saff string</returns>
        public static string ConvertToXmlSpecialCharacters(string inputText)
        {
            return inputText.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
        }

#if UNITTEST

        private class Tests
        {
            const string TestXmlDocumentPath = @"C:\Windows\System32\icsxml\ipcfg.xml";

            public static void LoadFile()
            {
                Assert.NotNull(XmlNode.LoadFile(TestXmlDocumentPath));
            }

            public void LoadSnippet()
            {
                string snippet = @"
					<Root>
						<Child>
							<SubChild1>1</SubChild1>
							<SubChild2>2</SubChild2>
						</Child>
					</Root>					
					";
                XmlNode root = XmlNode.LoadSnippet(snippet);

                Assert.NotNull(root);
                Assert.Equal("Root", root.Name);
                Assert.Equal(1, root.Children.Length);

                XmlNode child = root.Children[0];
                Assert.Equal("Child", child.Name);
                Assert.Equal(2, child.Children.Length);

                XmlNode subChild1 = child.Children[0];
                Assert.Equal(0, subChild1.Children.Length);
                Assert.Equal("SubChild1", subChild1.Name);
                Assert.Equal("1", subChild1.Value);

                XmlNode subChild2 = child.Children[1];
                Assert.Equal(0, subChild2.Children.Length);
                Assert.Equal("SubChild2", subChild2.Name);
                Assert.Equal("2", subChild2.Value);
            }

            public static void LoadingMultipleXmlFiles()
            {
                for (int i = 0; i < 10; ++i)
                {
                    XmlNode.LoadFile(TestXmlDocumentPath);
                }
            }

            public static void TestSerialization()
            {
                string test = "This is a test string for Serialization";

                XmlHelper.Serialize(@"C:\testfile.xml", test);
                Assert.True(File.Exists(@"C:\testfile.xml"), "Check if file exists (indicates that serialization worked)");
                object testFileData = XmlHelper.Deserialize(@"C:\testfile.xml", typeof(string));
                Assert.Equal(test, (string)testFileData);

                File.Delete(@"C:\testfile.xml");
            }

            public static void XmlGeneration()
            {
                //Create an XML file for testing
                System.IO.Stream stream = FileHelper.Open("Unit-Test.xml", FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                using (StreamWriter sw = new StreamWriter(stream))
                {
                    //Add declaration
                    sw.WriteLine(XmlHelper.AddDeclaration("1.0", "utf-8")); //<?xml version="1.0" encoding="utf-8"?>
                    //Add attributes
                    sw.WriteLine(XmlHelper.AddAttribute("COLLADA", new string[] { "xmlns", "version" }, new string[] { "http://www.collada.org/2005/11/COLLADASchema", "1.4.1" }));
                    sw.WriteLine(XmlHelper.AddTag("asset", 1)); //<asset>
                    sw.WriteLine(XmlHelper.AddTag("contributor", 2)); //<contributor>
                    sw.WriteLine(XmlHelper.AddElement("author", "Jordan", 3)); //<author>Jordan</author>
                    sw.WriteLine(XmlHelper.AddTagEnd("contributor", 2)); //</contributor>
                    sw.WriteLine(XmlHelper.AddAttributeEnd("unit", new string[] { "meter", "name" }, new string[] { "0.0254", "inch" }, 2)); //<unit meter="0.0254" name="inch"/>
                    sw.WriteLine(XmlHelper.AddAttributeElement("positions", new string[] { "id", "type" }, new string[] { "x", "element" }, "0 1 2 3 4 5 6 7 8 9 10", 2)); //<positions id="x" type="element">0 1 2 3 4 5 6 7 8 9 10</positions>
                    sw.WriteLine(XmlHelper.AddTagEnd("asset", 1)); //</asset>
                    sw.WriteLine(XmlHelper.AddTagEnd("COLLADA")); //</COLLADA>
                }
                Log.Info("File created successfully");
            }

            public static void ImportFromXml()
            {
                XmlNode xmlIn = XmlNode.LoadFile("Enemy Stats.xml");

                if (xmlIn == null)
                    return;

                Log.Info("Importing SportPlacesGermany.xml");
                foreach (XmlNode worksheet in xmlIn.Children)
                {
                    if (worksheet.Name == "Worksheet")
                    {
                        string name = worksheet.GetAttribute("Name", false);
                        Log.Info("Importing table: " + name);

                        XmlNode table = worksheet.GetChild("Table");
                        foreach (XmlNode row in table.Children)
                        {
                            if (row.Name == "Row")
                            {
                                foreach (XmlNode data in row.Children)
                                {
                                    XmlNode cell = data.GetChild("Data");

                                    if (cell != null)
                                    {
                                        Console.WriteLine(cell.Value + " ");
                                    }
                                }
                            }
                        }
                    }
                }
            }

            public void ConvertToXmlSpecialCharacters()
            {
                Assert.Equal("Hello", XmlHelper.ConvertToXmlSpecialCharacters("Hello"));
                Assert.Equal("&lt;", XmlHelper.ConvertToXmlSpecialCharacters("<"));
                Assert.Equal("&gt;", XmlHelper.ConvertToXmlSpecialCharacters(">"));
                Assert.Equal("&quot;&amp;&quot;", XmlHelper.ConvertToXmlSpecialCharacters("\"&\""));
                Assert.Equal("&apos;", XmlHelper.ConvertToXmlSpecialCharacters("'"));
            }
        }
#endif
    }

}
