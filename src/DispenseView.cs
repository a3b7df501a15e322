/*
 * Runs the main dispense desktop of a teach-pendant view. It lays out six status panels around one
 * shared dispense system object, and builds a menu with Data, Signals and, when there are several
 * dispensing tasks, a task picker. The chosen task name and its task object sit in static fields,
 * so every instance of the view shares them. Controller and task event subscriptions are switched
 * on and off as the view is activated or deactivated, as the signals and data dialogs open and
 * close, and as the task changes. _activeView and _isSubscribing decide which set of subscriptions
 * is live. Events raised off the UI thread reach the panels through Invoke.
 */
using System;
using System.Text;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;
using MainMenu = DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu;
using PictureBox = DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox;
using Panel = System.Windows.Forms.Panel;

namespace DRAVEVIO.Robotics.Processes.Dispense
{
	/// <summary>
	/// Summary description for DispenseView.
	/// </summary>
	public class DispenseView : DispenseMasterDialog, ITpsViewSetup, ITpsViewActivation
	{
		#region "Fields"

		/// <summary>
		/// Picks the subscription set that ActivateSubscriptions and DeactivateSubscriptions manage
		/// and the values that UpdateControllerValues refreshes. ProcessData has no case in either
		/// switch, so while the data dialog is open only the SimulatedChanged handler is toggled.
		/// </summary>
		private enum ActiveView
		{
			/// <summary>
			/// None of the subviews are currently opened.
			/// </summary>
			Unknown = 0,
			/// <summary>
			/// The Control panel is shown.
			/// </summary>
			Status,
			/// <summary>
			/// The Process Signals panel is shown.
			/// </summary>
			ProcessSignals,
			/// <summary>
			/// The Edit Data panel is shown.
			/// </summary>
			ProcessData
		}
		
		/// <summary>
		/// Created in every layout so UpdateCheckedTask has a target, but it is added to the menu
		/// and filled with task items only when there is more than one dispensing task.
		/// </summary>
		MenuItem _miTask;
		/// <summary>
		/// Starts disabled and is enabled by the ReadyChanged handler once the dispense system
		/// reports a change in readiness.
		/// </summary>
		MenuItem miSignals;
		DispenseDataPanel _dispData;
		ProgressPanel _dispProgress;
		ProgramPanel _dispProgram;
		FlowCorrectionsPanel _dispCorrFlow;
		FaultStatusPanel _dispFault;
		TestModesPanel _dispTestMode;

		/// <summary>
		/// Static, so a later instance of the view keeps the task chosen before; the constructor
		/// picks a default only while this is null.
		/// </summary>
		static string _selectedTask;
		/// <summary>
		/// Task object whose TaskName equals _selectedTask. The constructor, Deactivate and the
		/// task menu handler each resync it by scanning DispensingTasks.
		/// </summary>
		static DispensingTask _selectedDPTask;
		DispenseViewProcess _dispenseViewProcessSignals;
		DispenseViewData _dispenseViewProcessData;

		//Descriptions
		PictureBox _picRobotWareDispense;
		Panel _pnlError;
		/// <summary>
		/// True from ActivateSubscriptions until the next DeactivateSubscriptions. It stops
		/// controller subscriptions from being added twice or removed when none exist.
		/// </summary>
		bool _isSubscribing = false;
		/// <summary>
		/// Status is the starting value because the desktop panels are what shows first.
		/// </summary>
		ActiveView _activeView = ActiveView.Status;
		#endregion

		/// <summary>
		/// Current task selected
		/// </summary>
		public static string SelectedTask
		{
			get
			{
				return _selectedTask;
			}
			// Besides the static field, it writes the name into the shared global state, which
			// dereferences _this; the constructor therefore sets _this before the first
			// assignment.
			private set
			{
				_selectedTask = value;
				_this._dispenseSystem.GlobalState.SelectedTask = _selectedTask;
			}
		}

		public static DispensingTask SelectedDPTask
		{
			get { return _selectedDPTask; }
		}

