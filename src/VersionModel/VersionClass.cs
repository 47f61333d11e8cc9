using System;

namespace TuffFirmwareUpgrade.VersionModel
{
	/// <summary>
	/// Handles version information.
	/// </summary>
	class VersionClass
	{
		#region Public Constants

		// :NOTE: Complete this section with correct version information prior to release and for every build.
		//        Don't forget to change the Drawing Number.
		public const string PROJECT_NUMBER			= "197";
		public const string CODE_NUMBER				= "126";
		public const string MAJOR_NUMBER			= "02";
		public const string DEVELOPMENT_NUMBER		= "00";
		public const string ASSEMBLY_VERSION_NUMBER	= PROJECT_NUMBER + "." + CODE_NUMBER + "." + MAJOR_NUMBER + "." + DEVELOPMENT_NUMBER;
		public const string DRAWING_NUMBER			= PROJECT_NUMBER + CODE_NUMBER + "A";
		public const string LONG_VERSION_NUMBER		= CODE_NUMBER + "-" + MAJOR_NUMBER + "." + DEVELOPMENT_NUMBER;
		public const string SHORT_VERSION_NUMBER	= CODE_NUMBER + "-" + MAJOR_NUMBER;

		#endregion

		#region Public Static Properties

		/// <summary>
		/// This is the big E (Version).
		/// The Short format is always used.
		/// </summary>
		public static string Version
		{
			get {
				// With the values above, this returns "197.126-02".
				return (PROJECT_NUMBER + "." + SHORT_VERSION_NUMBER);
			}
		}
		#endregion
	}
}
