using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Globalization;
using System.Threading;
using System.Reflection;
using System.IO;
using TuffFirmwareUpgrade.CommandLineModel;
using TuffFirmwareUpgrade.Strings;

namespace TuffFirmwareUpgrade.ResourceModel
{
	/// <summary>
	/// Manages retrieval of resources/ string resources for localisation
	/// </summary>
	public class Resource
	{
		#region Private Variables

		private static ResourceManager stringResources;
		private static Assembly assembly;

		#endregion

		#region Constructors

		public Resource()
		{
		}

		static Resource()
		{
		}

		#endregion

		#region Static methods

		/// <summary>
		/// Initialise the Resource manager
		/// </summary>
		public static void Initialise()
		{
			// :NOTE: Do not initialise the Strings class until the language is set

			// If Optional Language Parameter has been specified
			if (CommandLine.ParameterExists(CommandLine.LANGUAGE))
			{
				// Get the specified Language
				string specifiedLanguage = CommandLine.GetParameter(CommandLine.LANGUAGE);

				// Try to set Language to specified value
				CultureInfo currentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
				// Both cultures are saved first so that an invalid language name leaves them as
				// they were. The error text is then shown in the original language.
				CultureInfo currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
				try
				{
					// The formatting culture changes too, so number parsing and formatting
					// elsewhere also follow /language. An empty /language value gives the
					// invariant culture and raises no error.
					System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(specifiedLanguage);
					System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(specifiedLanguage);
				}
				catch (Exception)
				{
					System.Threading.Thread.CurrentThread.CurrentUICulture = currentUICulture;
					System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
					MessageBox.Show(SRGeneral.BadLanguage(specifiedLanguage), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			// Create a ResourceManager instance for accessing strings files
			stringResources = new ResourceManager(Application.ProductName + ".Resources.Strings", Assembly.GetExecutingAssembly());

			// Get the assembly which contains these resources
			assembly = Assembly.Load(Application.ProductName);
		}

		/// <summary>
		/// Get a bitmap from the assembly
		/// </summary>
		/// <param name="path">path (within assembly) to bitmap</param>
		/// <returns>bitmap (null if it doesn't exist)</returns>
		public static Bitmap GetBitmap(string path)
		{
			if (path == null)
			{
				return null;
			}

			Bitmap bitmap = null;
			try
			{
				// The name is ProductName + "." + path; for example, "Icons.ApplicationIcon.ico"
				// gives "<ProductName>.Icons.ApplicationIcon.ico". The stream is left open because
				// an image from FromStream needs it for its lifetime.
				Stream stream = assembly.GetManifestResourceStream(Application.ProductName + @"." + path);
				if (stream != null)
				{
					bitmap = (Bitmap)Bitmap.FromStream(stream);
				}
			}
			catch (Exception)
			{
				bitmap = null;
			}
			return bitmap;
		}

		/// <summary>
		/// Get a cursor from the assembly
		/// </summary>
		/// <param name="path">path (within assembly) to cursor</param>
		/// <returns>cursor (null if it doesn't exist)</returns>
		public static Cursor GetCursor(string path)
		{
			if (path == null)
			{
				return null;
			}

			Cursor cursor = null;
			try
			{
				Stream stream = assembly.GetManifestResourceStream(Application.ProductName + @"." + path);
				if (stream != null)
				{
					cursor = new Cursor(stream);
				}
			}
			catch (Exception)
			{
				cursor = null;
			}
			return cursor;
		}

		/// <summary>
		/// Get a icon from the assembly
		/// </summary>
		/// <param name="path">path (within assembly) to icon</param>
		/// <returns>icon (null if it doesn't exist)</returns>
		public static Icon GetIcon(string path)
		{
			if (path == null)
			{
				return null;
			}

			Icon icon = null;
			try
			{
				Stream stream = assembly.GetManifestResourceStream(Application.ProductName + @"." + path);
				if (stream != null)
				{
					icon = new Icon(stream);
				}
			}
			catch (Exception)
			{
				icon = null;
			}
			return icon;
		}

		#endregion
	}
}
