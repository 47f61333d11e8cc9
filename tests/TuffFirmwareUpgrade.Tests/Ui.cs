using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using TuffFirmwareUpgrade.CommandLineModel;
using TuffFirmwareUpgrade.IniFileModel;
using TuffFirmwareUpgrade.ResourceModel;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TuffFirmwareUpgrade.Tests
{
	/// <summary>
	/// Runs the program's windows on one thread with a message loop, as Application.Run does,
	/// answers each message box with Yes (or OK) and keeps its text. Settings go to a folder of
	/// their own.
	/// </summary>
	internal static class Ui
	{
		private static Control marshal;

		public static readonly List<string> Messages = new List<string>();

		static Ui()
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "tuff-tests-" + Guid.NewGuid()));

			// The thread touches no static member until this constructor has returned.
			ManualResetEvent ready = new ManualResetEvent(false);
			Control control = new Control();
			Thread thread = new Thread(() =>
			{
				control.CreateControl();
				IntPtr handle = control.Handle;
				System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer();
				answer.Interval = 100;
				answer.Tick += (sender, e) =>
				{
					foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
					{
						if (form.GetType().Name == "MessageBoxForm")
						{
							lock (Messages)
							{
								Messages.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
							}
							form.DialogResult = DialogResult.Yes;
						}
					}
				};
				answer.Start();
				ready.Set();
				Application.Run();
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();
			ready.WaitOne();
			marshal = control;
		}

		/// <summary>
		/// Runs work on the window thread and hands back its result or its exception.
		/// </summary>
		public static T Run<T>(Func<T> work)
		{
			T result = default(T);
			Exception error = null;
			marshal.Invoke((Action)(() =>
			{
				try
				{
					result = work();
				}
				catch (Exception e)
				{
					error = e;
				}
			}));
			if (error != null)
			{
				throw new TargetInvocationException(error);
			}
			return result;
		}

		public static void Run(Action work)
		{
			Run<object>(() => { work(); return null; });
		}

		/// <summary>
		/// Starts work on the window thread without waiting, for what opens a dialog.
		/// </summary>
		public static void Begin(Action work)
		{
			marshal.BeginInvoke(work);
		}

		/// <summary>
		/// Waits for an open form of the type, as a user waits for a dialog.
		/// </summary>
		public static T WaitFor<T>() where T : Form
		{
			for (int i = 0; i < 100; i++)
			{
				T form = Run(() => Application.OpenForms.OfType<T>().FirstOrDefault());
				if (form != null)
				{
					return form;
				}
				Thread.Sleep(50);
			}
			throw new TimeoutException(typeof(T).Name);
		}

		/// <summary>
		/// Waits until the condition, read on the window thread, holds, looking every 50 ms for as
		/// many times as given.
		/// </summary>
		public static void WaitUntil(Func<bool> condition, int tries = 100)
		{
			for (int i = 0; i < tries && !Run(condition); i++)
			{
				Thread.Sleep(50);
			}
		}

		/// <summary>
		/// The program's start-up sequence for a settings folder of its own.
		/// </summary>
		public static void Start(string env)
		{
			Run(() =>
			{
				CommandLine.Process(new string[] { "/env:" + env });
				Resource.Initialise();
				IniFile.Initialise();
			});
		}

		/// <summary>
		/// The program's main window, shown as the program shows it.
		/// </summary>
		public static MainForm Main()
		{
			return Run(() =>
			{
				if (!MainForm.Instance.Visible)
				{
					MainForm.Instance.Show();
				}
				return MainForm.Instance;
			});
		}

		/// <summary>
		/// The settings file of an /env folder, where IniFile puts it.
		/// </summary>
		public static string SettingsFile(string env)
		{
			return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\TuffFirmwareUpgrade\TuffFirmwareUpgrade\" + env + @"\TuffFirmwareUpgrade.xml";
		}

		/// <summary>
		/// Clicks a menu item of a window's ribbon, as a user does.
		/// </summary>
		public static ToolStripItem MenuItem(Form form, string page, string item)
		{
			ToolStripMenuItem menu = (ToolStripMenuItem)form.MainMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == page);
			return menu.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == item);
		}

		/// <summary>
		/// Calls a private method, or reads a private property or field when no arguments are given
		/// and no method has the name.
		/// </summary>
		public static object Call(object target, string name, params object[] args)
		{
			const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
			MethodInfo method = target.GetType().GetMethod(name, flags);
			if (method != null)
			{
				try
				{
					return method.Invoke(target, args);
				}
				catch (TargetInvocationException e)
				{
					throw e.InnerException;
				}
			}
			PropertyInfo property = target.GetType().GetProperty(name, flags);
			return (property != null) ? property.GetValue(target) : target.GetType().GetField(name, flags).GetValue(target);
		}

		public static void Set(object target, string name, object value)
		{
			target.GetType().GetProperty(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
		}
	}
}
