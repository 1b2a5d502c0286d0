// Stand-in for the pendant's application framework: it creates the view, installs and activates it, shows
// it in a window of its size, and on close deactivates, uninstalls and disposes it.
using System;
using System.Windows.Forms;
using ABB.Robotics.Tps.Taf;

namespace TpsHost
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			TpsViewWDMAnalyst.TpsViewWDMAnalyst view = new TpsViewWDMAnalyst.TpsViewWDMAnalyst();
			((ITpsViewSetup)view).Install(null, null);
			((ITpsViewActivation)view).Activate();
			Form window = new Form();
			window.Text = view.Text;
			window.ClientSize = view.Size;
			window.Controls.Add(view);
			window.FormClosed += delegate
			{
				((ITpsViewActivation)view).Deactivate();
				((ITpsViewSetup)view).Uninstall();
				view.Dispose();
			};
			Application.Run(window);
		}
	}
}
