using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Xml;
using System.Windows.Forms;
using System.Reflection;
using TuffFirmwareUpgrade.Strings;
using TuffFirmwareUpgrade.CommandLineModel;

namespace TuffFirmwareUpgrade.IniFileModel
{
	/// <summary>
	/// Handles the Ini File mechanics.
	/// Adds the / Removes entries from the Ini File.
	/// </summary>
	public class IniFile
	{
		#region Private Constants
		
		/// <summary>
		/// This marker stands for an empty value in the file. ReadString turns it back into an
		/// empty string, so a stored value of exactly two double quotes also reads back as empty.
		/// </summary>
		private const string EMPTY_STRING	= "\"\"";
		public const int BAD_VERSION		= -1;
		public const int WRITE_VERSION		= 1;
		public const string FILE_EXTENSION	= ".xml";

		// Default Environment type
		public const string DEFAULT_DIR	= "default";

		// Section Names
		public const string SECTION			= "section"; 
		public const string NAME			= "name";    
		public const string ENTRY			= "entry";   
		public const string THIS_FILE		= "thisFile";
		public const string STARTUP			= "startup";
		public const string MAIN_FORM		= "mainForm";
		public const string DEBUG			= "debug";
		public const string LANGUAGE		= "language";
		public const string COMMUNICATIONS	= "communications";
		public const string SETTINGS		= "settings";
		public const string SEARCH_INTERVAL	= "searchInterval";
		
		// Entry Names.
		public const string VERSION				= "version";
		public const string USE_DEFAULT_LANGUAGE	= "useDefaultLanguage";
		public const string DEFAULT				= "default";

		// Language Defaults
		public const string LANGUAGE_DEFAULT	= "en-US";
			
		// Boolean Value Constants
		public const string TRUE	= "true";
		public const string FALSE	= "false";
		public const string YES		= "yes";
		public const string NO		= "no";
			
		// Form Window State
		public const string MINIMISED	= "minimised";
		public const string NORMAL		= "normal";
		public const string MAXIMISED	= "maximised";
		public const string PATH		= "path";
		
		#endregion

		#region Private Static Variables

		/// <summary>
		/// This is set only once the file has loaded and its version is accepted. While it is
		/// false, the read, test and delete methods return their defaults.
		/// </summary>
		private static bool initialised	= false;
		private static bool dirty		= false;
		private static string path;
		private static string root;
		private static XmlDocument xmlDocument;
		private static Encoding encoding = Encoding.UTF8;
		private static int readVersion;
		private static int writeVersion	= WRITE_VERSION;


		#endregion
		
		#region Private Static Fields

		private static string environment = DEFAULT_DIR;
		
		#endregion
		
		#region Constructor

		public IniFile()
		{
		}
		
		#endregion

		#region Private Static Properties

		/// <summary>
		/// Getter for the read version of the ini file.
		/// </summary>
		public static int ReadVersion
		{
			get { return readVersion; }
		}

		/// <summary>
		/// Getter for environment type.
		/// </summary>
		public static string Environment
		{
			get { return IniFile.environment;}
		}

		/// <summary>
		/// Getter for if any values have been changed
		/// </summary>
		public static bool IsDirty
		{
			get { return IniFile.dirty;}
		}
		#endregion

		#region Static Methods

		/// <summary>
		/// Method to initialise the IniFile.
		/// </summary>
		public static void Initialise()
		{
			IniFile.environment = CommandLine.GetParameter(CommandLine.PARAM_ENV);
			if (IniFile.environment == null)
			{
				IniFile.environment = DEFAULT_DIR;
			}

			Read();
		}

