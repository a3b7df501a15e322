/*
 * Declares the parameterless delegate types that the panels use for refreshes, and a panel whose
 * button, label and group box all open a test-modes view. Each click disposes any earlier view and
 * shows a new DispenseViewTestModes over DispenseView.Instance. Its Closing handler then closes
 * and disposes that view. UpdateControllerStateMethod enables the controls only in Auto mode while
 * nothing is executing, and forwards the update to any open view through Invoke.
 * UpdateTestModeMethod shows either the dry text in red or the normal text in green.
 */
using System;
using System.ComponentModel;
using System.Text;
using DRAVEVIO.Robotics.Tps;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Windows;
using DRAVEVIO.Robotics.Tps.Controls;


namespace DRAVEVIO.Robotics.Processes.Dispense
{
    /// <summary>
    /// Delegate used to update test modes button and label, that could not be accessed from another thread
    /// </summary>
    delegate void UpdateTestModeDelegate();
    /// <summary>
    /// ProgramPanel and ProgressPanel use UpdateGUIDelegate for their refresh fields.
    /// </summary>
    delegate void UpdateControllerStateDelegate();
    delegate void UpdateGUIDelegate();
    
    
    /// <summary>
    /// Panel to control test modes.
    /// </summary>
    public class TestModesPanel : TpsControl
    {

    #region Private data members

        //Holds the objects..
        private DispenseSystem          _dispenseSystem = null;
        private TpsResourceManager      _tpsRm = null;

        //Object declarations..
        private Button                  _btnTestModes = null;
        private TpsLabel                 _lblTestMode = null;
        private TpsCtrlGroupBox          _grpTestModes = null;

        /// <summary>
        /// Both fields point at private methods of this panel so that other code can call them, and
        /// both are set to null in Dispose.
        /// </summary>
        internal UpdateControllerStateDelegate UpdateControllerState = null;
        internal UpdateTestModeDelegate UpdateTestMode = null;

        //Strings to display in _lblTestMode
        private string  _normalMode;
        /// <summary>
        /// Filled in the constructor from resources, before the controls are built, because the
        /// label's initial text uses _normalMode.
        /// </summary>
        private string  _dryMode;
        /// <summary>
        /// Green goes with the normal text and red with the dry text in UpdateTestModeMethod.
        /// </summary>
        private System.Drawing.Color   _normalColor = System.Drawing.Color.Green;
        private System.Drawing.Color   _alertColor  = System.Drawing.Color.Red;

        /// <summary>
        /// At most one view is kept at a time. A click replaces it, and closing it or disposing the
        /// panel sets this field back to null.
        /// </summary>
        private DispenseViewTestModes _testModesView = null;

    #endregion
    #region Constructors

        /// <summary>
        /// Base constructor.
        /// </summary>
        public TestModesPanel(DispenseSystem dpSys, TpsResourceManager tpsRM)
        {
            UpdateControllerState = new UpdateControllerStateDelegate(UpdateControllerStateMethod);
            UpdateTestMode = new UpdateTestModeDelegate(UpdateTestModeMethod);
            _dispenseSystem = dpSys;
            _tpsRm= tpsRM;
            _normalMode = _tpsRm.GetString("OPTGLD_STATUS_LBL_NOTACTIVE");
            _dryMode = _tpsRm.GetString("OPTGLD_STATUS_LBL_DRY");			
            // Must run after the strings are loaded, because the label's initial text comes from
            // _normalMode.
            InitializeComponentNoDesigner(); 
        }//end constructor

    #endregion
    #region Public methods

    protected override void Dispose(bool disposing)
    {
        if (!base.IsDisposed)
        {
            try
            {
                // Removing a newly created delegate works because delegates with the same target
                // and method compare equal.
                _btnTestModes.Click -= new System.EventHandler(this.TestModes_Click);

                if (disposing)
                {
                    //Dispose of all the controls that we created..
                    foreach (System.Windows.Forms.Control ctrl in this.Controls)
                    {
                        if (ctrl != null)
                            ctrl.Dispose();
                    }
                }

                

                //Cleanup.
                if (_testModesView != null)
                {
                    // An open test-modes view is disposed along with the panel.
                    _testModesView.Dispose();
                    _testModesView = null;
                }

                _dispenseSystem = null;
                _tpsRm = null;
                UpdateControllerState = null;
                UpdateTestMode = null;
            }
            finally
            {
                // The finally block makes sure base disposal runs even if the cleanup above
                // throws.
                base.Dispose(disposing);
            }
            
        }
    }//end dispose

    #endregion
    #region Private methods

