using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;

namespace TuffFirmwareUpgrade.ConversionModel
{
	/// <summary>
	/// Assortment of conversion methods
	/// </summary>
	public class Conversion
	{
		public static byte [] StringToByteArray (string str)
		{
			System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
			// Characters outside ASCII are encoded as '?'.
			return encoding.GetBytes(str);
		}

		public static string ByteArrayToString (byte [] bytes)
		{
			System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
			string str = encoding.GetString(bytes);
			// Trailing NULs are removed so that a zero-padded fixed-size buffer yields only its
			// text. Bytes above 0x7F decode as '?'.
			str = str.TrimEnd(new char[]{'\0'});
			return str;
		}

		public static double RoundToOne(double d)
		{
			// This rounds half away from zero, so 2.5 gives 3 and -2.5 gives -3. The cast to long
			// limits the input to the long range.
			double sign = d<0 ? -1 : 1;
			d = Math.Abs(d) + 0.5;
			d = (long)d;
			d *= sign;
			return d;
		}

		public static double RoundToPointFive(double d)
		{
			// This rounds to the nearest whole number, except that an exact .5 fraction is kept.
			// For example, 2.3 gives 2, 2.5 gives 2.5 and 2.7 gives 3.
			double sign = d<0 ? -1 : 1;
			d = Math.Abs(d);
			double integer = (long)d;
			double fraction = d - integer;
			if (fraction < 0.5)
			{
					fraction = 0;
			}
			if (fraction > 0.5)
			{
					integer++;
					fraction = 0;
			}
			d = (integer + fraction) * sign;
			return d;
		}

		public static double RoundToPointOne(double d)
		{
			double sign = d<0 ? -1 : 1;
			// For example, 1.25 becomes 12.5 + 0.5 = 13 after truncation, so the result is 1.3;
			// -1.25 gives -1.3.
			d = Math.Abs(d) * 10 + 0.5;
			d = (long)d / 10.0;
			d *= sign;
			return d;
		}

		public static double RoundToPointZeroOne(double d)
		{
			double sign = d<0 ? -1 : 1;
			// For example, 0.125 becomes 12.5 + 0.5 = 13 after truncation, so the result is 0.13.
			d = Math.Abs(d) * 100 + 0.5;
			d = (long)d / 100.0;
			d *= sign;
			return d;
		}

		public static string CompactPath(string path, Font font, int width)
		{
			// ModifyString writes into the string passed in, so a separate copy keeps the caller's
			// string unchanged.
			string str = string.Copy(path);
			// the null tstring terminates the original passed filename or changes
			// each char to a space (its' unknown / undocumented)
			TextRenderer.MeasureText(str, font, new Size(width,0), TextFormatFlags.ModifyString | TextFormatFlags.PathEllipsis);

			// So terminate the string at the 1st null
			int index =  str.IndexOf('\0');
			if (index >= 0)
			{
				str = str.Substring(0, index);
			}
			return str;
		}

		/// <summary>
		/// Attempt to parse a double data type that us stored with a decimal point.
		/// </summary>
		/// <param name="text">The text to attempt to parse</param>
		/// <param name="value">The value after parsing (if successful)</param>
		/// <returns>A boolean indicating success or failure</returns>
		public static bool ParseDoubleValueGB(string text, out double value)
		{
			value = 0;
			if (text == null)
			{
				return false;
			}

			NumberFormatInfo numberFormatInfo;
			// The UI culture's format is cloned, but '.' and ',' are forced, so "1,234.5" parses
			// as 1234.5 whatever the language.
			CultureInfo ci = Thread.CurrentThread.CurrentUICulture;

			// Clone the current culture
			numberFormatInfo = (NumberFormatInfo)ci.NumberFormat.Clone(); 

			// Change the decimal point to a '.'
			numberFormatInfo.NumberDecimalSeparator = "."; 
			numberFormatInfo.NumberGroupSeparator = ",";
			try
			{
				value = double.Parse(text, numberFormatInfo); 
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Convert a double data type to a string using a decimal point.
		/// </summary>
		/// <param name="value">The double value to convert</param>
		/// <param name="format">The format string to use (e.g. 2dp = "0.00")</param>
		/// <returns>A string representation of value with format applied</returns>
		public static string DoubleToStringGB(double value, string format)
		{
			// Build a culture that has '.' as decimal point
			CultureInfo ci = new CultureInfo("en-GB");
			// For example, with format "0.00", 3.14159 gives "3.14" under any thread culture.
			string text = value.ToString(format, ci);

			return text;

		}

		/// <summary>
		/// Convert an int data type to a string
		/// </summary>
		/// <param name="value">The int value to convert</param>
		/// <returns>A string representation of value</returns>
		public static string IntToStringGB(int value)
		{
			// Build a culture that has no group separator
			CultureInfo ci = new CultureInfo("en-GB");
			// The default format never adds a group separator, so 12345 gives "12345".
			string text = value.ToString(ci);

			return text;

		}


		#region Constructor
		
		public Conversion()
		{
		}
		
		#endregion
	}
}
