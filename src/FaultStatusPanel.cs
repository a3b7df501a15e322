/*
 * Shows the newest dispense fault on a small panel and opens the dispense event log view when any
 * part of the panel is tapped. The constructor builds the controls and subscribes to the
 * controller's event log, so a new dispense message numbered 800 to 1000 is shown as soon as it is
 * written. SubscribeErrorSignal adds updates driven by signals: it collects status signals whose
 * default names end in "Err". On each change it checks whether any of them is non-zero; if so it
 * shows the newest matching log message, otherwise the translated no-error text. Label changes go
 * to the UI thread through _updateEvent and _clearEvent, and UnsubscribeErrorSignal or Dispose
 * releases the signals.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using Button = DRAVEVIO.Robotics.Tps.Windows.Forms.Button;
using PictureBox = DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox;


// Generated as FormDesign
namespace DRAVEVIO.Robotics.Processes.Dispense 
{
    public class FaultStatusPanel : TpsControl	
    {
        #region Instance data
        /// <summary>
        /// Signatures of the two callbacks passed to Invoke; UpdateEventMethod and ClearEventMethod
        /// match them.
        /// </summary>
        private delegate void UpdateEventDelegate(EventLogMessage message);
        private delegate void ClearEventDelegate();
        /// <summary>
        /// Label colour while no fault is shown; ClearEventMethod restores it.
        /// </summary>
        private Color _normalColor = Color.Green;
        /// <summary>
        /// Label colour while a fault message is shown, set by UpdateEventMethod.
        /// </summary>
        private Color _alertColor = Color.Red;
        private DispenseSystem _dispenseSystem = null;
        private TpsResourceManager _tpsRm = null;
        private TpsCtrlGroupBox _grpFaultStatus;
        private TpsLabel _lblFaultStatus;
        private PictureBox _picBoxMessageType;
        private Button _btnFaultStatus;
        /// <summary>
        /// Translated no-error text, read in the constructor before the label that shows it is
        /// created.
        /// </summary>
        private string _normalStatus;
        /// <summary>
        /// Event log view opened by a click; held here so a second click or Dispose can dispose it
        /// and the Closing handler can tell it from a view that was replaced.
        /// </summary>
        private DispenseViewEventLog _dispenseFaultView = null;
        private Controller _controller;
        /// <summary>
        /// Taken from _controller; its MessageWritten event drives the immediate updates.
        /// </summary>
        private EventLog _eventLog;
        private List<DigitalSignal> _errorSignals;
        /// <summary>
        /// Status signals collected by SubscribeErrorSignal; null before that call and after
        /// unsubscribing or disposing.
        /// </summary>
        private List<StatusSignal> _statusErrorSignals;
        /// <summary>
        /// Created once in the constructor and handed to Invoke, which runs them on the panel's UI
        /// thread.
        /// </summary>
        private UpdateEventDelegate _updateEvent;
        private ClearEventDelegate _clearEvent;
        #endregion
 
		#region Constructor
        public FaultStatusPanel(DispenseSystem dpSys, TpsResourceManager tpsRM)
		{
            _dispenseSystem = dpSys;
            _tpsRm = tpsRM;

            // A failure here is passed on to the view, which reports it as a startup failure, so
            // no panel is left without its event log.
            try
            {
                // Must come before InitializeComponentNoDesigner, which puts this text into the
                // fault label.
                _normalStatus = _tpsRm.GetString("OPTGLD_STATUS_LBL_NOERROR");
                InitializeComponentNoDesigner();

                _updateEvent = new UpdateEventDelegate(UpdateEventMethod);
                _clearEvent = new ClearEventDelegate(ClearEventMethod);

                _controller = new Controller();
                if (_controller != null)
                {
                    _eventLog = _controller.EventLog;
                    // From here on, a dispense message numbered 800 to 1000 updates the panel even
                    // before SubscribeErrorSignal has been called.
                    _eventLog.MessageWritten += new MessageWrittenEventHandler(EventLog_MessageWritten);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region Dispose
        ///<summary>
        ///Clean up any resources being used.
        ///</summary>
        protected override void Dispose(bool disposing)
        {
            // Guards against a second call, so the controller, log and signals are released only
            // once.
            if(!IsDisposed)
            {
                try
                {
                    if (disposing)
                    {
                        // this.Controls holds only the group box added in
                        // InitializeComponentNoDesigner.
                        foreach (Control c in this.Controls)
                        {
                            if (null != c)
                            {
                                c.Dispose();
                            }
                        }
                    }

                    _tpsRm = null;

                    if (null != _controller)
                    {
                        _controller.Dispose();
                        _controller = null;
                    }

                    if (null != _eventLog)
                    {
                        // Removing a newly created delegate works because delegate equality
                        // compares target and method; this undoes the subscription made in the
                        // constructor.
                        _eventLog.MessageWritten -= new MessageWrittenEventHandler(EventLog_MessageWritten);
                        _eventLog.Dispose();
                        _eventLog = null;
                    }

                    if (_statusErrorSignals != null)
                    {
                        // The handlers are detached and the controller subscriptions released.
                        foreach (StatusSignal s in _statusErrorSignals)
                        {
                            s.StatusSignalChanged -= new EventHandler(s_StatusSignalChanged);
                            s.UnSubscribe();
                        }
                        _statusErrorSignals = null;
                    }

                    if (null != _dispenseFaultView)
                    {
                        _dispenseFaultView.Dispose();
                        _dispenseFaultView = null;
                    }

                    _updateEvent = null;
                    _clearEvent = null;
                }
                finally
                {
                    // Runs in finally so the base control is released even if one of the steps
                    // above throws.
                    base.Dispose(disposing);
                }
            }
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support
        /// </summary>
        private void InitializeComponentNoDesigner()
        {
            // All four controls are created before any property is set, because the group box adds
            // the other three as children below.
            _grpFaultStatus = new TpsCtrlGroupBox();
            _lblFaultStatus = new TpsLabel();
            _picBoxMessageType = new PictureBox();
            _btnFaultStatus = new Button();
            // Layout is suspended while sizes and positions are set, then resumed without forcing
            // a layout pass at the end.
            _grpFaultStatus.SuspendLayout();
            this.SuspendLayout();

            // Fault status group box
            _grpFaultStatus.Font = TpsFont.Font10b;
            _grpFaultStatus.Location = new Point(0, 0);
            _grpFaultStatus.Size = new Size(256, 106);
            _grpFaultStatus.Text = _tpsRm.GetString("OPTGLD_MAIN_GRBOX_FAULTSTATUS");
            _grpFaultStatus.Controls.Add(_btnFaultStatus);
            _grpFaultStatus.Controls.Add(_lblFaultStatus);
            _grpFaultStatus.Controls.Add(_picBoxMessageType);
            // The group box, icon, label and button are all wired to FaultStatus_Click, so a tap
            // anywhere on the panel opens the log view.
            _grpFaultStatus.Click += new EventHandler(FaultStatus_Click);

            // The icon sits at x 16; UpdateEventMethod puts the label at x 40 beside it, and
            // ClearEventMethod moves the label back to x 16 when the icon is hidden.
            _picBoxMessageType.Location = new Point(16, 42);
            _picBoxMessageType.Size = new Size(20, 20);
            _picBoxMessageType.SizeMode = PictureBoxSizeMode.StretchImage;
            _picBoxMessageType.BackColor = Color.Transparent;
            _picBoxMessageType.Click += new EventHandler(FaultStatus_Click);


            _lblFaultStatus.Font = TpsFont.Font10b;
            _lblFaultStatus.Location = new Point(40, 42);
            _lblFaultStatus.Size = new Size(150, 20);
            _lblFaultStatus.TabIndex = 0;
            _lblFaultStatus.TextAlignment = ContentAlignment.TopLeft;
            _lblFaultStatus.ForeColor = _normalColor;
            _lblFaultStatus.Text = _normalStatus; // normalStatus = No error, translated.
            _lblFaultStatus.Click += new EventHandler(FaultStatus_Click);
			
            _btnFaultStatus.BackColor = Color.White;
            _btnFaultStatus.BackgroundImage = null;
            _btnFaultStatus.Font = TpsFont.Font12b;
            _btnFaultStatus.BorderStyle = BorderStyle.None;
            // The button takes the size of its image, which is loaded twice: once for the
            // background and once for the size.
            _btnFaultStatus.BackgroundImage = _tpsRm.GetImage("DPLookAt.png");
            _btnFaultStatus.Size = _tpsRm.GetImage("DPLookAt.png").Size;
            _btnFaultStatus.Location = new Point(210, 58);
            _btnFaultStatus.TabIndex = 1;
            _btnFaultStatus.Text = "";
            _btnFaultStatus.TextAlign = ContentAlignmentDRAVEVIO.TopLeft;
            _btnFaultStatus.Click += new EventHandler(FaultStatus_Click);            


			// 
			// FaultStatusPanel
			//            
			this.Controls.Add(_grpFaultStatus);					
            // Panel and group box share the same 256 by 106 size, so the group box fills the
            // panel.
            this.Size = new Size(256, 106);
            _grpFaultStatus.ResumeLayout(false);
			this.ResumeLayout(false);
        }
        #endregion
                
        #region EventLog Handling
        /// <summary>
        /// Called for each message written to the controller log. Only dispense-category messages
        /// numbered 800 through 1000 pass, so 799 is ignored and 1000 is shown. A passing message
        /// is shown whatever the error signals hold, and Invoke moves the label update onto the UI
        /// thread.
        /// </summary>
        private void EventLog_MessageWritten(object sender, MessageWrittenEventArgs e)
        {
            if ((e.Message.CategoryId == DispenseViewEventLog.DispenseCategory) &&
                (e.Message.Number >= 800 && e.Message.Number <= 1000))
            {
                this.Invoke(_updateEvent, new object[] { e.Message });
            }
        }

        /// <summary>
        /// Any earlier view is disposed before a new one is made, so the panel holds at most one
        /// view. The Closing handler is attached before the view is shown.
        /// </summary>
        private void FaultStatus_Click(object sender, EventArgs e)
        {            
            if (null != _dispenseFaultView)
            {
                _dispenseFaultView.Dispose();
                _dispenseFaultView = null;
            }
            _dispenseFaultView = new DispenseViewEventLog(_dispenseSystem, _tpsRm);
            _dispenseFaultView.Closing += new CancelEventHandler(DispenseFaultViewClosing);            
            _dispenseFaultView.ShowMe(DispenseView.Instance);
        }

        /// <summary>
        /// Only the view this panel holds is closed and released; a Closing event from a view that
        /// has already been replaced changes nothing. The handler is detached first and the field
        /// cleared last, so a later click or Dispose won't dispose the same view again.
        /// </summary>
        private void DispenseFaultViewClosing(Object sender, CancelEventArgs args)
        {         
            GTPUMasterDialog closingView = sender as GTPUMasterDialog;
            if (closingView == _dispenseFaultView)
            {
                _dispenseFaultView.Closing -= new CancelEventHandler(DispenseFaultViewClosing);                
                _dispenseFaultView.CloseMe();
                _dispenseFaultView.Dispose();
                _dispenseFaultView = null;
            }
        }

        /// <summary>
        /// Sets the panel from the error signals and the log. If any collected signal is non-zero,
        /// it shows the newest dispense message numbered 800 to 1000; otherwise it clears the
        /// panel. Both outcomes go through Invoke, so this can run from a signal event as well as
        /// from SubscribeErrorSignal.
        /// </summary>
        private void UpdateEventMessage()
        {
            bool hasActiveSignal = false;
            // The list is built by SubscribeErrorSignal and is null once unsubscribed, which can
            // happen on the UI thread while a change is handled here. When the list is empty, the
            // panel is cleared.
            List<StatusSignal> statusErrorSignals = _statusErrorSignals;
            if (statusErrorSignals == null)
                return;
            foreach (StatusSignal s in statusErrorSignals)
            {
                if (s.Value != 0)
                {
                    hasActiveSignal = true;
                    break;
                }
            }

            if (hasActiveSignal)
            {
                // The category object is disposed in the finally block, even if scanning its
                // messages throws.
                EventLogCategory category = _eventLog.GetCategory(DispenseViewEventLog.DispenseCategory);
                try
                {
                    EventLogMessage lastMessage = null;
                    if (category != null)
                    {
                        EventLogMessageCollection messages = category.Messages;
                        // Keeps the in-range message with the highest SequenceNumber and disposes
                        // every other message as it goes. For example, with 850 (seq 10), 500 (seq
                        // 11) and 900 (seq 12): 850 is kept first, 500 is disposed as out of
                        // range, then 900 replaces 850, which is disposed, and 900 is shown.
                        foreach (EventLogMessage message in messages)
                        {
                            if (message.Number >= 800 && message.Number <= 1000)
                            {
                                // The first match becomes the candidate; the sequence test and the
                                // dispose test below are both false for it, so it stays alive.
                                if (null == lastMessage)
                                {
                                    lastMessage = message;
                                }
                                if (message.SequenceNumber > lastMessage.SequenceNumber)
                                {
                                    lastMessage.Dispose();
                                    lastMessage = message;
                                }
                            }
                            if (message != lastMessage)
                            {
                                message.Dispose();
                            }
                        }
                    }
                    
                    if (null != lastMessage)
                    {
                        this.Invoke(_updateEvent, new object[] { lastMessage });
                    }
                    else
                    {
                        // A signal is active but the log holds no message in range, so the
                        // no-error text is shown.
                        this.Invoke(_clearEvent);
                    }

                    // The kept message is disposed only after the synchronous Invoke has finished
                    // using it; the others were disposed in the loop above.
                    if (null != lastMessage)
                    {
                        lastMessage.Dispose();
                        lastMessage = null;
                    }
                }
                finally
                {
                    if (category != null)
                    {
                       category.Dispose();
                    }
                }                
            }
            else  //no event
            {
                this.Invoke(_clearEvent);
            }
        }

        /// <summary>
        /// Runs on the UI thread through Invoke. It shows the type icon, moves the label beside it,
        /// turns it red and writes the number, a space and the title. Any exception is swallowed,
        /// so the caller's Invoke doesn't fail even if the update stops partway.
        /// </summary>
        private void UpdateEventMethod(EventLogMessage message)
        {
            try
            {
                SetImageByEventType(message.Type);
                _picBoxMessageType.Visible = true;
                _lblFaultStatus.Location = new Point(40, 42);
                _lblFaultStatus.ForeColor = _alertColor;
                _lblFaultStatus.Text = message.Number.ToString() + " " + message.Title;  //update fault status text
                // Invalidate followed by Update repaints at once instead of waiting for the next
                // paint message.
                this.Invalidate();
                this.Update();
            }
            catch (Exception)
            {
            }
        }

        private void SetImageByEventType(EventLogEntryType eventType)
        {
            try
            {
                // Types other than failure, information and warning leave the previous image in
                // place; errors while loading an image are swallowed.
                switch (eventType)
                {
                    case EventLogEntryType.Failure:
                        _picBoxMessageType.Image = _tpsRm.GetImage("tpu-error32.png");    // failure
                        break;
                    case EventLogEntryType.Information:
                        _picBoxMessageType.Image = _tpsRm.GetImage("tpu-information32.png");   // info
                        break;
                    case EventLogEntryType.Warning:
                        _picBoxMessageType.Image = _tpsRm.GetImage("tpu-waringSign32.png");    // warning
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Restores the idle look built in InitializeComponentNoDesigner: no icon, label back at x
        /// 16, green no-error text.
        /// </summary>
        private void ClearEventMethod()
        {
            _picBoxMessageType.Visible = false;
            _lblFaultStatus.Location = new Point(16, 42);
            _lblFaultStatus.ForeColor = _normalColor;
            _lblFaultStatus.Text = _normalStatus;
        }
        #endregion

        #region Status Signal Error
        /// <summary>
        /// Collects each status signal of each equipment whose default name ends in "Err", a
        /// case-sensitive suffix test; each one is subscribed and gets the change handler. The
        /// final UpdateEventMessage sets the panel from the current values before any change
        /// arrives. With no matching signals the list is empty and the panel is cleared.
        /// </summary>
        public void SubscribeErrorSignal()
        {
            _statusErrorSignals = new List<StatusSignal>();
            foreach (Equipment eq in this._dispenseSystem.Equipments)
            {
                foreach (StatusSignal s in eq.StatusSignals)
                {
                    if (s.DefaultName.EndsWith("Err"))
                    {
                        _statusErrorSignals.Add(s);
                        s.Subscribe();
                        s.StatusSignalChanged += new EventHandler(s_StatusSignalChanged);
                    }
                }
            }

            UpdateEventMessage();
        }

        /// <summary>
        /// Sets the list to null; a signal change that arrives after this changes nothing.
        /// </summary>
        public void UnsubscribeErrorSignal()
        {
            // A second call does nothing, since the list is already null.
            if (_statusErrorSignals != null)
            {
                foreach (StatusSignal s in _statusErrorSignals)
                {
                    s.StatusSignalChanged -= new EventHandler(s_StatusSignalChanged);
                    s.UnSubscribe();
                }
                _statusErrorSignals = null;
            }
        }

        /// <summary>
        /// Any change of any collected signal re-evaluates the whole panel, not just the signal
        /// that changed.
        /// </summary>
        private void s_StatusSignalChanged(object sender, EventArgs e)
        {
            UpdateEventMessage();
        }	       
        #endregion
    }
}