		/// <summary>
		/// Current Instance of DispenseView.
		/// </summary>
		static DispenseView _this = null;
		internal static DispenseView Instance
		{
			get { return _this; }
		}
		//=================================================
		#region "Construction, Destruction"
		/// <summary>
		/// Constructor
		/// </summary>
		public DispenseView() : base(null, null)
		{
			try
			{

				// Must come before SelectedTask is assigned below, because the setter goes through
				// _this.
				_this = this;
				_dispenseSystem.GlobalState.OperatingModeChanged += new EventHandler(GlobalState_OperatingModeChanged);
				_dispenseSystem.GlobalState.ExecutionStatusChanged += new EventHandler(GlobalState_ExecutionStatusChanged);
				_dispenseSystem.ReadyChanged += new EventHandler(_dispenseSystem_ReadyChanged);

				// Defaults to the first dispensing task. An empty task list throws here, and the
				// general catch then reports a startup failure.
				if (SelectedTask == null)
					SelectedTask = ((DispensingTask)_dispenseSystem.DispensingTasks[0]).TaskName;


				//identify selected task DispenseSystem Object.
				foreach (DispensingTask dpTask in _dispenseSystem.DispensingTasks)
				{
					// If no task name matches, _selectedDPTask keeps whatever value the static
					// field already held.
					if (dpTask.TaskName == SelectedTask)
					{
						_selectedDPTask = dpTask;
					}
				}
				// On a fresh instance _miTask is still null here, so this does nothing;
				// CreateDesktopLayout sets the check marks again after it builds the task items.
				UpdateCheckedTask(SelectedTask);

				CreateDesktopLayout();

			}
			catch (System.Xml.XmlException xmlEx)
			{
				// XML problems at startup get their own message text. StartUpFailure is passed as
				// the box handler and covers the view with an error panel.
				GTPUMessageBox.Show(
					this,
					new MessageBoxEventHandler(StartUpFailure),
					String.Format(_tpsRm.GetString("OPTGLD_MSGBOX_TXT_STARTUPCONFIGFILE"),
					xmlEx.ToString()),
					_tpsRm.GetString("OPTGLD_MSGBOX_CAPTION_STARTUPNOK"),
					MessageBoxIcon.Error, MessageBoxButtons.OK);

			}
			catch (Exception ex)
			{
				GTPUMessageBox.Show(
					this,
					new MessageBoxEventHandler(StartUpFailure),
					String.Format(_tpsRm.GetString("OPTGLD_MSGBOX_TXT_STARTUPNOK"),
					ex.ToString()),
					_tpsRm.GetString("OPTGLD_MSGBOX_CAPTION_STARTUPNOK"),
					MessageBoxIcon.Error, MessageBoxButtons.OK);
			}
		}


		/// <summary>
		/// Activates the view unless Uninstall has set AbortInit. The Signals menu item is enabled
		/// in either case.
		/// </summary>
		void _dispenseSystem_ReadyChanged(object sender, EventArgs e)
		{
			if (!DispenseSystem.AbortInit)
			{
				((ITpsViewActivation)this).Activate();
			}

			miSignals.Enabled = true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Teardown order: status events are detached first, then each dialog's Closing handler
			// is removed before that dialog is disposed, then the panels go, and only then the
			// shared dispense system.
			try
			{
				if (!IsDisposed)
				{
					if (disposing)
					{
						DeactivateStatusEventSubscriptions();

						#region Dispose DiposeView Windows
						if (_dispenseViewProcessData != null)
						{
							_dispenseViewProcessData.Closing -= new System.ComponentModel.CancelEventHandler(OnDispenseDialogClosing);
							_dispenseViewProcessData.Dispose();
							_dispenseViewProcessData = null;
						}


						if (_dispenseViewProcessSignals != null)
						{
							_dispenseViewProcessSignals.Closing -= new System.ComponentModel.CancelEventHandler(OnDispenseDialogClosing);
							_dispenseViewProcessSignals.Dispose();
							_dispenseViewProcessSignals = null;
						}
						#endregion

						if (_dispProgram != null)
						{
							_dispProgram.Dispose();
							_dispProgram = null;
						}

						if (_dispData != null)
						{
							_dispData.Dispose();
							_dispData = null;
						}

						if (_dispProgress != null)
						{
							_dispProgress.Dispose();
							_dispProgress = null;
						}

						if (_dispCorrFlow != null)
						{
							_dispCorrFlow.Dispose();
							_dispCorrFlow = null;
						}

						if (_dispFault != null)
						{
							_dispFault.Dispose();
							_dispFault = null;
						}

						if (_dispTestMode != null)
						{
							_dispTestMode.Dispose();
							_dispTestMode = null;
						}

						// Every handler this view attached to the dispense system is removed
						// before the system is disposed. Nulling the field lets later null checks,
						// such as the one in DeactivateStatusEventSubscriptions, skip it.
						if (_dispenseSystem != null)
						{
							_dispenseSystem.GlobalState.OperatingModeChanged -= new EventHandler(GlobalState_OperatingModeChanged);
							_dispenseSystem.GlobalState.ExecutionStatusChanged -= new EventHandler(GlobalState_ExecutionStatusChanged);
							_dispenseSystem.ReadyChanged -= new EventHandler(_dispenseSystem_ReadyChanged);
							_dispenseSystem.GlobalState.SimulatedChanged -= new EventHandler(GlobalState_SimulatedChanged);

							_dispenseSystem.Dispose();
							_dispenseSystem = null;
						}

						if (_pnlError != null)
						{
							_pnlError.Dispose();
							_pnlError = null;
						}

						//Descriptions
						#region
						if (_picRobotWareDispense != null)
						{
							_picRobotWareDispense.Dispose();
							_picRobotWareDispense = null;
						}
						#endregion

						// The resource manager is only released here, not disposed.
						if (_tpsRm != null)
						{
							_tpsRm = null;
						}

					}
					base.Dispose(disposing);
				}

			}
			catch (Exception ex)
			{
				// Uses a fixed text rather than _tpsRm, which this method may already have
				// cleared.
				GTPUMessageBox.Show(null, null,
					String.Format("An unexpected error occurred while closing down the RobotWare Dispense application.\n\nYou need to restart the FlexPendant, and possibly warm start the controller.\n\nError message: {0}", ex.Message),
					"Application Error",
					MessageBoxIcon.Error, MessageBoxButtons.OK);

			}

		}

