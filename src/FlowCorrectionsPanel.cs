/*
 * Shows the effective flow 1 and flow 2 corrections for the equipment of the selected dispense
 * task, and opens the flow correction view when tapped. When both values are 100 % or neither is
 * shown, a green not-active text appears instead. The constructor fills the labels once. After
 * that, callers refresh them through the UpdateCorrections delegate and pass the controller's mode
 * through UpdateControllerState, which enables the panel only in manual mode with nothing
 * executing and forwards the state to an open view. Closing that view refreshes the corrections
 * again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using System.ComponentModel;
using Button = DRAVEVIO.Robotics.Tps.Windows.Forms.Button;

// This file generated as FormDesign.

namespace DRAVEVIO.Robotics.Processes.Dispense 
{
	/// <summary>
	/// Panel showing the flow corrections of the selected equipment.
	/// </summary>
	internal class FlowCorrectionsPanel : TpsControl
	{
        #region Internal delegate methods
        /// <summary>
        /// Update Corrections
        /// </summary>
        internal UpdateGUIDelegate UpdateCorrections;

        /// <summary>
        /// Update Controller State
        /// </summary>
        internal UpdateControllerStateDelegate UpdateControllerState;
        #endregion

		#region instance data
        private DispenseSystem _dispenseSystem = null;
        private TpsResourceManager _tpsRm = null;
        private TpsCtrlGroupBox _grpFlowCorrections;
        private TpsLabel _lblFlow1CorrectionValue;
        private TpsLabel _lblFlow2CorrectionValue;
        private TpsLabel _lblState;
        private Button _btnFlowCorrections;
        /// <summary>
        /// Translated not-active text, cached before InitializeComponentNoDesigner puts it into
        /// _lblState.
        /// </summary>
        private string _normalState;
        /// <summary>
        /// Colour of a correction of exactly 100; any other value is shown in _alertColor.
        /// </summary>
        private Color _noColor = Color.Black;
        /// <summary>
        /// Colour of the not-active text.
        /// </summary>
        private Color _normalColor = Color.Green;
        private Color _alertColor = Color.Red;
        /// <summary>
        /// Open flow correction view, if any; the Closing handler compares against it to ignore
        /// views that were replaced.
        /// </summary>
        private DispenseViewFlowCorrection _flowCorrectionView = null;
        #endregion
        
        #region Constructor
        public FlowCorrectionsPanel(DispenseSystem dpSys, TpsResourceManager tpsRM)
		{
            // The delegates are created first so the constructor itself can call UpdateCorrections
            // at its end.
            UpdateCorrections = new UpdateGUIDelegate(UpdateCorrectionsMethod);
            UpdateControllerState = new UpdateControllerStateDelegate(UpdateControllerStateMethod);

            _dispenseSystem = dpSys;
            _tpsRm = tpsRM;

            // Update Status Corrections Button. Cache the translation String for now - for non-HLM-active case.
            _normalState = _tpsRm.GetString("OPTGLD_STATUS_LBL_NOTACTIVE");

            // Builds the labels before UpdateCorrections writes into them.
            InitializeComponentNoDesigner();
            // Fills the labels once from the task selected at construction; if its CurrentEq is
            // "0", the labels stay as InitializeComponentNoDesigner set them.
            UpdateCorrections();
		}
        #endregion
        
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support
        /// </summary>
        private void InitializeComponentNoDesigner()
        {
            _grpFlowCorrections = new TpsCtrlGroupBox();
            _btnFlowCorrections = new Button();
            _lblFlow1CorrectionValue = new TpsLabel();
            _lblFlow2CorrectionValue = new TpsLabel();
            _lblState = new TpsLabel();

            // Update Status Corrections GroupBox
            _grpFlowCorrections.Controls.Add(_lblFlow1CorrectionValue);
            _grpFlowCorrections.Controls.Add(_lblFlow2CorrectionValue);
            _grpFlowCorrections.Controls.Add(_lblState);
            _grpFlowCorrections.Controls.Add(_btnFlowCorrections);
            _grpFlowCorrections.Size = new System.Drawing.Size(192, 106);
            _grpFlowCorrections.Text = _tpsRm.GetString("OPTGLD_STATUS_GRBOX_CORR");
            // The group box and all three labels send taps to FlowCorrections_Click, as does the
            // button; only the button's handler is removed again in Dispose.
            _grpFlowCorrections.Click += new EventHandler(FlowCorrections_Click);

            // Update Status Flow Correction Value 1 Label        
            _lblFlow1CorrectionValue.Text = "";
            _lblFlow1CorrectionValue.Font = TpsFont.Font10b;
            _lblFlow1CorrectionValue.TextAlignment = ContentAlignment.TopCenter;
            _lblFlow1CorrectionValue.Size = new Size(90, 20);
            _lblFlow1CorrectionValue.Location = new System.Drawing.Point(16, 30);
            _lblFlow1CorrectionValue.Click += new EventHandler(FlowCorrections_Click);

            // Update Status Flow Correction Value 2 Label
            _lblFlow2CorrectionValue.Text = "";
            _lblFlow2CorrectionValue.Font = TpsFont.Font10b;
            _lblFlow2CorrectionValue.TextAlignment = ContentAlignment.TopCenter;
            _lblFlow2CorrectionValue.Size = new Size(90, 20);
            _lblFlow2CorrectionValue.Location = new System.Drawing.Point(16, 60);
            _lblFlow2CorrectionValue.Click += new EventHandler(FlowCorrections_Click);

            // For the case there is no global corrections active
            _lblState.Text = _normalState;
            _lblState.Font = TpsFont.Font10b;
            _lblState.ForeColor = _normalColor;
            _lblState.Size = new Size(110, 20);
            // _lblState sits at y 42, overlapping the value labels at y 30 and y 60, so
            // UpdateCorrectionsMethod shows either the state or the values.
            _lblState.Location = new System.Drawing.Point(16, 42);
            _lblState.Click += new EventHandler(FlowCorrections_Click);
            //
            // Update Status Corrections Button
            //          
            _btnFlowCorrections.BackColor = Color.White;
            _btnFlowCorrections.Font = TpsFont.Font12b;
            _btnFlowCorrections.BorderStyle = BorderStyle.None;
            _btnFlowCorrections.BackgroundImage = _tpsRm.GetImage("DPLookAt.png");
            _btnFlowCorrections.Size = _tpsRm.GetImage("DPLookAt.png").Size;
            _btnFlowCorrections.Location = new Point(145, 58);
            _btnFlowCorrections.TabIndex = 0;
            _btnFlowCorrections.Text = "";
            _btnFlowCorrections.TextAlign = ContentAlignmentDRAVEVIO.TopLeft;
            _btnFlowCorrections.Click += new EventHandler(FlowCorrections_Click);		
            // 
            // FlowCorrections
            // 
            Size = new Size(192, 106);
            Controls.Add(_grpFlowCorrections);
        }
        #endregion

        #region Event Handler
        // New Window: View all flow corrections
        private void FlowCorrections_Click(object sender, System.EventArgs e)
        {
            // A view still held is disposed before the new one is made, so only one view is
            // referenced at a time.
            if (_flowCorrectionView != null)
            {
                _flowCorrectionView.Dispose();
                _flowCorrectionView = null;
            }
            _flowCorrectionView = new DispenseViewFlowCorrection(_dispenseSystem,_tpsRm);
            _flowCorrectionView.Closing += new CancelEventHandler(FlowCorrectionViewClosing);
            _flowCorrectionView.ShowMe(DispenseView.Instance);
        }

        #region Flow Correction View Closing
        /// <summary>
        /// Closes and releases only the view this panel holds, then refreshes the labels whichever
        /// view closed.
        /// </summary>
        private void FlowCorrectionViewClosing(Object sender, CancelEventArgs args)
        {
            GTPUMasterDialog closingView = sender as GTPUMasterDialog;
            if (closingView == _flowCorrectionView)
            {
                _flowCorrectionView.Closing -= new CancelEventHandler(FlowCorrectionViewClosing);                
                _flowCorrectionView.CloseMe();
                _flowCorrectionView.Dispose();
                _flowCorrectionView = null;
            }

            UpdateCorrections();
        }
        #endregion
        #endregion

        #region Method
        /// <summary>
        /// Returns at once when the selected task's CurrentEq is "0", leaving the labels as they
        /// are. Otherwise the first GuiConfigs entry with a matching equipment number decides which
        /// flows are shown; if no entry matches, the labels keep their previous text.
        /// </summary>
        internal void UpdateCorrectionsMethod()
        {
            // Task was selected
            string eqNo = DispenseView.SelectedDPTask.CurrentEq;
            if (eqNo == "0") // no task definition
            {
                return;//do nothing                
            }

            int flCorConfig;
            int flValueConfig;

            foreach (GuiConfig_Equipment eqConf in _dispenseSystem.GuiConfigs)
            {
                // Find GUI config block for selected equipment
                if (eqConf.EqNo == Convert.ToInt32(eqNo))
                {
                    // Set the flow 1 correction
                    if (eqConf.ViewFlow1)
                    {
                        // int.Parse throws if the task's correction text is not a whole number.
                        flCorConfig = int.Parse(DispenseView.SelectedDPTask.CurrentCorrF1);
                        // Task correction times global correction, both in percent, with integer
                        // division: 110 and 90 give 9900 / 100 = 99, shown red; 105 and 95 give
                        // 9975 / 100 = 99, since the fraction is dropped; 100 and 100 give 100,
                        // shown black.
                        flValueConfig = flCorConfig * _dispenseSystem.GlobalState.GlobalFl1Corr / 100;
                        _lblFlow1CorrectionValue.Text = string.Format("{0} %", flValueConfig);
                        if (flValueConfig == 100)
                        {
                            _lblFlow1CorrectionValue.ForeColor = _noColor;
                        }
                        else
                        {
                            _lblFlow1CorrectionValue.ForeColor = _alertColor;
                        }
                    }
                    else
                    {
                        _lblFlow1CorrectionValue.Text = string.Empty;
                    }
                    // Set the flow 2 correction
                    if (eqConf.ViewFlow2)
                    {
                        flCorConfig = int.Parse(DispenseView.SelectedDPTask.CurrentCorrF2);
                        // Same rule as flow 1, using the task's CurrentCorrF2 and GlobalFl2Corr.
                        flValueConfig = flCorConfig * _dispenseSystem.GlobalState.GlobalFl2Corr / 100;
                        _lblFlow2CorrectionValue.Text = string.Format("{0} %", flValueConfig);
                        if (flValueConfig == 100)
                        {
                            _lblFlow2CorrectionValue.ForeColor = _noColor;
                        }
                        else
                        {
                            _lblFlow2CorrectionValue.ForeColor = _alertColor;
                        }
                    }
                    else
                    {
                        _lblFlow2CorrectionValue.Text = string.Empty;
                    }
                    
                    break;
                }
            }

            // The test compares the formatted text, so it depends on the "{0} %" format above.
            // Both labels at "100 %" or both empty shows the not-active text. Any mix, such as
            // "100 %" with an empty flow 2, shows the values, and the empty label draws nothing.
            if ((_lblFlow1CorrectionValue.Text == "100 %" && _lblFlow2CorrectionValue.Text == "100 %") ||
                (_lblFlow1CorrectionValue.Text == "" && _lblFlow2CorrectionValue.Text == ""))
            {
                _lblFlow1CorrectionValue.Visible = false;
                _lblFlow2CorrectionValue.Visible = false;
                _lblState.Visible = true;
                // BringToFront and SendToBack settle which of the overlapping labels is drawn on
                // top.
                _lblState.BringToFront();
            }
            else
            {
                _lblFlow1CorrectionValue.Visible = true;
                _lblFlow2CorrectionValue.Visible = true;
                _lblState.Visible = false;
                _lblState.SendToBack();
            }
            _grpFlowCorrections.Invalidate();
        }

        /// <summary>
        /// Enables the button and group only in manual mode with nothing executing. Automatic mode,
        /// or manual mode while executing, shows the blocked image and disables them. An open
        /// correction view gets the same update through its own UpdateControllerState delegate, run
        /// with Invoke.
        /// </summary>
        private void UpdateControllerStateMethod()
        {
            //Update Task Buttons
            if ((_dispenseSystem.GlobalState.OperatingMode == CtrlOperatingMode.Manual)
                && (!_dispenseSystem.GlobalState.IsExecuting))
            {
                _btnFlowCorrections.Enabled = true;
                _btnFlowCorrections.Image = _tpsRm.GetImage("DPLookAt.png");
                _grpFlowCorrections.Enabled = true;
                
            }
            else
            {
                _btnFlowCorrections.Enabled = false;
                _btnFlowCorrections.Image = _tpsRm.GetImage("DPLookAtBlocked.png");
                _grpFlowCorrections.Enabled = false;
            }

            if (null != _flowCorrectionView)
            {
                _flowCorrectionView.Invoke(_flowCorrectionView.UpdateControllerState);
            }        
        }

        #endregion

        #region Dispose
        ///<summary>
        ///Clean up any resources being used.
        ///</summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    _btnFlowCorrections.Click -= new EventHandler(FlowCorrections_Click);
                    // The group box's children are disposed first, then this.Controls, which holds
                    // the group box itself.
                    foreach (Control c in _grpFlowCorrections.Controls)
                    {
                        if (null != c)
                        {
                            c.Dispose();
                        }
                    }
                    foreach (Control c in this.Controls)
                    {
                        if (null != c)
                        {
                            c.Dispose();
                        }
                    }

                    if (null != _flowCorrectionView)
                    {
                        _flowCorrectionView.Dispose();
                        _flowCorrectionView = null;
                    }

                    // Clearing the delegates means a caller that reads them after disposal gets
                    // null rather than a delegate into disposed labels.
                    UpdateCorrections = null;
                    UpdateControllerState = null;
                }
                // Reached only on the first Dispose, because of the IsDisposed check above.
                base.Dispose(disposing);
            }
        }
        #endregion
    }
}
