// Stand-in for the teach pendant: it does the pendant's part for one view and no more. It applies
// the controller file named by its argument to the simulated controller, creates and installs the
// dispense view, shows it and activates it once shown, and applies the controller commands typed on
// standard input while it runs. Closing the window deactivates, uninstalls and disposes the view.
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Processes.Dispense;
using DRAVEVIO.Robotics.Tps.Taf;

namespace DRAVEVIO.Robotics.PendantHost
{
	internal static class PendantHost
	{
		[STAThread]
		private static void Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: PendantHost <controller file>");
				Environment.Exit(2);
			}
			foreach (string line in File.ReadAllLines(args[0]))
				Apply(line);

			DispenseView view = new DispenseView();
			((ITpsViewSetup)view).Install(null, null);
			view.Shown += delegate { ((ITpsViewActivation)view).Activate(); };
			view.FormClosed += delegate
			{
				((ITpsViewActivation)view).Deactivate();
				((ITpsViewSetup)view).Uninstall();
			};

			Thread input = new Thread(ReadInput);
			input.IsBackground = true;
			input.Start();

			Application.Run(view);
			view.Dispose();
		}

		private static void ReadInput()
		{
			string line;
			while ((line = Console.ReadLine()) != null)
				Apply(line);
		}

		/// <summary>
		/// A line the controller does not take is reported and skipped.
		/// </summary>
		private static void Apply(string line)
		{
			try
			{
				ControllerSimulation.Apply(line);
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine(ex.Message);
			}
		}
	}
}
