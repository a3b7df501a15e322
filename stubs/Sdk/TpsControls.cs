// Stand-in for the pendant SDK's container controls, on System.Windows.Forms.
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	/// <summary>
	/// Base of the pendant's user controls.
	/// </summary>
	public class TpsControl : UserControl
	{
	}

	/// <summary>
	/// The pendant's group box.
	/// </summary>
	public class TpsCtrlGroupBox : GroupBox
	{
	}
}
