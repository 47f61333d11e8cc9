namespace TuffFirmwareUpgrade.Strings
{
	using System;
	/// <summary>
	/// Strongly Typed Resources Documentation
	/// </summary>
	internal class SRGeneral
	{
		/// <summary>
		/// Sets the culture for every lookup in this class. It is static, so one change applies to
		/// all threads and to all later reads. Left null, ResourceManager falls back to the
		/// thread's current UI culture.
		/// </summary>
		public static System.Globalization.CultureInfo Culture
		{
			get { return Keys_SRGeneral.Culture; }
			set { Keys_SRGeneral.Culture = value; }
		}
		/// <summary>
		/// Operation aborted by user.
		/// </summary>
		internal static string AbortedByUser
		{
			// Each property reads the resource afresh on every access, so a change to Culture
			// shows up on the next read.
			get { return Keys_SRGeneral.GetString("AbortedByUser"); }
		}
		/// <summary>
		/// Application
		/// </summary>
		internal static string Application
		{
			get { return Keys_SRGeneral.GetString("Application"); }
		}
		/// <summary>
		/// BIN files (*.BIN)|*.bin
		/// </summary>
		internal static string BinFilter
		{
			get { return Keys_SRGeneral.GetString("BinFilter"); }
		}
		/// <summary>
		/// Are you sure that you want to exit?
		/// </summary>
		internal static string CancelAreYouSureQuestion
		{
			get { return Keys_SRGeneral.GetString("CancelAreYouSureQuestion"); }
		}
		/// <summary>
		/// Do you want to cancel the upgrade process?
		/// </summary>
		internal static string CancelUpgradeQuestion
		{
			get { return Keys_SRGeneral.GetString("CancelUpgradeQuestion"); }
		}
		/// <summary>
		/// Checking image file.
		/// </summary>
		internal static string CheckingImageFile
		{
			get { return Keys_SRGeneral.GetString("CheckingImageFile"); }
		}
		/// <summary>
		/// Click the upgrade button to start.
		/// </summary>
		internal static string ClickUpgradeButton
		{
			get { return Keys_SRGeneral.GetString("ClickUpgradeButton"); }
		}
		/// <summary>
		/// Closing application.
		/// </summary>
		internal static string ClosingApplication
		{
			get { return Keys_SRGeneral.GetString("ClosingApplication"); }
		}
		/// <summary>
		/// Creating tuff drive on T:\.
		/// </summary>
		internal static string CreatingDrive
		{
			get { return Keys_SRGeneral.GetString("CreatingDrive"); }
		}
		/// <summary>
		/// The selected image is different in font or configuration.
		/// </summary>
		internal static string DifferentFirmware
		{
			get { return Keys_SRGeneral.GetString("DifferentFirmware"); }
		}
		/// <summary>
		/// The firmware you are upgrading to is different than the one that is currently on the device.  This may require that some user options be reconfigured.  If your path uses special firmware, all extra files are still present.  Do you wish to continue?
		/// </summary>
		internal static string DifferentFirmwareQuestion
		{
			get { return Keys_SRGeneral.GetString("DifferentFirmwareQuestion"); }
		}
		/// <summary>
		/// Eeprom to Flash
		/// </summary>
		internal static string Eeprom2Flash
		{
			get { return Keys_SRGeneral.GetString("Eeprom2Flash"); }
		}
		/// <summary>
		/// Engineering mode is active.  This may cause the upgrade to fail.
		/// </summary>
		internal static string EngineeringModeActive
		{
			get { return Keys_SRGeneral.GetString("EngineeringModeActive"); }
		}
		/// <summary>
		/// Error
		/// </summary>
		internal static string Error
		{
			get { return Keys_SRGeneral.GetString("Error"); }
		}
		/// <summary>
		/// Uspected bad ini file version.  Missing or not correct.  A higher version is either not available or not support by the upgrade application.
		/// </summary>
		internal static string ErrorBadIniVersion
		{
			get { return Keys_SRGeneral.GetString("ErrorBadIniVersion"); }
		}
		/// <summary>
		/// Suspected newer version of ini file.  Update this application then try again.
		/// </summary>
		internal static string ErrorLaterIniVersion
		{
			get { return Keys_SRGeneral.GetString("ErrorLaterIniVersion"); }
		}
		/// <summary>
		/// Error balanced writing forcing ini to remain closed.
		/// </summary>
		internal static string ErrorWritingIniClose
		{
			get { return Keys_SRGeneral.GetString("ErrorWritingIniClose"); }
		}
		/// <summary>
		/// Executing boot code.
		/// </summary>
		internal static string ExecutingBootCode
		{
			get { return Keys_SRGeneral.GetString("ExecutingBootCode"); }
		}
		/// <summary>
		/// False
		/// </summary>
		internal static string False
		{
			get { return Keys_SRGeneral.GetString("False"); }
		}
		/// <summary>
		/// Formatting tuff drive.
		/// </summary>
		internal static string FormattingDrive
		{
			get { return Keys_SRGeneral.GetString("FormattingDrive"); }
		}
		/// <summary>
		/// The selected image file does not have a valid section or has been corrupted.
		/// </summary>
		internal static string ImageFileCorrupt
		{
			get { return Keys_SRGeneral.GetString("ImageFileCorrupt"); }
		}
		/// <summary>
		/// The selected image file does not have a valid section or has been corrupted.
		/// </summary>
		internal static string ImageFileCorruptException
		{
			get { return Keys_SRGeneral.GetString("ImageFileCorruptException"); }
		}
		/// <summary>
		/// Information
		/// </summary>
		internal static string Information
		{
			get { return Keys_SRGeneral.GetString("Information"); }
		}
		/// <summary>
		/// Looking for tuff.
		/// </summary>
		internal static string LookingForTuff
		{
			get { return Keys_SRGeneral.GetString("LookingForTuff"); }
		}
		/// <summary>
		/// Low
		/// </summary>
		internal static string Low
		{
			get { return Keys_SRGeneral.GetString("Low"); }
		}
		/// <summary>
		/// You are about to upgrade using a newer version of firmware then what appears to currently be on the device.  Do you wish to continue?
		/// </summary>
		internal static string NewerFirmwareQuestion
		{
			get { return Keys_SRGeneral.GetString("NewerFirmwareQuestion"); }
		}
		/// <summary>
		/// Tuff Firmware Upgrade Utility
		/// </summary>
		internal static string NiceApplicationName
		{
			get { return Keys_SRGeneral.GetString("NiceApplicationName"); }
		}
		/// <summary>
		/// No
		/// </summary>
		internal static string No
		{
			get { return Keys_SRGeneral.GetString("No"); }
		}
		/// <summary>
		/// Null
		/// </summary>
		internal static string Null
		{
			get { return Keys_SRGeneral.GetString("Null"); }
		}
		/// <summary>
		/// OK
		/// </summary>
		internal static string Ok
		{
			get { return Keys_SRGeneral.GetString("Ok"); }
		}
		/// <summary>
		/// The selected image is older in firmware version than what appears to currently be on the device.
		/// </summary>
		internal static string OlderFirmware
		{
			get { return Keys_SRGeneral.GetString("OlderFirmware"); }
		}
		/// <summary>
		/// You are about to upgrade using an older version of firmware then what appears to currently be on the device.  This is not recommended but may be requested and will work.  However, if the font or configuration are different, you may need to restore the configuration to what is preferred.  If your path uses special firmware, all extra files are still present. Do you wish to continue?
		/// </summary>
		internal static string OlderFirmwareQuestion
		{
			get { return Keys_SRGeneral.GetString("OlderFirmwareQuestion"); }
		}
		/// <summary>
		/// You are attempting to open or close a port that has either already been successfully opened or already successfully closed.
		/// </summary>
		internal static string OpenCloseSyncException
		{
			get { return Keys_SRGeneral.GetString("OpenCloseSyncException"); }
		}
		/// <summary>
		/// Part number
		/// </summary>
		internal static string PartNumber
		{
			get { return Keys_SRGeneral.GetString("PartNumber"); }
		}
		/// <summary>
		/// Removing tuff drive.
		/// </summary>
		internal static string RemovingDrive
		{
			get { return Keys_SRGeneral.GetString("RemovingDrive"); }
		}
		/// <summary>
		/// You are about to upgrade using the same version of firmware that appears to be currently on the device.  This may be okay under special circumstances.  Do you wish to continue?
		/// </summary>
		internal static string SameFirmwareQuestion
		{
			get { return Keys_SRGeneral.GetString("SameFirmwareQuestion"); }
		}
		/// <summary>
		/// Select tuffwriter firmware image file path.
		/// </summary>
		internal static string SelectImagePath
		{
			get { return Keys_SRGeneral.GetString("SelectImagePath"); }
		}
		/// <summary>
		/// Sending base code.
		/// </summary>
		internal static string SendingBaseCode
		{
			get { return Keys_SRGeneral.GetString("SendingBaseCode"); }
		}
		/// <summary>
		/// Sending boot code.
		/// </summary>
		internal static string SendingBootCode
		{
			get { return Keys_SRGeneral.GetString("SendingBootCode"); }
		}
		/// <summary>
		/// Sending restart to boot code.
		/// </summary>
		internal static string SendingRestart
		{
			get { return Keys_SRGeneral.GetString("SendingRestart"); }
		}
		/// <summary>
		/// Sending start bootstrap to boot code.
		/// </summary>
		internal static string SendingStartBootstrap
		{
			get { return Keys_SRGeneral.GetString("SendingStartBootstrap"); }
		}
		/// <summary>
		/// True
		/// </summary>
		internal static string True
		{
			get { return Keys_SRGeneral.GetString("True"); }
		}
		/// <summary>
		/// Tuff not found.
		/// </summary>
		internal static string TuffNotFound
		{
			get { return Keys_SRGeneral.GetString("TuffNotFound"); }
		}
		/// <summary>
		/// Unknown
		/// </summary>
		internal static string Unknown
		{
			get { return Keys_SRGeneral.GetString("Unknown"); }
		}
		/// <summary>
		/// The selected image contains a version of firmware that appears to be currently on the device.
		/// </summary>
		internal static string UnknownFirmware
		{
			get { return Keys_SRGeneral.GetString("UnknownFirmware"); }
		}
		/// <summary>
		/// The version of firmware that appears to currently be on the device is unknown.  This may be the first time this code is being used on this device, or this particular data may be unavailable.  Do you wish to continue upgrading?
		/// </summary>
		internal static string UnknownFirmwareQuestion
		{
			get { return Keys_SRGeneral.GetString("UnknownFirmwareQuestion"); }
		}
		internal static string UpgradeDelimiter
		{
			get { return Keys_SRGeneral.GetString("UpgradeDelimiter"); }
		}
		/// <summary>
		/// Upgrade Fail
		/// </summary>
		internal static string UpgradeFail
		{
			get { return Keys_SRGeneral.GetString("UpgradeFail"); }
		}
		/// <summary>
		/// Upgrade Success
		/// </summary>
		internal static string UpgradeSuccess
		{
			get { return Keys_SRGeneral.GetString("UpgradeSuccess"); }
		}
		/// <summary>
		/// Upgrading tuff.
		/// </summary>
		internal static string UpgradingTuff
		{
			get { return Keys_SRGeneral.GetString("UpgradingTuff"); }
		}
		/// <summary>
		/// The USB Port was not found.  Device Not Present & No Interface were both not found.  Check to make sure that FTDIBUS and USB entries are found in Device Manager and at least one of the four (under the USB branch) have ownership by 'Serial Converter'.  For four instances of USB Hubs, \'Serial Converter\' may be used.  If the two entries do not exist, download the SDK and install the device drivers.
		/// </summary>
		internal static string USBNotFound
		{
			get { return Keys_SRGeneral.GetString("USBNotFound"); }
		}
		/// <summary>
		/// Version
		/// </summary>
		internal static string Version
		{
			get { return Keys_SRGeneral.GetString("Version"); }
		}
		/// <summary>
		/// Waiting.
		/// </summary>
		internal static string Waiting
		{
			get { return Keys_SRGeneral.GetString("Waiting"); }
		}
		/// <summary>
		/// Warning
		/// </summary>
		internal static string Warning
		{
			get { return Keys_SRGeneral.GetString("Warning"); }
		}
		/// <summary>
		/// Yes
		/// </summary>
		internal static string Yes
		{
			get { return Keys_SRGeneral.GetString("Yes"); }
		}
		/// <summary>
		/// The language '{0:S}' is not supported by this tool.
		/// </summary>
		internal static string BadLanguage(string language)
		{
			// The format string comes from the resources, but string.Format is called without a
			// provider. Placeholders are therefore formatted with the thread's current culture,
			// not with Culture. If the key is missing, the lookup yields null and Format throws
			// ArgumentNullException.
			return string.Format(Keys_SRGeneral.GetString("BadLanguage"), language);
		}
		/// <summary>
		/// The tuff is indicating a low battery below the usable limit of {0:F02} volts.
		/// </summary>
		internal static string BatteryTooLow(double limit)
		{
			// With the {0:F02} pattern documented above, a limit of 3.5 renders as 3.50, or as
			// 3,50 where the current culture uses a comma.
			return string.Format(Keys_SRGeneral.GetString("BatteryTooLow"), limit);
		}
		/// <summary>
		/// Sending page: {0:d}.
		/// </summary>
		internal static string SendingPage(int page)
		{
			// {0:d} prints the page as a plain integer, so page 12 gives 12.
			return string.Format(Keys_SRGeneral.GetString("SendingPage"), page);
		}
		/// <summary>
		/// Holds the resource key names, the shared ResourceManager and the culture used by the
		/// properties above.
		/// </summary>
		internal class Keys_SRGeneral
		{
			internal static System.Globalization.CultureInfo Culture
			{
				get { return _culture; }
				set { _culture = value; }
			}
			/// <summary>
			/// These constants must match the resource names exactly. The properties above pass
			/// their own string literals rather than these constants, so renaming a key means
			/// changing both places and the resource file.
			/// </summary>
			internal const string AbortedByUser = "AbortedByUser";
			internal const string Application = "Application";
			internal const string BadLanguage = "BadLanguage";
			internal const string BatteryTooLow = "BatteryTooLow";
			internal const string BinFilter = "BinFilter";
			internal const string CancelAreYouSureQuestion = "CancelAreYouSureQuestion";
			internal const string CancelUpgradeQuestion = "CancelUpgradeQuestion";
			internal const string CheckingImageFile = "CheckingImageFile";
			internal const string ClickUpgradeButton = "ClickUpgradeButton";
			internal const string ClosingApplication = "ClosingApplication";
			internal const string CreatingDrive = "CreatingDrive";
			internal const string DifferentFirmware = "DifferentFirmware";
			internal const string DifferentFirmwareQuestion = "DifferentFirmwareQuestion";
			internal const string Eeprom2Flash = "Eeprom2Flash";
			internal const string EngineeringModeActive = "EngineeringModeActive";
			internal const string Error = "Error";
			internal const string ErrorBadIniVersion = "ErrorBadIniVersion";
			internal const string ErrorLaterIniVersion = "ErrorLaterIniVersion";
			internal const string ErrorWritingIniClose = "ErrorWritingIniClose";
			internal const string ExecutingBootCode = "ExecutingBootCode";
			internal const string False = "False";
			internal const string FormattingDrive = "FormattingDrive";
			internal const string ImageFileCorrupt = "ImageFileCorrupt";
			internal const string ImageFileCorruptException = "ImageFileCorruptException";
			internal const string Information = "Information";
			internal const string LookingForTuff = "LookingForTuff";
			internal const string Low = "Low";
			internal const string NewerFirmwareQuestion = "NewerFirmwareQuestion";
			internal const string NiceApplicationName = "NiceApplicationName";
			internal const string No = "No";
			internal const string Null = "Null";
			internal const string Ok = "Ok";
			internal const string OlderFirmware = "OlderFirmware";
			internal const string OlderFirmwareQuestion = "OlderFirmwareQuestion";
			internal const string OpenCloseSyncException = "OpenCloseSyncException";
			internal const string PartNumber = "PartNumber";
			internal const string RemovingDrive = "RemovingDrive";
			internal const string SameFirmwareQuestion = "SameFirmwareQuestion";
			internal const string SelectImagePath = "SelectImagePath";
			internal const string SendingBaseCode = "SendingBaseCode";
			internal const string SendingBootCode = "SendingBootCode";
			internal const string SendingPage = "SendingPage";
			internal const string SendingRestart = "SendingRestart";
			internal const string SendingStartBootstrap = "SendingStartBootstrap";
			internal const string True = "True";
			internal const string TuffNotFound = "TuffNotFound";
			internal const string Unknown = "Unknown";
			internal const string UnknownFirmware = "UnknownFirmware";
			internal const string UnknownFirmwareQuestion = "UnknownFirmwareQuestion";
			internal const string UpgradeDelimiter = "UpgradeDelimiter";
			internal const string UpgradeFail = "UpgradeFail";
			internal const string UpgradeSuccess = "UpgradeSuccess";
			internal const string UpgradingTuff = "UpgradingTuff";
			internal const string USBNotFound = "USBNotFound";
			internal const string Version = "Version";
			internal const string Waiting = "Waiting";
			internal const string Warning = "Warning";
			internal const string Yes = "Yes";
			/// <summary>
			/// The base name must match the base name of the resources embedded in this assembly.
			/// If no resources are found under it, every lookup throws
			/// MissingManifestResourceException.
			/// </summary>
			internal static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("TuffFirmwareUpgrade.Strings.SRGeneral.srt", typeof(SRGeneral).Assembly);
			private static System.Globalization.CultureInfo _culture = null;
#pragma warning disable
			internal static string GetString(string key)
			{
				// Returns null when the key is absent from both the requested culture and the
				// neutral resources.
				return resourceManager.GetString(key, _culture);
			}
			internal static string GetString(string key, object[] args)
			{
				// args fill the placeholders by index. A placeholder index beyond the supplied
				// args makes string.Format throw FormatException.
				string s = resourceManager.GetString(key, _culture);
				s = string.Format(s, args);
				return s;
			}
		}
	}
}
