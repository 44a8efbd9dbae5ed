/*
 * Converts a Tiled .tmx map, chosen in a file dialog, into a binary .lvl file beside it, and
 * echoes each attribute it reads into the read-only text box. parseFile loads the XML, opens the
 * writer and calls convertXml. convertXml walks the root attributes, then every descendant through
 * getNodes and getAttributes, building a dotted parent path as it goes. getAttributes turns each
 * attribute into a key such as "map.width", which writeData maps to a record tag and a payload
 * form. The fields newfile, xmlDoc and error carry state between these methods, so newfile must be
 * open before convertXml runs; failures come back as exceptions that parseFile catches to report
 * and clean up.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;

namespace TiledConverter
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Record tags: each record in the .lvl file starts with one of these bytes. Its payload
        /// follows, in the form chosen by the helper writeData uses for it: a string, a byte, a
        /// 16-bit word or raw layer bytes.
        /// </summary>
        const byte M_WIDTH = 1;
        const byte M_HEIGHT = 2;
        const byte M_TILEWIDTH = 3;
        const byte M_TILEHEIGHT = 4;
        const byte M_PROPERTY_NAME = 5;
        const byte M_PROPERTY_VALUE = 6;
        const byte M_TS_FIRST = 7;
        const byte M_TS_NAME = 8;
        const byte M_TS_TILEWIDTH = 9;
        const byte M_TS_TILEHEIGHT = 10;
        const byte M_TS_IMAGE = 11;
        const byte M_L_NAME = 14;
        const byte M_L_OPACITY = 15;
        const byte M_L_DATA = 16;
        const byte M_O_OBJECT = 17;
        const byte M_O_X = 18;
        const byte M_O_Y = 19;
        const byte M_O_PROPERTY_NAME = 20;
        const byte M_O_PROPERTY_VALUE = 21;

        /// <summary>
        /// Output writer for the current conversion, opened in parseFile and used by every write
        /// helper, so convertXml may only run while it is open.
        /// </summary>
        BinaryWriter newfile;
        XmlDocument xmlDoc;
        /// <summary>
        /// Counts non-fatal problems found during a conversion, such as external tilesets. It is
        /// reset after each successful load and read in the finally block to choose the finishing
        /// message.
        /// </summary>
        byte error;

        public Form1()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Each pick clears the text box first, because print only appends, and then converts at
        /// once.
        /// </summary>
        private void o_button_Click(object sender, EventArgs e)
        {
            o_filedialog.InitialDirectory = Application.StartupPath;
            if (o_filedialog.ShowDialog() == DialogResult.OK)
            {
                o_filename.Text = o_filedialog.FileName;
                o_text.Text = "";
                parseFile();
            }
        }


        public bool parseFile()
        {
            xmlDoc = null;

            try
            {
                try
                {
                    xmlDoc = new XmlDocument();
                    // With no resolver, Load does not fetch external DTDs or entities that the map
                    // refers to.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(o_filedialog.FileName);
                    error = 0;

                    string lvlname = "";
                    try
                    {
                        string name = Path.GetFileNameWithoutExtension(o_filedialog.FileName);
                        string path = Path.GetDirectoryName(o_filedialog.FileName);
                        // The output sits next to the map with the same base name, e.g.
                        // C:\maps\level1.tmx gives C:\maps/level1.lvl; Windows paths accept the
                        // forward slash.
                        lvlname = path + "/" + name + ".lvl";
                        newfile = new BinaryWriter(File.Open(lvlname, FileMode.Create));

                        convertXml();

                        // Only reached when convertXml returns normally; each catch below closes the
                        // writer itself.
                        newfile.Close();
                    }
                    // A folder without write rights throws UnauthorizedAccessException, not IOException.
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        MessageBox.Show("Cant write data.", "Write error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        xmlDoc = null;
                        // The writer may not have been assigned yet if File.Open threw on the
                        // first run; the partly written file is left in place here.
                        newfile?.Close();
                    }
                    // Layer data that is not uncompressed base64, or a value that its record can't hold,
                    // e.g. a tile width of 256 or an x of "12.5".
                    catch (Exception ex) when (ex is OperationCanceledException || ex is FormatException || ex is OverflowException)
                    {
                        MessageBox.Show(ex is OperationCanceledException ? "Only uncompressed base64 encoding data supported. Change Tiled settings." : "Cant convert value. " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        xmlDoc = null;
                        // Closing first releases the file handle so the partial file can be
                        // deleted.
                        newfile.Close();
                        try
                        {
                            File.Delete(lvlname);
                        }
                        catch (IOException)
                        {
                            MessageBox.Show("Cant delete created file. Delete it manually", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
                catch (XmlException)
                {
                    MessageBox.Show("For convertation need correct XML file.", "Can't read file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    xmlDoc = null;
                }
            }
            finally
            {
                // xmlDoc doubles as a success flag: every catch sets it to null, so a non-null
                // value here means convertXml ran to the end and the written file is kept.
                if (xmlDoc != null)
                {
                    if (error == 0)
                    {
                        MessageBox.Show("Sucessfully finished.", "Finished", MessageBoxButtons.OK, MessageBoxIcon.None);
                    }
                    else
                    {
                        MessageBox.Show("Finished with errors.", "Finished", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    MessageBox.Show("Parsing error.");
                    o_text.Text = "";
                    o_filename.Text = "";
                }
            }

            return false;
        }

        //------------------------------------------
        void readXml()
        {
            // Dumps the map into the text box three levels deep: root attributes as "(map.width)
            // 40;", then for each child its own attributes, its children's attributes indented,
            // and the child's trimmed inner text. It writes nothing to the file.
            XmlAttributeCollection xmlata = xmlDoc.DocumentElement.Attributes;
            for (int i = 0; i < xmlata.Count; i++)
            {
                o_text.Text = o_text.Text + "(" + xmlDoc.DocumentElement.Name + ".";
                o_text.Text = o_text.Text + xmlata.Item(i).Name + ") ";
                o_text.Text = o_text.Text + xmlata.Item(i).Value + ";\n";
            }
            o_text.Text += "\n";

            foreach (XmlNode xmlndn in xmlDoc.DocumentElement.ChildNodes)
            {
                foreach (XmlAttribute xmla in xmlndn.Attributes)
                {
                    o_text.Text = o_text.Text + "(" + xmlndn.Name + ".";
                    o_text.Text = o_text.Text + xmla.Name + ") ";
                    o_text.Text = o_text.Text + xmla.Value + ";\n";
                }
                foreach (XmlNode xmlndn2 in xmlndn.ChildNodes)
                {
                    xmlata = xmlndn2.Attributes;
                    for (int i = 0; i < xmlata.Count; i++)
                    {
                        o_text.Text = o_text.Text + "  (" + xmlndn.Name + ".";
                        o_text.Text = o_text.Text + xmlndn2.Name + ".";
                        o_text.Text = o_text.Text + xmlata.Item(i).Name + ") ";
                        o_text.Text = o_text.Text + xmlata.Item(i).Value;
                        o_text.Text = o_text.Text + ";\n";
                    }
                }
                o_text.Text = o_text.Text + xmlndn.InnerText.Trim() + "\n\n";
            }
        }

        //-----------------------------------
        void convertXml()
        {
            // Root attributes get an empty parent, so the object-property check can't match them;
            // the root's children then get the root name, e.g. "map", as their parent path.
            getAttributes(xmlDoc.DocumentElement, "");
            // Blank line separating the root's attributes from the rest of the echo.
            print("");
            getNodes(xmlDoc.DocumentElement.ChildNodes, xmlDoc.DocumentElement.Name);
        }


        //-----------------------------------
        void print(string data)
        {
            o_text.Text = o_text.Text + data + "\n";
        }


        //-----------------------------------
        void getNodes(XmlNodeList nodelist, string parent)
        {
            int nodesCount;

            // A node's attributes are written before its children are visited, so records follow
            // document order, e.g. a tileset's firstgid record comes before its image record.
            foreach (XmlNode xmlndn in nodelist)
            {
                // Attributes is null for text and comment nodes.
                if (xmlndn.Attributes != null && xmlndn.Attributes.Count > 0)
                {
                    getAttributes(xmlndn, parent);
                }

                // A leaf element, or a text or comment node, only adds a blank line to the echo.
                nodesCount = xmlndn.ChildNodes.Count;
                if (nodesCount == 0)
                {
                    print("");
                }
                else
                {
                    if (xmlndn.Name != "data")
                    {
                        // The path grows by one name per level: a property under map, objectgroup,
                        // object and properties is reached with parent
                        // "map.objectgroup.object.properties".
                        getNodes(xmlndn.ChildNodes, (parent + "." + xmlndn.Name));
                    }
                    else
                    {
                        // Tiles stored as XML elements have no encoding attribute.
                        if (xmlndn.Attributes["encoding"] == null)
                        {
                            throw new OperationCanceledException();
                        }
                        // The children of data are its encoded text, already written by
                        // getAttributes through the encoding attribute, so they are not walked.
                        print("");
                    }
                }
            }
        }


        //-----------------------------------
        void getAttributes(XmlNode node, string parent)
        {
            string type;

            foreach (XmlAttribute xmla in node.Attributes)
            {
                // Every attribute is echoed, including those that writeData ignores.
                print("  (" + node.Name + "." + xmla.Name + ") " + xmla.Value);

                // The key is the element name plus the attribute name, e.g. <map width="40"> gives
                // "map.width"; the parent path only matters for the object-property rename.
                type = node.Name + "." + xmla.Name;
                // A property of an object gets its own tags, apart from the map's properties.
                if (parent.EndsWith(".object.properties"))
                {
                    // With parent "map.objectgroup.object.properties", a property's name attribute
                    // becomes "object.property.name" instead of "property.name".
                    type = "object." + type;
                }
                // For "data", the encoding attribute gates the payload: anything but uncompressed
                // base64 aborts the whole conversion, and base64 writes the element text, not the
                // attribute value.
                if (type != "data.encoding")
                {
                    writeData(type, xmla.Value);
                }
                else
                {
                    if (xmla.Value != "base64" || node.Attributes["compression"] != null)
                    {
                        throw new OperationCanceledException();
                    }
                    else
                    {
                        // Trim removes the newlines and indentation around the base64 text inside
                        // <data>.
                        writeData(type, node.InnerText.Trim());
                    }
                }
            }
        }


        /// <summary>
        /// The payload is the string as BinaryWriter writes it: a 7-bit encoded length prefix, then
        /// the UTF-8 bytes.
        /// </summary>
        void writeString(byte type, string data)
        {
            newfile.Write(type);
            newfile.Write(data);
        }

        /// <summary>
        /// The payload is one byte. A value such as "-1" raises OverflowException and non-numeric
        /// text raises FormatException; parseFile catches both and deletes the file.
        /// </summary>
        void writeByte(byte type, string data)
        {
            newfile.Write(type);
            newfile.Write(Convert.ToByte(data));
        }

        /// <summary>
        /// The payload is an unsigned 16-bit little-endian value from 0 to 65535, e.g. "40" writes
        /// the bytes 28 00.
        /// </summary>
        void writeWord(byte type, string data)
        {
            newfile.Write(type);
            newfile.Write(Convert.ToUInt16(data));
        }

        /// <summary>
        /// Decodes the base64 layer text and writes the raw bytes with no length before them;
        /// invalid base64 raises FormatException.
        /// </summary>
        void writeData(byte type, string data)
        {
            newfile.Write(type);
            byte[] newdata = Convert.FromBase64String(data);
            newfile.Write(newdata);
        }


        /// <summary>
        /// Maps a key to its record tag and payload form. Keys not listed, such as a layer's width,
        /// are echoed but not written.
        /// </summary>
        void writeData(string type, string data)
        {
            string fileName;
            bool searching;
            int slash;

            switch (type)
            {
                case "map.width": writeWord(M_WIDTH, data); break;
                case "map.height": writeWord(M_HEIGHT, data); break;
                case "map.tilewidth": writeByte(M_TILEWIDTH, data); break;
                case "map.tileheight": writeByte(M_TILEHEIGHT, data); break;
                case "property.name": writeString(M_PROPERTY_NAME, data); break;
                case "property.value": writeString(M_PROPERTY_VALUE, data); break;
                case "tileset.firstgid": writeWord(M_TS_FIRST, data); break;
                // An external tileset writes no record; conversion goes on, and error turns the
                // final message into a warning.
                case "tileset.source":
                    MessageBox.Show("This version not supported external tilesets.\nInsert data from external file into main map.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    error++;
                    break;
                case "tileset.name": writeString(M_TS_NAME, data); break;
                case "tileset.tilewidth": writeByte(M_TS_TILEWIDTH, data); break;
                case "tileset.tileheight": writeByte(M_TS_TILEHEIGHT, data); break;
                case "image.source":
                    // Keeps only the text after the last "/", e.g. "../gfx/tiles.png" becomes
                    // "tiles.png"; backslashes are not treated as separators.
                    fileName = data;
                    searching = true;
                    while (searching)
                    {
                        slash = fileName.IndexOf("/");
                        if (slash >= 0)
                        {
                            fileName = fileName.Substring(slash + 1);
                        }
                        else
                        {
                            searching = false;
                        }
                    }
                    writeString(M_TS_IMAGE, fileName); break;
                case "layer.name": writeString(M_L_NAME, data); break;
                // Opacity is stored as text, so a value like "0.5" keeps its decimal form.
                case "layer.opacity": writeString(M_L_OPACITY, data); break;
                // For "data.encoding", data holds the base64 layer text passed on by
                // getAttributes, not the word "base64".
                case "data.encoding": writeData(M_L_DATA, data); break;
                case "object.gid": writeWord(M_O_OBJECT, data); break;
                case "object.x": writeWord(M_O_X, data); break;
                case "object.y": writeWord(M_O_Y, data); break;
                case "object.property.name": writeString(M_O_PROPERTY_NAME, data); break;
                case "object.property.value": writeString(M_O_PROPERTY_VALUE, data); break;
                default: break;
            }
        }

        /// <summary>
        /// Shows a fixed About message box.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            MessageBox.Show("Written by Map Tools Author.\nauthor@mail.example", "About", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

    }
}
