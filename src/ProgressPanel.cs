/*
 * Shows the dispensing state as a label plus an image, in one of three states: dry, active (on) or
 * non-active (off). The constructor and UpdateDispensingMethod decide the state by the same rule.
 * The global dry flag comes first, then a selected-task CurrentEq of "0" means non-active, and
 * otherwise GetActiveStatus reads the equipment active signals. ActiveUpdate is an event handler
 * whose sender is an ActiveSignal, and it sets the state directly from that signal's value. Every
 * path ends in UpdateGui, which maps _status to a string and an image and repaints.
 */
using System;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Tps;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Controls;


namespace DRAVEVIO.Robotics.Processes.Dispense
{
    //-------------------------------------------------------------------------
    /// <summary>
    /// Class for handling the Active panel control in the Start Up page.
    /// </summary>
    internal class ProgressPanel : TpsControl
    {
    #region Private data members

        /// <summary>
        /// The order of the checks in the update paths gives Dry precedence over Active and
        /// NonActive.
        /// </summary>
        private enum Status { Dry, Active, NonActive };

        //Holds the objects..
        private DispenseSystem              _dispenseSystem = null;
        private TpsResourceManager          _tpsRm = null;

        //Object declarations..
        private TpsCtrlGroupBox              _groupBox = null;
        private TpsLabel                     _lblDispensingStatus = null;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox _picDispensingStatus = null;
        internal UpdateGUIDelegate           UpdateDispensing;

        /// <summary>
        /// Starts as NonActive, which matches the "off" text and inactive image set in
        /// InitializeComponentNoDesigner.
        /// </summary>
        private Status                       _status = Status.NonActive;   

    #endregion
    #region Constructor

    //=============================Constructor=================================
        public ProgressPanel(DispenseSystem dpSys, TpsResourceManager tpsRM)
        { 
            // Exposed so other code can request a full re-evaluation of the state. Dispose clears
            // it.
            UpdateDispensing = new UpdateGUIDelegate(UpdateDispensingMethod);

            _tpsRm = tpsRM;
            _dispenseSystem = dpSys;
          
            // The controls must exist before UpdateGui below assigns their text and image.
            this.InitializeComponentNoDesigner();

            // CurrentEq is compared as a string, so only the exact text "0" counts as no current
            // equipment.
            if (_dispenseSystem.GlobalState.IsDry)
                _status = Status.Dry;
            else if (DispenseView.SelectedDPTask.CurrentEq == "0")
                _status = Status.NonActive;
            else
                GetActiveStatus();

            this.UpdateGui();

        }//end constructor.

    #endregion
    #region Private methods

    #region InitializeComponent

    private void InitializeComponentNoDesigner()
    {
        _groupBox = new TpsCtrlGroupBox();
        _picDispensingStatus = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
        _lblDispensingStatus = new TpsLabel();
        
        _groupBox.Controls.Add(_lblDispensingStatus);
        _groupBox.Controls.Add(_picDispensingStatus);
        
        // The group box and the panel are both 256x212.
        _groupBox.Size = new System.Drawing.Size(256, 212);
        _groupBox.Text = _tpsRm.GetString("OPTGLD_STATUS_GRBOX_DISP");
        
        // The initial text and image are the NonActive pair, the same pair UpdateGui sets for that
        // state.
        _lblDispensingStatus.Text = _tpsRm.GetString("OPTGLD_STATUS_LBL_OFF");
        _lblDispensingStatus.Font = TpsFont.Font12b;
        _lblDispensingStatus.TextAlignment = System.Drawing.ContentAlignment.TopCenter;
        _lblDispensingStatus.Size = new System.Drawing.Size(115, 20);
        _lblDispensingStatus.Location = new System.Drawing.Point(20, 96);
        
        // The picture box is sized once from the inactive image. Later images are swapped in
        // without resizing it.
        _picDispensingStatus.Size = _tpsRm.GetImage("process_wet_inactive.png").Size;
        _picDispensingStatus.Image = _tpsRm.GetImage("process_wet_inactive.png");
        _picDispensingStatus.Location = new System.Drawing.Point(140, 76);

        this.Size = new System.Drawing.Size(256, 212);
        this.Controls.Add(_groupBox);

    }//end InitializeComponent.

    #endregion

    /// <summary>
    /// Uses the same decision order as the constructor. The CurrentEq check here sees the value as
    /// it stood before GetActiveStatus refreshes it.
    /// </summary>
    private void UpdateDispensingMethod()
    {
        if (_dispenseSystem.GlobalState.IsDry)
            _status = Status.Dry;
        else if (DispenseView.SelectedDPTask.CurrentEq == "0")
            _status = Status.NonActive;
        else
            GetActiveStatus();

        this.UpdateGui();
    }

