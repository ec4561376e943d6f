// stand-in for the Windows API Code Pack's DirectX library (Microsoft.WindowsAPICodePack.DirectX), which no registry serves
// and which needs Windows and a Direct3D device; it only answers what the launcher asks of the device, from this machine's screen
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.DirectX
{
	public static class direct3d_device
	{
		// the stand-in device has Direct3D 11
		public static bool supports_direct3d_11()
		{
			return true;
		}
	}
}

namespace Microsoft.WindowsAPICodePack.DirectX.DirectXUtilities
{
	public static class display_modes
	{
		private static Size[] _common_modes = new Size[] { new Size(640, 480), new Size(800, 600), new Size(1024, 768), new Size(1280, 720),
			new Size(1280, 1024), new Size(1366, 768), new Size(1600, 900), new Size(1920, 1080), new Size(2560, 1440), new Size(3840, 2160) };

		// the screen's own mode and the common modes that fit in it
		public static Size[] of_primary_output()
		{
			Size screen = Screen.PrimaryScreen.Bounds.Size;
			return _common_modes.Where(mode => mode.Width <= screen.Width && mode.Height <= screen.Height).Concat(new Size[] { screen }).ToArray();
		}
	}
}