    //-------------------------------------------------------------------------
    private void InitializeComponentNoDesigner()
    {
        //Create the control..
       
        _btnTestModes = new Button();
        _lblTestMode = new TpsLabel();
        _grpTestModes = new TpsCtrlGroupBox();
        // Layout stays suspended while the controls are configured, and is resumed at the end of
        // this method.
        _grpTestModes.SuspendLayout();
        this.SuspendLayout();
		
      //
      // TestModes
      //
        this._btnTestModes.BackColor = System.Drawing.Color.White;
		this._btnTestModes.Font = TpsFont.Font12b;
        this._btnTestModes.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        // This second assignment is the one that remains in effect.
        this._btnTestModes.BorderStyle = System.Windows.Forms.BorderStyle.None;
		this._btnTestModes.BackgroundImage= _tpsRm.GetImage("DPLookAt.png");
		// The button takes the size of its background image.
		this._btnTestModes.Size =  _tpsRm.GetImage("DPLookAt.png").Size;		
        
        this._btnTestModes.Location = new System.Drawing.Point(145, 58);
		this._btnTestModes.TabIndex = 0;
        this._btnTestModes.Text = "";
        this._btnTestModes.TextAlign = ContentAlignmentDRAVEVIO.TopLeft;
        // The button, the label and the group box all use TestModes_Click, so clicking any of them
        // opens the view.
        this._btnTestModes.Click += new System.EventHandler(this.TestModes_Click);
      //
      // lblTestMode
      //
        
        this._lblTestMode.Font = TpsFont.Font10b;
        this._lblTestMode.Location = new System.Drawing.Point(16, 42);
        this._lblTestMode.Size = new System.Drawing.Size(120, 20);
        this._lblTestMode.TabIndex = 1;
        this._lblTestMode.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
		this._lblTestMode.Text =_normalMode;
        this._lblTestMode.ForeColor = _normalColor;
        this._lblTestMode.Click += new System.EventHandler(this.TestModes_Click);
      //
      // grbTestModes
      //
        this._grpTestModes.Location = new System.Drawing.Point(0,0);
        this._grpTestModes.Text = _tpsRm.GetString("OPTGLD_MAIN_GRBOX_TESTMODES");
        this._grpTestModes.Size = new System.Drawing.Size(192, 106);
        this._grpTestModes.Controls.Add(this._btnTestModes);
        this._grpTestModes.Controls.Add(this._lblTestMode);
        this._grpTestModes.Click += new System.EventHandler(this.TestModes_Click);

      //BackPanel
      //
        this.Controls.Add(this._grpTestModes);
        this.Size = new System.Drawing.Size(192, 106);
		
        _grpTestModes.ResumeLayout(false);
        this.ResumeLayout(false);

    }//end InitializeComponentNoDesigner

	//-----------------------------------------------------------------------
	private void TestModes_Click(object sender, System.EventArgs e)
	{
          // The previous view is disposed before a new one is created, so repeated clicks never
          // leave two views alive.
          if (_testModesView!=null)
           {
                _testModesView.Dispose();
                _testModesView = null;
           }
          _testModesView = new DispenseViewTestModes(_dispenseSystem, _tpsRm);

          // The Closing subscription lets TestModesViewClosing release the view when it closes.
          _testModesView.Closing += new System.ComponentModel.CancelEventHandler(TestModesViewClosing);
          _testModesView.ShowMe(DispenseView.Instance);
	}

    //-----------------------------------------------------------------------
    private void TestModesViewClosing(object sender, CancelEventArgs args)
    { 
            GTPUMasterDialog sendingForm = sender as GTPUMasterDialog;
            // Reacts only when the closing form is the current view, so Closing events from a
            // replaced view are ignored.
            if (_testModesView == sendingForm)
            {
                _testModesView.Closing -= new System.ComponentModel.CancelEventHandler(TestModesViewClosing);
                _testModesView.CloseMe();
                _testModesView.Dispose();
                _testModesView = null;
            }
    }//end testModesViewClosing

    //-------------------------------------------------------------------------
    private void UpdateControllerStateMethod()
    {
        // In Auto mode with no execution running, the button and group are enabled with the normal
        // image. In any other mode, or while executing, both are disabled and the button shows the
        // blocked image.
        if ((this._dispenseSystem.GlobalState.OperatingMode == CtrlOperatingMode.Auto) &&
            (!_dispenseSystem.GlobalState.IsExecuting))
        {
            _btnTestModes.Enabled = true;
            _btnTestModes.Image = _tpsRm.GetImage("DPLookAt.png");

            _grpTestModes.Enabled = true;
        }
        else
        {
            _btnTestModes.Enabled = false;
            _btnTestModes.Image = _tpsRm.GetImage("DPLookAtBlocked.png");
            
            _grpTestModes.Enabled = false;
        }

		if (_testModesView != null)
		{				
			// Invoke runs the view's own UpdateControllerState delegate on the view's thread, so
			// its controls are touched from the thread that owns them.
			_testModesView.Invoke(_testModesView.UpdateControllerState);
		}
		
    }//end UpdateControllerStateMethod

    //------------------------------------------------------------------------- 
    private void UpdateTestModeMethod()
    {
        // The dry flag picks the label text and color: dry gives _dryMode in red, and otherwise
        // _normalMode in green.
        if (this._dispenseSystem.GlobalState.IsDry)
        {
            _lblTestMode.Text = _dryMode;
            _lblTestMode.ForeColor = _alertColor;
        }
        else
        {
            _lblTestMode.Text = _normalMode;
            _lblTestMode.ForeColor = _normalColor;
        }

    }//end UpdateTestModeMethod

    #endregion

    }//end public class TestModesPanel
}//end namespace
