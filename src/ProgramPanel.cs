/*
 * Shows the selected dispense task's name and program name in a 384x86 group box, as two
 * caption/value label pairs. The constructor stores the dispense system and resource manager,
 * builds the labels, and then fills in the values through the UpdateTexts delegate. UpdateTexts
 * reads DispenseView.SelectedDPTask on every call, so other code can invoke it again to refresh
 * the values. Caption texts come from resource strings, and the value labels stay empty until
 * UpdateTextsMethod runs.
 */
using System;
using System.Text;
using DRAVEVIO.Robotics.Tps;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Controls;


namespace DRAVEVIO.Robotics.Processes.Dispense
{
    //-------------------------------------------------------------------------
    /// <summary>
    /// Class for handling the program panel control in the Start Up page.
    /// </summary>
    //-------------------------------------------------------------------------
    internal class ProgramPanel : TpsControl
    {
#region Private data members

        //Holds the objects..
        private DispenseSystem                  _dispenseSystem = null;
        /// <summary>
        /// Supplies the localized captions, so it must be assigned before
        /// InitializeComponentNoDesigner runs, because that method reads strings from it.
        /// </summary>
        private TpsResourceManager              _tpsRm = null;

        //Object declarations..
        private TpsCtrlGroupBox                  _groupBox = null;
        private TpsLabel                         _lblTaskValue = null;
        private TpsLabel                         _lblTask = null;
        private TpsLabel                         _lblProgram = null;
        private TpsLabel                         _lblProgramValue = null;
        /// <summary>
        /// Points at UpdateTextsMethod so callers can trigger a refresh. Dispose sets it to null,
        /// so invoking it after disposal throws a NullReferenceException.
        /// </summary>
        internal UpdateGUIDelegate               UpdateTexts;
#endregion
#region Constructor

//=============================Constructor=================================
    public ProgramPanel(DispenseSystem dpSys, TpsResourceManager manager)
    { 
        // The delegate can be created before the labels exist, but it is only invoked after
        // InitializeComponentNoDesigner. UpdateTextsMethod writes to the labels, which are null
        // until that method has run.
        UpdateTexts = new UpdateGUIDelegate(UpdateTextsMethod);

        _dispenseSystem = dpSys;
        _tpsRm = manager;
    
        this.InitializeComponentNoDesigner();
        UpdateTexts();

    }//end constructor.

#endregion
#region Private methods

#region InitializeComponent

private void InitializeComponentNoDesigner()
{
    _groupBox = new TpsCtrlGroupBox();

    // The group box and the panel both use 384x86, so the group box fills the whole panel.
    _groupBox.Text = _tpsRm.GetString("OPTGLD_STATUS_GRBOX_PROGRAM");
    _groupBox.Size = new System.Drawing.Size(384, 86);
    _lblTask = new TpsLabel();
    _lblTaskValue = new TpsLabel();
    _lblProgram = new TpsLabel();
    _lblProgramValue = new TpsLabel();
    
    // The labels belong to the group box rather than to the panel, which is why Dispose walks
    // _groupBox.Controls.
    _groupBox.Controls.Add(_lblTask);
    _groupBox.Controls.Add(_lblTaskValue);
    _groupBox.Controls.Add(_lblProgram);
    _groupBox.Controls.Add(_lblProgramValue);
    
    _lblTask.Text = _tpsRm.GetString("OPTGLD_STATUS_LBL_TASK");
    _lblTask.Font = TpsFont.Font10b;
    _lblTask.Size = new System.Drawing.Size(130, 20);
    // Captions start at x=16 and are 130 wide, ending at x=146, where the 222-wide value labels
    // begin. The task row is at y=25 and the program row at y=50.
    _lblTask.Location = new System.Drawing.Point(16, 25);
    
    _lblTaskValue.Font = TpsFont.Font10b;
    _lblTaskValue.Size = new System.Drawing.Size(222, 20);
    _lblTaskValue.Location = new System.Drawing.Point(146, 25);
    
    _lblProgram.Text = _tpsRm.GetString("OPTGLD_STATUS_LBL_PROGRAM");
    _lblProgram.Font = TpsFont.Font10b;
    _lblProgram.Size = new System.Drawing.Size(130, 20);
    _lblProgram.Location = new System.Drawing.Point(16, 50);
    
    _lblProgramValue.Font = TpsFont.Font10b;
    _lblProgramValue.Size = new System.Drawing.Size(222, 20);
    _lblProgramValue.Location = new System.Drawing.Point(146, 50);

    this.Size = new System.Drawing.Size(384, 86);
    this.Controls.Add(_groupBox);

}//end InitializeComponent.

#endregion

    //------------------------------------------------------------------------- 
    private void UpdateTextsMethod()
    {
        // Reads the currently selected task on each call, with no null check, so
        // DispenseView.SelectedDPTask must already be set before the constructor runs.
        _lblTaskValue.Text = DispenseView.SelectedDPTask.TaskName;
        _lblProgramValue.Text = DispenseView.SelectedDPTask.ProgramName;   

        // Invalidating the group box makes the new value texts get repainted.
        _groupBox.Invalidate();
    }//end updateTexts
	
#endregion

    //=============================================================================
    protected override void Dispose(bool disposing)
    //=============================================================================
    {
        // Skips all cleanup when the control is already disposed, so a second Dispose call does
        // nothing.
        if (!base.IsDisposed)
        {
            if (disposing)
            {
                foreach (Control ctrl in _groupBox.Controls)
                {
                    if (ctrl != null)
                        ctrl.Dispose();
                }
                // Clearing the delegate and the references below drops this panel's hold on the
                // dispense system and resource manager.
                UpdateTexts = null;

                _dispenseSystem = null;
                _tpsRm = null;
            }

            base.Dispose(disposing);
        }
    }// end dispose


    }//End class ProgramPanel
}//End namespace DRAVEVIO.Robotics.Processes.Dispense....