    //------------------------------------------------------------------------- 
    private void GetActiveStatus()
    {
        // With fewer than two dispense tasks, any equipment with a non-zero active signal makes
        // the state Active. For example, if the second of three signals reads 1.0, the state is
        // Active and the loop stops there. If there are no equipments, or every signal is null or
        // 0.0, the state stays NonActive.
        if (_dispenseSystem.NoOfDpTasks < 2)
        {
            _status = Status.NonActive;

            foreach (Equipment eq in _dispenseSystem.Equipments)
            {
                // We're one Active, we're all Active..
                eq.UpdateActiveSignalValue();
                if (eq.ActiveSignal != null && eq.ActiveSignal.Value != 0.0)
                {
                    _status = Status.Active;
                    break;
                }
            }
        }
        else
        {
            // With two or more tasks, the selected task's current equipment value is refreshed
            // before it is matched below.
            DispenseView.SelectedDPTask.GetCurrentEqValue();
            
            foreach (Equipment eq in _dispenseSystem.Equipments)
            {
                // Matches by comparing text, so EqNo 2 matches CurrentEq "2". If no equipment
                // matches, _status keeps whatever value it had before this call.
                if (eq.EqNo.ToString() == DispenseView.SelectedDPTask.CurrentEq)
                {
                    eq.UpdateActiveSignalValue();
                    // A matched equipment with a null signal or a 0.0 value gives NonActive, and
                    // either way the loop ends at the first match.
                    if (eq.ActiveSignal != null && eq.ActiveSignal.Value != 0.0)
                    {
                        _status = Status.Active;
                        break;
                    }
                    else
                    {
                        _status = Status.NonActive;
                        break;
                    }
                }
            }
        }
    }//end GetActiveStatus.

    //------------------------------------------------------------------------- 
    private void UpdateGui()
    {
        // Each state pairs one resource string with one image. A status outside the three branches
        // would leave the display unchanged.
        if (_status == Status.Dry)
        {
           _lblDispensingStatus.Text = _tpsRm.GetString("OPTGLD_STATUS_LBL_DRY");
           _picDispensingStatus.Image = _tpsRm.GetImage("manual_dry_mode_up.png");
        }
        else if (_status == Status.Active)
        {
           _lblDispensingStatus.Text = _tpsRm.GetString("OPTGLD_STATUS_LBL_ON");
           _picDispensingStatus.Image = _tpsRm.GetImage("manual_wet_mode_up.png");
        }
        else if (_status == Status.NonActive)
        {
            _lblDispensingStatus.Text = _tpsRm.GetString("OPTGLD_STATUS_LBL_OFF");
            _picDispensingStatus.Image = _tpsRm.GetImage("process_wet_inactive.png");
        }

        // Invalidate marks the panel for repainting, and Update then asks for that repaint to be
        // processed right away.
        this.Invalidate();
        this.Update();
    }//end UpdateGui.
	
    #endregion
    #region Public methods

    //-------------------------------------------------------------------------
    internal void ActiveUpdate(object sender, System.EventArgs e)
    {
        try 
        {
            // If the sender is not an ActiveSignal, this cast throws, the empty catch swallows the
            // exception, and both the status and the display stay unchanged.
            ActiveSignal signal = ((ActiveSignal)(sender));

            // Dry mode still overrides the signal, so a non-zero value shows "on" only when the
            // system is not dry.
            if (_dispenseSystem.GlobalState.IsDry)
                _status = Status.Dry;
            else if (signal.Value != 0.0)
                _status = Status.Active;
            else
                _status = Status.NonActive;

            this.UpdateGui();
        }
        catch (Exception) { }    
    }

    #endregion

        //=============================================================================
        protected override void Dispose(bool disposing)
        //=============================================================================
        {
            // Guards against running the cleanup twice.
            if (!base.IsDisposed)
            {
                if (disposing)
                {
                    // Disposes the label and picture box held by the group box.
                    foreach (Control ctrl in _groupBox.Controls)
                    {
                        if (ctrl != null)
                            ctrl.Dispose();
                    }
                    _dispenseSystem = null;
                    _tpsRm = null;

                    UpdateDispensing = null;
                }

                base.Dispose(disposing);
            }
        }// end dispose

    }//End Class ProgressPanel..
}//End namespace DRAVEVIO.Robotics.Processes.Dispense......