		/// <summary>
		/// Builds a 640-wide grid. The left column is 384 wide: the program panel at y 0–86, the
		/// data panel at 86–212, and flow corrections and test modes side by side (192 each) at
		/// 212–318. The right column starts at x 384 and is 256 wide: progress at 0–212, faults at
		/// 212–318.
		/// </summary>
		void CreateDesktopLayout()
		{
			Text = _tpsRm.GetString("OPTGLD_DESKTOP_TXT_CAPTION");

			// create panel for RAPID program
			_dispProgram = new ProgramPanel(_dispenseSystem, _tpsRm);
			_dispProgram.Size = new Size(384, 86);
			_dispProgram.Location = new Point(0, 0);

			//create panel for dispense data
			_dispData = new DispenseDataPanel(_dispenseSystem, _tpsRm);
			_dispData.Size = new Size(384, 126);
			_dispData.Location = new Point(0, 86);

			//create panel for Flow Corrections
			_dispCorrFlow = new FlowCorrectionsPanel(_dispenseSystem, _tpsRm);
			_dispCorrFlow.Size = new Size(192, 106);
			_dispCorrFlow.Location = new Point(0, 212);

			//create panel for TestModes
			_dispTestMode = new TestModesPanel(_dispenseSystem, _tpsRm);
			_dispTestMode.Size = new Size(192, 106);
			_dispTestMode.Location = new Point(192, 212);

			// create panel for progress
			_dispProgress = new ProgressPanel(_dispenseSystem, _tpsRm);
			_dispProgress.Size = new Size(256, 212);
			_dispProgress.Location = new Point(384, 0);

			//create panel for error status
			_dispFault = new FaultStatusPanel(_dispenseSystem, _tpsRm);
			_dispFault.Size = new Size(256, 106);
			_dispFault.Location = new Point(384, 212);

			ArrayList dpTasks = _dispenseSystem.DispensingTasks;

			// create main menu
			MainMenu menuMain = new MainMenu();

			// Created even with a single task, so UpdateCheckedTask always has an item to look at;
			// in that case it holds no children.
			_miTask = new MenuItem();
			// create data menu-item
			MenuItem miData = new MenuItem();
			miData.Text = _tpsRm.GetString("OPTGLD_COMMON_TXT_DATA");
			miData.DockToRight = false;
			miData.Click += new EventHandler(_miData_Click);
			menuMain.MenuItems.Add(miData);

			// create signals menu-item
			miSignals = new MenuItem();
			miSignals.Text = _tpsRm.GetString("OPTGLD_COMMON_TXT_SIGNALS");
			miSignals.DockToRight = false;
			miSignals.Click += new EventHandler(_miSignals_Click);
			// Enabled later by the ReadyChanged handler.
			miSignals.Enabled = false;
			menuMain.MenuItems.Add(miSignals);

			// if more than 1 task, show task selection
			if (_dispenseSystem.NoOfDpTasks > 1)
			{
				// create task menu-item
				_miTask.Text = _tpsRm.GetString("OPTGLD_COMMON_TXT_TASK");
				_miTask.DockToRight = true;
				menuMain.MenuItems.Add(_miTask);

				// Each item's text is the exact TaskName, because _miDpTask1To4_Click reads the
				// text back as the new selection and compares it with task names.
				for (int taskNo = 0; taskNo < _dispenseSystem.NoOfDpTasks; taskNo++)
				{
					MenuItem taskitem = new MenuItem();
					taskitem.Text = ((DispensingTask)dpTasks[taskNo]).TaskName;
					taskitem.Click += new EventHandler(_miDpTask1To4_Click);
					_miTask.MenuItems.Add(taskitem);
				}
				// Now that the items exist, this marks the one whose text equals the selected
				// task.
				UpdateCheckedTask(SelectedTask);
			}

			Menu = menuMain;
			CancelItemEnabled = false;

			// add all panels to the client area

			MainPanel.Controls.Add(_dispData);
			MainPanel.Controls.Add(_dispProgram);
			MainPanel.Controls.Add(_dispProgress);
			MainPanel.Controls.Add(_dispCorrFlow);
			MainPanel.Controls.Add(_dispTestMode);
			MainPanel.Controls.Add(_dispFault);

			// 640 x 390 matches the panel grid and the size of the startup-error panel.
			Size = new Size(640, 390);

			Invalidate();
		}

