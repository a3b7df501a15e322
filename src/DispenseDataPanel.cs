/*
 * Shows the selected task's dispense target, bead data and equipment as three rows of title and
 * value labels in one fixed-size group box. The constructor opens two RAPID data handles, builds
 * the labels by hand and fills every row once. While the view is active, a change to the first
 * handle is passed through Invoke to the panel's thread and refreshes only the bead and equipment
 * rows. The target row changes only through UpdateTarget, which reads the second handle. Both
 * paths blank their rows while the selected task's CurrentEq is "0".
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Taf;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Controls;

namespace DRAVEVIO.Robotics.Processes.Dispense
{
    internal class DispenseDataPanel : TpsControl, ITpsViewActivation
	{        
        #region Fields

		private DispenseSystem	_dispenseSystem;
		private TpsResourceManager _tpsRm;

		/// <summary>
		/// The controller and both data handles are owned by this panel and released in Dispose.
		/// </summary>
		private Controller		_controller			= null;
		private RapidData		_rapidData			= null;
        private RapidData       _rapidPos           = null;

        private TpsCtrlGroupBox _grpDispenseData;
        private TpsLabel _lblTarget;
        private TpsLabel _lblEquipmentValue;
        private TpsLabel _lblEquipment;
        private TpsLabel _lblBeadDataValue;
        private TpsLabel _lblTargetValue;
        private TpsLabel _lblBeadData;
        /// <summary>
        /// Bound in the constructor and cleared in Dispose; UpdateData is the delegate the change
        /// handler passes to Invoke.
        /// </summary>
        internal UpdateGUIDelegate UpdateData;
        internal UpdateGUIDelegate UpdateTarget;

		#endregion

		#region Construction/Destruction

		public DispenseDataPanel(DispenseSystem dpSys,TpsResourceManager tpsRM)
		{
			try
			{
                UpdateData = new UpdateGUIDelegate(UpdateDataMethod);
                UpdateTarget = new UpdateGUIDelegate(UpdateTargetMethod);

				_dispenseSystem			= dpSys;
				_tpsRm					= tpsRM;
		
               	_controller         = new Controller();
                // Both RAPID data handles are read from module DPBASE of the task selected at
                // construction; the target handle is taken again for the selected task at each
                // target update, so the target follows a change of task.
                _rapidData			= _controller.Rapid.GetRapidData(DispenseView.SelectedTask, "DPBASE", "int_dp_data");
                _rapidPos			= _controller.Rapid.GetRapidData(DispenseView.SelectedTask, "DPBASE", "int_dp_posname");

                InitializeComponentNoDesigner();

                // Handles and labels must exist before these calls, since the update methods write
                // to the labels and read _rapidPos; a failure in this block is passed on to the
                // view, which reports it as a startup failure.
                UpdateTarget();

                UpdateBeadAndEquipment();
			}
			catch(Exception)
			{	
				throw;
			}
		}

		protected override void Dispose( bool disposing )
		{
            // The IsDisposed guard and the nulling of each handle below mean a repeated call
            // releases nothing twice.
            if (!IsDisposed)
            {
				try
				{
					if( disposing )
					{
                        foreach (Control ctrl in this.Controls) {
                            if (ctrl != null) {
                                ctrl.Dispose();
                            }
                        }

						if(null != _controller)
						{
							_controller.Dispose();
							_controller = null;
						}

						if(null != _rapidData)
						{
							_rapidData.Dispose();
							_rapidData = null;
						}

                        if (null != _rapidPos)
                        {
                            _rapidPos.Dispose();
                            _rapidPos = null;
                        }

                        UpdateData = null;
                        UpdateTarget = null;
					}
				}
				finally
				{
					base.Dispose(disposing );
				}
			}
		}

        /// <summary>
        /// Rows sit 25 px apart at y = 25, 50 and 75. Titles take x 16 to 146 (width 130), and
        /// values take 146 to 368 (width 222). This leaves a 16 px right margin inside the 384 px
        /// width, which the group box and the panel share.
        /// </summary>
        private void InitializeComponentNoDesigner()
        {
            this._grpDispenseData = new TpsCtrlGroupBox();
            this._lblTarget = new TpsLabel();
            this._lblBeadData = new TpsLabel();
            this._lblTargetValue = new TpsLabel();
            this._lblBeadDataValue = new TpsLabel();
            this._lblEquipment = new TpsLabel();
            this._lblEquipmentValue = new TpsLabel();
            // Layout stays suspended on both containers until every child is placed, and
            // ResumeLayout(false) then resumes without forcing an immediate layout pass.
            _grpDispenseData.SuspendLayout();
            base.SuspendLayout();

            _grpDispenseData.Location = new Point(0, 0);
            _grpDispenseData.Size = new Size(384 , 126);  
            _grpDispenseData.Text =  _tpsRm.GetString("OPTGLD_MAIN_GRBOX_DISPDATA");
            _grpDispenseData.Controls.Add (this._lblEquipmentValue);
            _grpDispenseData.Controls.Add (this._lblEquipment);
            _grpDispenseData.Controls.Add (this._lblBeadDataValue);
            _grpDispenseData.Controls.Add (this._lblTargetValue);
            _grpDispenseData.Controls.Add (this._lblBeadData);
            _grpDispenseData.Controls.Add (this._lblTarget);

            _lblTarget.Font = TpsFont.Font10b;
            _lblTarget.Location = new Point(16, 25);
            _lblTarget.Size = new Size(130 , 20); 
            _lblTarget.TabIndex = 0;
            _lblTarget.TextAlignment = ContentAlignment.TopLeft;
            _lblTarget.Title = _tpsRm.GetString("OPTGLD_MAIN_GRBOX_TARGET");

            _lblBeadData.Font = TpsFont.Font10b;
            _lblBeadData.Location = new Point(16, 50);
            _lblBeadData.Size = new Size(130 , 20); 
            _lblBeadData.TabIndex = 1;
            _lblBeadData.TextAlignment = ContentAlignment.TopLeft;
            _lblBeadData.Title = _tpsRm.GetString("OPTGLD_MAIN_GRBOX_BEADDATA");

            _lblEquipment.Font = TpsFont.Font10b;
            _lblEquipment.Location = new Point(16, 75);
            _lblEquipment.Size = new Size(130 , 20); 
            _lblEquipment.TabIndex = 4;
            _lblEquipment.TextAlignment = ContentAlignment.TopLeft;
            _lblEquipment.Title = _tpsRm.GetString("OPTGLD_MAIN_GRBOX_EQUIPMENT");

            _lblTargetValue.Font = TpsFont.Font10b;
            _lblTargetValue.Location = new Point(146, 25);
            _lblTargetValue.Size = new Size(222 , 20); 
            _lblTargetValue.TabIndex = 2;
            _lblTargetValue.TextAlignment = ContentAlignment.TopLeft;
            // Value labels start blank; the update methods fill them through Text.
            _lblTargetValue.Title = "";

            _lblBeadDataValue.Font = TpsFont.Font10b;
            _lblBeadDataValue.Location = new Point(146, 50);
            _lblBeadDataValue.Size = new Size(222 , 20); 
            _lblBeadDataValue.TabIndex = 3;
            _lblBeadDataValue.TextAlignment = ContentAlignment.TopLeft;
            _lblBeadDataValue.Title = "";

            _lblEquipmentValue.Font = TpsFont.Font10b;
            _lblEquipmentValue.Location = new Point(146, 75);
            _lblEquipmentValue.Size = new Size(222 , 20); 
            _lblEquipmentValue.TabIndex = 5;
            _lblEquipmentValue.TextAlignment = ContentAlignment.TopLeft;
            _lblEquipmentValue.Title = "";      

            Controls.Add(this._grpDispenseData);
            Location = new Point(0, 0);
            Size = new Size(384 , 126);
            _grpDispenseData.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Removal matches the handler added in Activate, because delegate equality compares target
        /// and method, not instance. Any exception is swallowed.
        /// </summary>
        void ITpsViewActivation.Deactivate()
		{
            try
            {
                _rapidData.ValueChanged -= new DataValueChangedEventHandler(_rapidData_ValueChanged);
            }
            catch (Exception)
            {
            }
		}

		/// <summary>
		/// A second Activate with no Deactivate in between adds a second subscription, and each
		/// change would then refresh once per subscription.
		/// </summary>
		void ITpsViewActivation.Activate()
		{
            try
            {
			    _rapidData.ValueChanged += new DataValueChangedEventHandler(_rapidData_ValueChanged);
            }
            catch (Exception)
            {
            }
		}

        internal void UpdateTargetMethod() 
        {
            try
            {
                // The old handle is released before its replacement is fetched. If the fetch
                // throws, the catch leaves the target label as it was.
                _rapidPos.Dispose();
                _rapidPos = _controller.Rapid.GetRapidData(DispenseView.SelectedTask, "DPBASE", "int_dp_posname");

                // When CurrentEq is "0", the row is cleared and the handle is not read.
                if (DispenseView.SelectedDPTask.CurrentEq != "0") 
                {
                    _lblTargetValue.Text = GetTargetName();
                }
                else 
                {
                    _lblTargetValue.Text = string.Empty;
                }

                // Invalidate followed by Update repaints the panel at once rather than at the next
                // idle paint.
                Invalidate();
                Update();
            }
            catch (Exception)
            {	
            }
        }

        internal void UpdateBeadAndEquipment()
        {
            try
            {
                if (DispenseView.SelectedDPTask.CurrentEq != "0")
                {
                    // CurrentEq is parsed as an integer, so "3" becomes 3. A non-numeric value
                    // throws before either label is written, and the catch leaves both rows
                    // unchanged.
                    _lblEquipmentValue.Text = _dispenseSystem.GetCustomizedEquipmentName(int.Parse(DispenseView.SelectedDPTask.CurrentEq), false);
                    _lblBeadDataValue.Text = DispenseView.SelectedDPTask.CurrentBead;
                }
                else
                {
                    _lblEquipmentValue.Text = string.Empty;
                    _lblBeadDataValue.Text = string.Empty;
                }

                Invalidate();
                Update();
            }
            catch (Exception)
            {	
            }
        }

        /// <summary>
        /// Only bead and equipment are refreshed here, so a change event never touches the target
        /// row.
        /// </summary>
        private void UpdateDataMethod()
        {
            UpdateBeadAndEquipment();
        }

        private void _rapidData_ValueChanged(object sender, DataValueChangedEventArgs e)
        {
            // Invoke blocks the thread that raised the event until UpdateData has run on the
            // thread that owns the panel's controls.
            Invoke(UpdateData);
        }

        private string GetTargetName()
        {
            try
            {
                // The text form of the RAPID value can carry surrounding double quotes. Trim
                // strips every leading and trailing quote, so "p10" in quotes becomes p10.
                string targetName = _rapidPos.Value.ToString();

                targetName = targetName.Trim(new char[] { '\"' });

                // A value that was only quotes ends up empty and is shown as "*". Any exception
                // while reading gives an empty string instead.
                if (string.IsNullOrEmpty(targetName))
                {
                    targetName = "*";
                }
                return targetName;
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        #endregion
    }
}