		/// <summary>
		/// Read the Ini file.
		/// </summary>
		private static void Read()
		{
			// Construct the full path of the Ini file.
			root = Application.ProductName;
			// The file ends up at
			// ApplicationData\CompanyName\ProductName\environment\ProductName.xml, and each folder
			// is created in turn. If any step fails, a message is shown and initialised stays
			// false, so every read returns its default.
			path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\" + Application.CompanyName;
			if (!Directory.Exists(path))
			{
				// The Company Name Directory does not exist so create the directory.
				try
				{
					Directory.CreateDirectory(path);
				}
				catch (Exception e)
				{
					MessageBox.Show(e.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}

			path = path + @"\" + Application.ProductName;
			if (!Directory.Exists(path))
			{
				// The Application Name Directory does not exist so create the directory.
				try
				{
					Directory.CreateDirectory(path);
				}
				catch (Exception e)
				{
					MessageBox.Show(e.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}
			
			path = path + @"\" + environment;
			if (!Directory.Exists(path))
			{
				// The Profile Type Directory does not exist so create the directory.
				try
				{
					Directory.CreateDirectory(path);
				}
				catch (Exception e)
				{
					MessageBox.Show(e.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}

			path = path + @"\" + Application.ProductName + FILE_EXTENSION;
			if (!File.Exists(path))
			{
				// If the file is missing, it is seeded from the embedded default. When that fails,
				// reading stops here with initialised still false.
				if (!WriteBasicIniFile())
				{
					return;
				}
			}
			
			try
			{				
				xmlDocument = new XmlDocument();
				using (StreamReader reader = new StreamReader(path, encoding))
				{
					XmlTextReader xmlReader = new XmlTextReader(reader);
					xmlDocument.Load(xmlReader);
					xmlReader.Close();
					reader.Close();
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// Set the initialised flag to true so the ReadString and WriteString methods can work.
			initialised = true;			 
			// A file with no version entry reads as BAD_VERSION.
			readVersion = ReadInt(THIS_FILE, VERSION, BAD_VERSION);
			// The current version is written before the checks below, which marks the document
			// dirty. If a check fails, clearing initialised stops Write from saving that change.
			WriteInt(THIS_FILE, VERSION, writeVersion);
			if (readVersion == BAD_VERSION)
			{
			
				MessageBox.Show(SRGeneral.ErrorBadIniVersion, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				initialised = false;
				return;
			}
			else if (readVersion > WRITE_VERSION)
			{
				MessageBox.Show(SRGeneral.ErrorLaterIniVersion, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				initialised = false;
				return;
			}		
			return;
		}

		/// <summary>
		/// Write the Ini File back to disk (if something has changed and there are no problems).
		/// </summary>
		/// <returns>Boolean indicating whether writting of file was successful</returns>
		public static bool Write()
		{
			// Write returns true when there is nothing to save. It returns false only when the
			// delete or the save fails, after showing the message.
			if (!initialised)
			{
				return true;
			}

			if (!dirty)
			{
				return true;
			}

			if (File.Exists(path))
			{
				try
				{
					// If the save below fails after this delete, no file remains, and the next
					// Read seeds the default again.
					File.Delete(path);
				}
				catch (Exception e)
				{
					MessageBox.Show(e.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}

			try
			{
				using (StreamWriter writer = new StreamWriter(path, false, encoding))
				{
					xmlDocument.Save(writer);
					writer.Close();
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			// Dirty is cleared only after a successful save, so a failed Write can be called
			// again.
			dirty = false;
			return true;
		}

		/// <summary>
		/// Method to write the basic Ini file when the current one cannot be found.
		/// </summary>
		private static bool WriteBasicIniFile()
		{
			string appName = Application.ProductName;
			try
			{
				// Both the assembly name and the resource prefix come from ProductName. If the
				// resource is not found, the failure lands in the catch, shows the message and
				// returns false.
				Assembly appAssembly = Assembly.Load(appName);
				Stream stream = appAssembly.GetManifestResourceStream(appName + ".IniFileModel.DefaultIniFile.xml");
				
				XmlDocument defaultXmlDocument	= new XmlDocument ();
				XmlTextReader xmlTextReader		= new XmlTextReader (stream);
				using (XmlTextWriter xmlTextWriter = new XmlTextWriter (path, encoding))
				{
					defaultXmlDocument.Load(xmlTextReader);
					defaultXmlDocument.Save(xmlTextWriter);

					xmlTextReader.Close();
					xmlTextWriter.Close();
					stream.Close();
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, appName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			} 
			return true;
		}
      	
		#region General String Read/Write Methods

		/// <summary>
		/// The get method is the general string case.  All other data types are converted to string on write / converted back on read.
		/// </summary>
		/// <param name="section">Section name (must always be supplied)</param>
		/// <param name="entry">Entry name (may be null</param>
		/// <param name="defaultValue">Value returned when read operation fails.</param>
		/// <returns></returns>
		public static string ReadString (string section, string entry, string defaultValue)
		{
			if (!initialised)
			{
				return defaultValue;
			}

			if (xmlDocument == null)
			{
				return defaultValue;
			}

			XmlElement xmlElement = xmlDocument.DocumentElement;
			// Names are placed inside double quotes in the XPath, so a section or entry name must
			// not contain a double quote.
			XmlNode xmlNode = xmlElement.SelectSingleNode(GetSectionPath(section) + @"/" + GetEntryPath(entry));
			// If either the section or the entry is absent, defaultValue is returned. If the entry
			// is present, its text is returned as stored, even when the caller cannot convert it.
			if (xmlNode != null)
			{
				// Convert the string back to its original state (add '"'?'").
				if (xmlNode.InnerText == EMPTY_STRING)
				{
					return (string.Empty);
				}
				else
				{ 
					return (xmlNode.InnerText);
				}
			}
			return (defaultValue);
		}

		/// <summary>
		/// General method to write a string to the Ini file.
		/// </summary>
		/// <param name="section">section to write to</param>
		/// <param name="entry">entry to write</param>
		/// <param name="newValue">new value</param>
		public static void WriteString (string section, string entry, string newValue)
		{
			// Unlike the reads, this does not check initialised, so it still edits a document
			// whose version was rejected. Write will not save it.
			if (xmlDocument == null)
			{
				return;
			}
			
			XmlElement rootElement = xmlDocument.DocumentElement;
			XmlNode sectionNode = rootElement.SelectSingleNode(GetSectionPath(section));
			XmlElement sectionElement;
			XmlAttribute sectionAttribute;
			// Missing section and entry nodes are created on demand and appended after any
			// existing ones.
			if (sectionNode == null)
			{
				sectionElement = xmlDocument.CreateElement(SECTION);
				sectionAttribute = xmlDocument.CreateAttribute(NAME);
				sectionAttribute.Value = section;
				sectionElement.Attributes.Append(sectionAttribute);
				sectionNode = rootElement.AppendChild(sectionElement);
			}

			XmlNode entryNode = sectionNode.SelectSingleNode(GetEntryPath(entry));
			if (entryNode == null)
			{
				// As with the section we have to add a new node.
				XmlElement entryElement = xmlDocument.CreateElement(ENTRY);
				XmlAttribute entryAttribute = xmlDocument.CreateAttribute(NAME);
				entryAttribute.Value = entry;
				entryElement.Attributes.Append(entryAttribute);
				entryNode = sectionNode.AppendChild(entryElement);
			}

			// newValue must not be null, because its Length is read here.
			if (newValue.Length == 0)
			{
				// As XMLDocument does not allow empty strings we have to convert to this EMPTY_STRING magic string.
				entryNode.InnerText = EMPTY_STRING;
			}
			else
			{
				entryNode.InnerText = newValue;
			}
			// Dirty is set on every write, even when the value is unchanged.
			dirty = true;
			return;
		}
		#endregion

		#region Integer Read/Write Methods

		/// <summary>
		/// Read an Integer.  Converts whatever is in the file to an integer.  On failure returns defaultValue.
		/// </summary>
		/// <param name="section">Section name</param>
		/// <param name="entry">Entry name</param>
		/// <param name="defaultValue">Value returned on read failure</param>
		/// <returns></returns>
		public static int ReadInt(string section, string entry, int defaultValue)
		{
			try
			{
				// Parsing uses the current culture. An empty value, bad text or a number that
				// overflows Int32 returns defaultValue.
				return Convert.ToInt32(ReadString(section, entry, Convert.ToString(defaultValue)));
			}
			catch (Exception)
			{
			}
			return defaultValue;
		}
		
		/// <summary>
		/// Write an Integer in the Ini file.
		/// </summary>
		/// <param name="section">Section name</param>
		/// <param name="entry">Entry name</param>
		/// <param name="newValue">Value to write</param>
		public static void WriteInt(string section, string entry, int newValue)
		{
			WriteString(section, entry, Convert.ToString(newValue));
		}

		/// <summary>
		/// Read a Long Integer.  Converts whatever is in the file to a long.  On failure returns defaultValue.
		/// </summary>
		/// <param name="section">Section name</param>
		/// <param name="entry">Entry name</param>
		/// <param name="defaultValue">Value returned on read failure</param>
		/// <returns></returns>
		public static long ReadLong(string section, string entry, long defaultValue)
		{
			try
			{
				return Convert.ToInt64(ReadString(section, entry, Convert.ToString(defaultValue)));
			}
			catch (Exception)
			{
			}
			return defaultValue;
		}

		/// <summary>
		/// Write a Long Integer in the Ini file.
		/// </summary>
		/// <param name="section">Section name</param>
		/// <param name="entry">Entry name</param>
		/// <param name="newValue">Value to write</param>
		public static void WriteLong(string section, string entry, long newValue)
		{
			WriteString(section, entry, Convert.ToString(newValue));
		}

		#endregion

		#region Boolean Read/Write Methods

		/// <summary>
		/// Read a boolean value
		/// </summary>
		/// <param name="section">Section name</param>
		/// <param name="entry">Entry name</param>
		/// <param name="defaultValue">Value returned on read failure</param>
		/// <returns></returns>
		public static bool ReadBool(string section, string entry, bool defaultValue)
		{
			// A missing or empty entry gives defaultValue. Only the exact text "true" gives true;
			// anything else, including "True" or "yes", gives false.
			string value = ReadString(section, entry, string.Empty);
			if (value == string.Empty)
			{
				return defaultValue;
			}
			else if (value == TRUE)
			{
				return true; 
			}
			return false;
		}

		/// <summary>
		/// Write a boolean Ini file.
		/// </summary>
		/// <param name="section">Section name</param>
		/// <param name="entry">Entry name</param>
		/// <param name="newValue">Value to write</param>
		public static void WriteBool(string section, string entry, bool newValue)
		{
			if (newValue)
			{
				WriteString(section, entry, TRUE);
				return;
			}
			WriteString(section, entry, FALSE);
			return;
		}

		#endregion

		#region Real Read/Write Methods

		/// <summary>
		/// Read a double value
		/// </summary>
		/// <param name="section">Section name</param>
		/// <param name="entry">Entry name</param>
		/// <param name="defaultValue">Value returned on read failure</param>
		/// <returns></returns>
		public static double ReadDouble(string section, string entry, double defaultValue)
		{
			try
			{
				// Write and read both use the invariant culture, so a value saved under one
				// /language reads back the same under another.
				return Convert.ToDouble(ReadString(section, entry, Convert.ToString(defaultValue, CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
			}
			return defaultValue;
		}

		/// <summary>
		/// Write a double value
		/// </summary>
		/// <param name="section">Section name</param>
		/// <param name="entry">Entry name</param>
		/// <param name="newValue">Value to write</param>
		public static void WriteDouble(string section, string entry, double newValue)
		{
			WriteString(section, entry, Convert.ToString(newValue, CultureInfo.InvariantCulture));
		}

		#endregion

		#region Section Existence / Delete Methods

		/// <summary>
		/// Test for the existance of a section
		/// </summary>
		/// <param name="section">Section name</param>
		/// <returns></returns>
		public static bool TestForSection(string section)
		{
			if (!initialised)
			{
				return false;
			}

			if (xmlDocument == null)
			{
				return false;
			}

			XmlElement xmlElement = xmlDocument.DocumentElement;
			XmlNode xmlNode = xmlElement.SelectSingleNode(GetSectionPath(section));
			if (xmlNode == null)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Delete a section.
		/// </summary>
		/// <param name="section">Section name</param>
		/// <returns></returns>
		public static bool DeleteSection(string section)
		{
			// This returns true whether or not the section existed.
			if (!initialised)
			{
				return false;
			}

			if (xmlDocument == null)
			{
				return false;
			}
			XmlElement xmlElement = xmlDocument.DocumentElement;
			XmlNode xmlNode = xmlElement.SelectSingleNode(GetSectionPath(section));
			if (xmlNode != null)
			{
				// Only the first matching section is removed. Removal sets dirty, so Write saves
				// it.
				xmlElement.RemoveChild(xmlNode);
				dirty = true;
			}

			return true;
		}

		#endregion

		#region Minor Support Functions

		/// <summary>
		/// Method to get the xml section path from the section name.
		/// </summary>
		/// <param name="section">The section name.</param>
		/// <returns>A string of the section path.</returns>
		private static string GetSectionPath(string section)
		{
			// For example, "startup" gives section[@name="startup"].
			return ("section[@name=\"" + section + "\"]");
		}

		/// <summary>
		/// Method to get the xml entry path from the entry name.
		/// </summary>
		/// <param name="entry">The entry name.</param>
		/// <returns>A string of the entry path.</returns>
		private static string GetEntryPath(string entry)
		{
			return ("entry[@name=\"" + entry + "\"]");
		}
		
		#endregion
	
		#endregion
	}
}