		#endregion

		#region "ITpsViewSetup Members"

		/// <summary>
		/// Setting AbortInit stops the ReadyChanged handler from activating the view after it is
		/// uninstalled.
		/// </summary>
		void ITpsViewSetup.Uninstall()
		{
			DispenseSystem.AbortInit = true;
		}

		bool ITpsViewSetup.Install(object sender, object data)
		{
			return false;
		}

		#endregion

		#region ITpsViewActivation Implementation

		/// <summary>
		/// Any exception during deactivation is swallowed.
		/// </summary>
		void ITpsViewActivation.Deactivate()
		{
			try
			{
				// The data dialog keeps its own task selection; it is taken over, with its task
				// object and menu check, when the view is deactivated while that dialog is open.
				if (_activeView == ActiveView.ProcessData)
				{
					// The data dialog's own task choice is adopted when the view is deactivated
					// while that dialog is open.
					SelectedTask = DispenseViewData.SelectedTask;
					foreach (DispensingTask dpTask in _dispenseSystem.DispensingTasks)
					{
						if (dpTask.TaskName == SelectedTask)
							_selectedDPTask = dpTask;
					}
					UpdateCheckedTask(SelectedTask);
				}
				// Runs while _activeView still names the open view, so the matching subscription
				// set is the one removed.
				DeactivateSubscriptions();
				((ITpsViewActivation)_dispData).Deactivate();
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Does nothing until the dispense system is ready. The ReadyChanged handler calls this
		/// again later, unless AbortInit is set.
		/// </summary>
		void ITpsViewActivation.Activate()
		{
			try
			{
				if (_dispenseSystem.Ready)
				{
					ActivateSubscriptions();
					((ITpsViewActivation)_dispData).Activate();
					UpdateAppearance();
				}
			}
			catch (Exception ex)
			{
				GTPUMessageBox.Show(this, new MessageBoxEventHandler(StartUpFailure),
							String.Format(_tpsRm.GetString("OPTGLD_MSGBOX_TXT_STARTUPNOK"),
							ex.ToString()),
							_tpsRm.GetString("OPTGLD_MSGBOX_CAPTION_STARTUPNOK"),
							MessageBoxIcon.Error, MessageBoxButtons.OK);
			}
		}
		#endregion

		#region Show Signal Dialog helper method implementations

		/// <summary>
		/// A new signals dialog is built on each click. The current view's subscriptions are
		/// removed while _activeView still names that view, and only then is _activeView switched
		/// to ProcessSignals.
		/// </summary>
		private void _miSignals_Click(object sender, EventArgs e)
		{
			try
			{
				DeactivateSubscriptions();

				if (_dispenseViewProcessSignals != null)
				{
					_dispenseViewProcessSignals.Closing -= new System.ComponentModel.CancelEventHandler(OnDispenseDialogClosing);
					_dispenseViewProcessSignals.Dispose();
					_dispenseViewProcessSignals = null;
				}
				_dispenseViewProcessSignals = new DispenseViewProcess(this._dispenseSystem, this._tpsRm, _dispenseSystem.GlobalState.OperatingMode);
				_dispenseViewProcessSignals.Closing += new System.ComponentModel.CancelEventHandler(OnDispenseDialogClosing);
				_activeView = ActiveView.ProcessSignals;
				// Signal values and equipment subscriptions are set up only when the system is
				// ready; otherwise the dialog opens without them.
				if (_dispenseSystem.Ready)
				{
					ActivateSubscriptions();
					_dispenseViewProcessSignals.DisplaySignals();
				}
				_dispenseViewProcessSignals.ShowMe(this);

			}
			catch (Exception ex)
			{
				GTPUMessageBox.Show(this, null,
					String.Format(this._tpsRm.GetString("OPTGLD_ERROR_TXT_OPENSIGNAL"), ex.ToString()),
					this._tpsRm.GetString("OPTGLD_MSGBOX_CAPTION_UNEXPECTED"),
					MessageBoxIcon.Error, MessageBoxButtons.OK);
			}
		}

		/// <summary>
		/// ProcessData has no case in ActivateSubscriptions, so opening this dialog attaches only
		/// SimulatedChanged and sets _isSubscribing; the desktop's controller subscriptions stay
		/// off until the dialog closes.
		/// </summary>
		private void _miData_Click(object sender, EventArgs e)
		{
			try
			{
				DeactivateSubscriptions();

				if (_dispenseViewProcessData != null)
				{
					_dispenseViewProcessData.Closing -= new System.ComponentModel.CancelEventHandler(OnDispenseDialogClosing);
					_dispenseViewProcessData.Dispose();
					_dispenseViewProcessData = null;
				}
				// The dialog starts from the current task and keeps its own selection, which
				// Deactivate reads back.
				_dispenseViewProcessData = new DispenseViewData(this._dispenseSystem, this._tpsRm, SelectedTask);
				_dispenseViewProcessData.Closing += new System.ComponentModel.CancelEventHandler(OnDispenseDialogClosing);
				_activeView = ActiveView.ProcessData;
				ActivateSubscriptions();
				_dispenseViewProcessData.ShowMe(this);

			}
			catch (Exception ex)
			{
				GTPUMessageBox.Show(this, null,
					String.Format(this._tpsRm.GetString("OPTGLD_ERROR_TXT_OPENEDITDATA"), ex.ToString()),
					this._tpsRm.GetString("OPTGLD_MSGBOX_CAPTION_UNEXPECTED"),
					MessageBoxIcon.Error, MessageBoxButtons.OK);
			}
		}


		void GlobalState_SimulatedChanged(object sender, EventArgs e)
		{
			UpdateTestMode();
		}

		/// <summary>
		/// With fewer than two tasks, every active-signal change goes to the progress panel. With
		/// more, only signals whose equipment number matches the selected task's current equipment
		/// pass, compared as text: CurrentEq "2" forwards a change from EqNumber 2 and drops one
		/// from EqNumber 1.
		/// </summary>
		void on_ActiveChanged(object sender, EventArgs e)
		{
			//Get the active signal object
			ActiveSignal actSig = (ActiveSignal)sender;

			if (_dispenseSystem.NoOfDpTasks < 2)
			{
				// Invoke runs the progress update on the UI thread and blocks the event thread
				// until it has run.
				base.Invoke(new EventHandler(_dispProgress.ActiveUpdate), new object[] { sender, e });
				return;
			}

			if (actSig != null)
			{
				if (_selectedDPTask.CurrentEq == actSig.EqNumber.ToString())
				{
					base.Invoke(new EventHandler(_dispProgress.ActiveUpdate), new object[] { sender, e });
				}
			}
		}

		/// <summary>
		/// Raised by the selected task and marshalled to the data panel's UI thread.
		/// </summary>
		void on_TargetChanged(object sender, EventArgs e)
		{
			_dispData.Invoke(_dispData.UpdateTarget);
		}
        void on_BeadChanged(object sender, EventArgs e)
        {
            _dispData.Invoke(_dispData.UpdateData);
        }

		/// <summary>
		/// Refreshes both panels that depend on the current equipment. A failure is shown as a
		/// warning rather than an error.
		/// </summary>
		void on_CurEqChanged(object sender, EventArgs e)
		{
			try
			{
				_dispData.Invoke(_dispData.UpdateData);
				_dispCorrFlow.Invoke(_dispCorrFlow.UpdateCorrections);
			}
			catch (Exception ex)
			{
				GTPUMessageBox.Show(Parent, null,
					String.Format(_tpsRm.GetString("OPTGLD_ERROR_TXT_READDATA"), ex.ToString()),
					_tpsRm.GetString("OPTGLD_MSGBOX_CAPTION_UNEXPECTED"),
					MessageBoxIcon.Warning, MessageBoxButtons.OK);
			}
		}

		/// <summary>
		/// Serves both dialogs. The dialog's subscriptions are removed while _activeView still
		/// names it; the handler is detached before CloseMe; then the view returns to Status and
		/// the status subscriptions are restored. If anything throws, _activeView is still forced
		/// back to Status.
		/// </summary>
		void OnDispenseDialogClosing(object sender, System.ComponentModel.CancelEventArgs args)
		{
			try
			{
				if (sender is GTPUMasterDialog)
				{
					DeactivateSubscriptions();
					GTPUMasterDialog dlg = (GTPUMasterDialog)sender;

					dlg.Closing -= new System.ComponentModel.CancelEventHandler(OnDispenseDialogClosing);
					dlg.CloseMe();
					if (dlg != null)
					{
						dlg.Dispose();
						dlg = null;
					}
					_activeView = ActiveView.Status;
					ActivateSubscriptions();
				}
				UpdateAppearance();
			}
			catch (Exception) { _activeView = ActiveView.Status; }

		}
		#endregion

		#region Private helper method implementation

		void GlobalState_OperatingModeChanged(object sender, EventArgs e)
		{
			UpdateControllerState();
		}

		void GlobalState_ExecutionStatusChanged(object sender, EventArgs e)
		{
			UpdateControllerState();
		}

		/// <summary>
		/// Covers the whole 640 x 390 area with a white panel holding a wrapped message label, and
		/// brings it to the front so the desktop panels below it can no longer be used.
		/// </summary>
		void StartUpFailure(object sender, MessageBoxEventArgs e)
		{
			TpsLabel l = new TpsLabel();
			l.Size = new Size(540, 240);
			l.BackColor = Color.LightSteelBlue;
			l.Location = new Point(50, 50);
			l.Font = TpsFont.Font16b;
			l.Text = _tpsRm.GetString("OPTGLD_ERROR_TXT_CLOSEVIEW");
			l.TextAlignment = ContentAlignment.TopCenter;
			l.WordWrap = true;

			_pnlError = new Panel();

			_pnlError.Size = new Size(640, 390);
			_pnlError.Location = new Point(0, 0);
			_pnlError.BackColor = Color.White;
			_pnlError.Controls.Add(l);

			Controls.Add(_pnlError);
			_pnlError.BringToFront();
		}

		/// <summary>
		/// Each panel is updated directly when already on its UI thread, or through Invoke when
		/// not. Any exception is swallowed, because this runs from controller events.
		/// </summary>
		void UpdateControllerState()
		{
			try
			{

				if (_dispTestMode.InvokeRequired)
				{
					_dispTestMode.Invoke(_dispTestMode.UpdateControllerState);
				}
				else
				{
					_dispTestMode.UpdateControllerState();
				}

				if (_dispCorrFlow.InvokeRequired)
				{
					_dispCorrFlow.Invoke(_dispCorrFlow.UpdateControllerState);
				}
				else
				{
					_dispCorrFlow.UpdateControllerState();
				}
			}
			catch (Exception) { }

		}
		/// <summary>
		/// Called when the simulated state changes and from UpdateAppearance, so it has to work
		/// both on and off the UI thread.
		/// </summary>
		void UpdateTestMode()
		{
			try
			{
				if (_dispProgress.InvokeRequired)
				{
					_dispProgress.Invoke(_dispProgress.UpdateDispensing);
				}
				else
				{
					_dispProgress.UpdateDispensing();
				}

				if (_dispTestMode.InvokeRequired)
				{
					_dispTestMode.Invoke(_dispTestMode.UpdateTestMode);
				}
				else
				{
					_dispTestMode.UpdateTestMode();
				}
			}

			catch (Exception) { }

		}

		/// <summary>
		/// SimulatedChanged is removed before it is added, so repeated calls keep one copy. In
		/// Status, values are refreshed on every call, but controller subscriptions are made only
		/// when _isSubscribing is false. The finally block sets the flag even if a step throws, so
		/// the next DeactivateSubscriptions will try to unsubscribe.
		/// </summary>
		void ActivateSubscriptions()
		{
			try
			{
				// Removed first, so an activation while already subscribed adds no second copy.
				_dispenseSystem.GlobalState.SimulatedChanged -= new EventHandler(GlobalState_SimulatedChanged);
				_dispenseSystem.GlobalState.SimulatedChanged += new EventHandler(GlobalState_SimulatedChanged);
				switch (_activeView)
				{

					case ActiveView.Status:
						UpdateControllerValues();
						if (!_isSubscribing)
						{
							_dispFault.SubscribeErrorSignal();
							ActivateActiveSignalSubscriptionsInController();
							ActivateTaskSubscriptionsInController(SelectedDPTask);
							ActivateStatusEventSubscriptions();
						}
						break;

					case ActiveView.ProcessSignals:

						// In the signals view, both the value refresh and the equipment
						// subscriptions wait until the system is ready.
						if (_dispenseSystem.Ready)
						{
							UpdateControllerValues();
							if (!_isSubscribing)
							{
								_dispenseViewProcessSignals.ActivateEquipmentsSubscriptionsInController();
							}
						}
						break;
				}
			}
			finally
			{
				_isSubscribing = true;
			}
		}

		/// <summary>
		/// Must be called before _activeView changes, because the switch picks which set to remove.
		/// The finally block clears _isSubscribing even if an unsubscribe throws.
		/// </summary>
		void DeactivateSubscriptions()
		{
			try
			{
				_dispenseSystem.GlobalState.SimulatedChanged -= new EventHandler(GlobalState_SimulatedChanged);
				switch (_activeView)
				{
					case ActiveView.Status:

						if (_isSubscribing)
						{
							// This undoes the subscriptions added by the Status case of
							// ActivateSubscriptions, in a slightly different order; each removal
							// is independent of the others.
							_dispFault.UnsubscribeErrorSignal();
							DeactivateActiveSignalSubscriptionsInController();
							DeactivateStatusEventSubscriptions();
							DeactivateTaskSubscriptionsInController(SelectedDPTask);
						}
						break;

					case ActiveView.ProcessSignals:
						if (_isSubscribing)
						{
							_dispenseViewProcessSignals.DeActivateEquipmentsSubscriptionsInController();
						}

						break;
				}
			}
			finally
			{
				_isSubscribing = false;
			}
		}

		/// <summary>
		/// Refreshes the data, program and flow-correction panels, then controller state and test
		/// mode. Each panel update is marshalled when it is called off the UI thread.
		/// </summary>
		void UpdateAppearance()
		{
			if (_dispData.InvokeRequired)
			{
				_dispData.Invoke(_dispData.UpdateTarget);
				_dispData.Invoke(_dispData.UpdateData);
			}
			else
			{
				_dispData.UpdateTarget();
				_dispData.UpdateData();
			}

			if (_dispProgram.InvokeRequired)
			{
				_dispProgram.Invoke(_dispProgram.UpdateTexts);
			}
			else
			{
				_dispProgram.UpdateTexts();
			}

			if (_dispCorrFlow.InvokeRequired)
			{
				_dispCorrFlow.Invoke(_dispCorrFlow.UpdateCorrections);
			}
			else
			{
				_dispCorrFlow.UpdateCorrections();
			}
			UpdateControllerState();
			UpdateTestMode();
		}

		/// <summary>
		/// Equipment without an active signal is skipped. EquipmentChanged and BeadChanged are
		/// removed before they are added, because the task menu handler may already have attached
		/// them to this task.
		/// </summary>
		void ActivateStatusEventSubscriptions()
		{
			foreach (Equipment equipment in _dispenseSystem.Equipments)
			{
				if (equipment.ActiveSignal != null)
					equipment.ActiveSignal.ActiveSignalChanged += new EventHandler(on_ActiveChanged);
			}
			// Handlers that ActivateSubscriptions or a task change may already have added are
			// removed first, so each is attached once.
			_dispenseSystem.GlobalState.SimulatedChanged -= new EventHandler(GlobalState_SimulatedChanged);
			_dispenseSystem.GlobalState.SimulatedChanged += new EventHandler(GlobalState_SimulatedChanged);
			_selectedDPTask.TargetChanged += new EventHandler(on_TargetChanged);
            _selectedDPTask.EquipmentChanged -= new EventHandler(on_CurEqChanged);
            _selectedDPTask.EquipmentChanged += new EventHandler(on_CurEqChanged);
            _selectedDPTask.BeadChanged -= new EventHandler(on_BeadChanged);
            _selectedDPTask.BeadChanged += new EventHandler(on_BeadChanged);
            
        }

		/// <summary>
		/// The null checks allow this to run from Dispose even after a startup failure left no
		/// dispense system or no selected task.
		/// </summary>
		void DeactivateStatusEventSubscriptions()
		{
			if (_dispenseSystem != null)
			{
				_dispenseSystem.GlobalState.SimulatedChanged -= new EventHandler(GlobalState_SimulatedChanged);

				foreach (Equipment equipment in _dispenseSystem.Equipments)
				{
					if (equipment != null)
						if (equipment.ActiveSignal != null)
							equipment.ActiveSignal.ActiveSignalChanged -= new EventHandler(on_ActiveChanged);
				}
			}

			// No task is selected after a startup failure.
			if (_selectedDPTask != null)
			{
				_selectedDPTask.TargetChanged -= new EventHandler(on_TargetChanged);
				_selectedDPTask.EquipmentChanged -= new EventHandler(on_CurEqChanged);
				_selectedDPTask.BeadChanged -= new EventHandler(on_BeadChanged);
			}
  
		}

		void ActivateTaskSubscriptionsInController(DispensingTask task)
		{
			task.Subscribe();
		}

		void DeactivateTaskSubscriptionsInController(DispensingTask task)
		{
			task.UnSubscribe();
		}

		void ShowErrorMessageBox(String message)
		{
			GTPUMessageBox.Show(Parent, null,
						String.Format(_tpsRm.GetString("OPTGLD_MSGBOX_COMMON_UNEXPECTED"), message),
						_tpsRm.GetString("OPTGLD_MSGBOX_CAPTION_UNEXPECTED"),
						MessageBoxIcon.Error, MessageBoxButtons.OK);
		}
		#endregion

		#region Controller Value update

		/// <summary>
		/// Status refreshes the global data, each equipment's active signal and every task's data.
		/// ProcessSignals refreshes all signal values of each equipment. Any other view refreshes
		/// nothing. Errors are swallowed.
		/// </summary>
		void UpdateControllerValues()
		{
			try
			{
				if (_activeView == ActiveView.Status)
				{
					_dispenseSystem.GlobalState.UpdateGlobalData();
					foreach (Equipment equipment in _dispenseSystem.Equipments)
					{
						equipment.UpdateActiveSignalValue();
					}

					foreach (DispensingTask task in _dispenseSystem.DispensingTasks)
					{
						task.UpdateTaskData();
					}
				}
				else if (_activeView == ActiveView.ProcessSignals)
				{
					foreach (Equipment equipment in _dispenseSystem.Equipments)
					{
						equipment.UpdateAllSignalValues();
					}
				}
			}
			catch (Exception) { }
		}

		#endregion

		#region Controller Event subscription

		/// <summary>
		/// Controller-side subscription, separate from the ActiveSignalChanged handlers attached in
		/// ActivateStatusEventSubscriptions; both are made in the Status case.
		/// </summary>
		void ActivateActiveSignalSubscriptionsInController()
		{
			foreach (Equipment equipment in _dispenseSystem.Equipments)
			{
				equipment.SubscribeActiveSig();
			}
		}

		void DeactivateActiveSignalSubscriptionsInController()
		{
			foreach (Equipment equipment in _dispenseSystem.Equipments)
			{
				equipment.UnSubscribeActiveSig();
			}
		}

		/// <summary>
		/// Checks the item whose text equals the name and clears the rest. An unknown name leaves
		/// every item unchecked, and with a single task there are no items.
		/// </summary>
		private void UpdateCheckedTask(string selectedTaskName)
		{
			// if we have a menu item for task selection
			if (_miTask != null)
			{
				foreach (MenuItem item in _miTask.MenuItems)
				{
					item.Checked = (selectedTaskName == item.Text);
				}
			}
		}

		/// <summary>
		/// Picking the task that is already selected only re-applies the check marks. Otherwise the
		/// setter has already stored the new name in the global state before the old task's
		/// subscriptions are removed.
		/// </summary>
		private void _miDpTask1To4_Click(object sender, EventArgs e)
		{
			try
			{

				string oldSelectedTask = SelectedTask;
				SelectedTask = ((MenuItem)sender).Text;
				UpdateCheckedTask(SelectedTask);
				if (SelectedTask != oldSelectedTask)
				{
					// These handlers are removed from the old task before the switch; the loop
					// below adds them to the new task, and ActivateStatusEventSubscriptions keeps
					// one copy of each.
					_selectedDPTask.EquipmentChanged -= new EventHandler(on_CurEqChanged);
                    _selectedDPTask.BeadChanged -= new EventHandler(on_BeadChanged);
					// Runs while _selectedDPTask is still the old task, so the old task's
					// controller subscription and handlers are the ones removed.
					DeactivateSubscriptions();

					foreach (DispensingTask dpTask in _dispenseSystem.DispensingTasks)
					{
						if (dpTask != null)
							if (dpTask.TaskName == SelectedTask)
							{
								_selectedDPTask = dpTask;
								dpTask.EquipmentChanged += new EventHandler(on_CurEqChanged);
                                dpTask.BeadChanged += new EventHandler(on_BeadChanged);
								// Subscribes only once a task with a matching name is found. If
								// none matches, subscriptions stay off and _selectedDPTask keeps
								// the old task.
								ActivateSubscriptions();
								break;
							}
					}
					UpdateAppearance();
				}
			}
			catch (Exception ex)
			{
				GTPUMessageBox.Show(this, null,
				   String.Format(_tpsRm.GetString("OPTGLD_MSGBOX_TXT_TASKCHANGEERROR"), ex.ToString()),
				   _tpsRm.GetString("OPTGLD_MSGBOX_CAPTION_UNEXPECTED"),
				   MessageBoxIcon.Error, MessageBoxButtons.OK);

			}
		}

		#endregion
	}
}
