using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace TuffFirmwareUpgrade.CommandLineModel
{
	/// <summary>
	/// Process the Command Line
	/// </summary>
	public class CommandLine
	{
		#region Public Constants

		public const string PARAM_ENV				= "env";
		public const string DELETE_DATABASE			= "deleteDatabase";
		public const string LANGUAGE				= "language";
		public const string ENGINEERING_MODE		= "engineering";
		public const string IGNORE_SECURITY			= "ignoreSecurity";
		#endregion


		/// <summary>
		/// StringDictionary keys are case-insensitive, so "/ENV:x" and "/env:x" set the same
		/// parameter.
		/// </summary>
		private static StringDictionary dictionary = new StringDictionary();

		#region Constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		public CommandLine()
		{
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Only arguments of the form "/name" or "/name:value" are kept, and others are ignored.
		/// The split happens at the first ':', so "/env:a:b" gives "a:b". "/" and "/:x" are
		/// dropped, and a later duplicate replaces an earlier one.
		/// </summary>
		public static void Process(string[] args)
		{
			// Reset the dictionary
			dictionary.Clear();

			// Exit if no parameters specified
			if (args == null)
				return;

			string parameter;
			string value;

			// Process each argument
			foreach (string arg in args)
			{
				// ignore if zero length
				if (arg.Length == 0)
					continue;

				// is it a parameter (or a value?)
				if (arg[0] == '/')
				{
					// get index of separator
					int separatorIndex = arg.IndexOf(':');

					// If no separator specified
					if (separatorIndex < 0)
					{
						// Parameter is complete argument
						parameter = arg;
						value = string.Empty;
					}
					else
					{
						// Get the parameter (everything before the ':')
						parameter = arg.Substring(0,separatorIndex);

						// Get the value if it exists
						if (separatorIndex < (arg.Length-1))
						{
							// For example, "/env:test" has its separator at index 4, so the value
							// is Substring(5, 4), which is "test".
							value = arg.Substring(separatorIndex+1,arg.Length-1-separatorIndex);
						}
						else
						{
							value = string.Empty;
						}
					}

					// Remove '/' prefix from parameter
					if (parameter.Length > 1)
					{
						parameter = parameter.Substring(1,parameter.Length-1);
					}
					else
					{
						parameter = string.Empty;
					}

					// Add to dictionary - if it's valid
					if (parameter.Length != 0)
					{
						if (dictionary.ContainsKey(parameter))
						{
							// Remove old one
							dictionary.Remove(parameter);
						}
						// Add new one
						dictionary.Add(parameter,value);
					}
				}
			}
		}

		/// <summary>
		/// Get the value associated with the parameter key passed.  
		/// Null is returned if parameter not found or if no value supplied with the parameter.
		/// </summary>
		/// <param name="key">key</param>
		/// <returns>the parameter value</returns>
		public static string GetParameter (string key)
		{
			// An absent key returns null. A parameter given without a value returns an empty
			// string.
			return dictionary[key];
		}

		/// <summary>
		/// Returns boolean depending on whether the specified key exists or not
		/// </summary>
		/// <param name="key">key</param>
		/// <returns>indicator</returns>
		public static bool ParameterExists(string key)
		{
			// This is true even when the parameter was given with no value.
			return (dictionary[key] != null);
		}
		#endregion
	}
}
