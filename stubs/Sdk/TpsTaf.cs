// Stand-in for the pendant SDK's view interfaces: the pendant calls a view through these.
namespace DRAVEVIO.Robotics.Tps.Taf
{
	/// <summary>
	/// Called by the pendant when it loads and unloads a view.
	/// </summary>
	public interface ITpsViewSetup
	{
		bool Install(object sender, object data);
		void Uninstall();
	}

	/// <summary>
	/// Called by the pendant when a view comes to the front and when it leaves it.
	/// </summary>
	public interface ITpsViewActivation
	{
		void Activate();
		void Deactivate();
	}
}
