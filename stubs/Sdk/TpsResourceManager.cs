// Stand-in for the pendant SDK's resource manager: strings and images embedded in a view's assembly.
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;

namespace DRAVEVIO.Robotics.Tps.Resources
{
	/// <summary>
	/// Reads the strings of one embedded string resource and the images embedded under their file
	/// names in the same assembly.
	/// </summary>
	public class TpsResourceManager
	{
		private ResourceManager _strings;
		private Assembly _assembly;

		public TpsResourceManager(string baseName, Assembly assembly)
		{
			_strings = new ResourceManager(baseName, assembly);
			_assembly = assembly;
		}

		public string GetString(string key)
		{
			return _strings.GetString(key);
		}

		/// <summary>
		/// A copy of the embedded image, so the resource stream can be closed at once.
		/// </summary>
		public Image GetImage(string name)
		{
			using (Stream stream = _assembly.GetManifestResourceStream(name))
			using (Image image = Image.FromStream(stream))
			{
				return new Bitmap(image);
			}
		}
	}
}
