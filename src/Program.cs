/*
 * Starts the application by showing the benchmark window and running its message loop.
 */
using System;
using System.Windows.Forms;

namespace uBenchmark
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new benchmark_window());
		}
	}
}
