using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Processes.Dispense;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DRAVEVIO.Robotics.Processes.Dispense.Tests
{
	/// <summary>
	/// Runs the view as the pendant host does: the sample controller file is applied, the view is
	/// created, installed, shown and activated, and controller commands are typed on another
	/// thread while the view's thread handles its messages.
	/// </summary>
	public abstract class PendantTest : IDisposable
	{
		protected DispenseView View;

		protected PendantTest()
		{
			SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			// The chosen task is static and would survive from the test before.
			typeof(DispenseView).GetField("_selectedTask", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "controller.txt")))
				ControllerSimulation.Apply(line);
		}

		protected DispenseView Start()
		{
			View = new DispenseView();
			((ITpsViewSetup)View).Install(null, null);
			View.Show();
			((ITpsViewActivation)View).Activate();
			Pump();
			return View;
		}

		public void Dispose()
		{
			if (View != null)
			{
				((ITpsViewActivation)View).Deactivate();
				((ITpsViewSetup)View).Uninstall();
				View.Dispose();
			}
			Pump();
			// A view that failed to start fails to dispose again; only the message boxes and dialogs
			// left open are closed.
			foreach (Form form in Application.OpenForms.Cast<Form>().Where(form => !(form is DispenseView)).ToList())
				form.Dispose();
			Pump();
		}

		/// <summary>
		/// Applies controller commands on another thread, as the host does with standard input.
		/// </summary>
		protected static void Type(params string[] lines)
		{
			Exception error = null;
			Thread input = new Thread(delegate()
			{
				try
				{
					foreach (string line in lines)
						ControllerSimulation.Apply(line);
				}
				catch (Exception ex)
				{
					error = ex;
				}
			});
			input.Start();
			while (input.IsAlive)
			{
				Application.DoEvents();
				Thread.Sleep(1);
			}
			Pump();
			if (error != null)
				throw error;
		}

		protected static void Pump()
		{
			for (int i = 0; i < 5; i++)
				Application.DoEvents();
		}

		protected static T Field<T>(object owner, string name)
		{
			for (Type type = owner.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				if (field != null)
					return (T)field.GetValue(owner);
			}
			throw new MissingFieldException(owner.GetType().Name, name);
		}

		/// <summary>
		/// The control in a field of a panel or dialog of the view.
		/// </summary>
		protected Control Panel(string panel, string control)
		{
			return Field<Control>(Field<object>(View, panel), control);
		}

		protected static T OpenForm<T>() where T : Form
		{
			return Application.OpenForms.OfType<T>().LastOrDefault();
		}

		protected static List<Control> Controls(Control root)
		{
			List<Control> all = new List<Control>();
			foreach (Control child in root.Controls)
			{
				all.Add(child);
				all.AddRange(Controls(child));
			}
			return all;
		}

		protected static string[] Rows(ListView list, int column)
		{
			return list.Items.Cast<ListViewItem>().Select(item => item.SubItems[column].Text).ToArray();
		}

		protected static System.Windows.Forms.MenuItem MenuItem(Form form, string text)
		{
			return form.Menu.MenuItems.Cast<System.Windows.Forms.MenuItem>().Single(item => item.Text == text);
		}

		/// <summary>
		/// Taps a dialog's Close item.
		/// </summary>
		protected static void Close(GTPUMasterDialog dialog)
		{
			MenuItem(dialog, "Close").PerformClick();
			Pump();
		}
	}
}
