/*
 * Copies managed frame-time arrays into unmanaged memory, one block per run plus a block of run
 * headers, and exposes them through pointers. Copies of the struct share the same blocks, so
 * free() must be called once for all of them.
 */
using System.Runtime.InteropServices;

namespace DXControls
{
	// frame times of one run in microseconds, in unmanaged memory
	public unsafe struct run_results
	{
		internal uint* _frames;
		internal uint _count;

		public uint size()
		{
			return _count;
		}

		public uint at(int index)
		{
			// No bounds check; index must be below size().
			return _frames[index];
		}
	}

	// the runs of one preset; free() releases what it allocates
	public unsafe struct benchmarks_results
	{
		private run_results* _runs;
		private uint _count;

		public benchmarks_results(uint[][] runs)
		{
			_count = (uint)runs.Length;
			_runs = (run_results*)Marshal.AllocHGlobal(sizeof(run_results) * runs.Length);
			for (int run = 0; run < runs.Length; ++run)
			{
				_runs[run]._count = (uint)runs[run].Length;
				_runs[run]._frames = (uint*)Marshal.AllocHGlobal(sizeof(uint) * runs[run].Length);
				for (int i = 0; i < runs[run].Length; ++i)
					_runs[run]._frames[i] = runs[run][i];
			}
		}

		public uint size()
		{
			return _count;
		}

		public run_results* at(uint run)
		{
			// Points into the header block; valid only for run below size() and until free().
			return _runs + run;
		}

		public void free()
		{
			for (uint run = 0; run < _count; ++run)
				Marshal.FreeHGlobal((System.IntPtr)_runs[run]._frames);
			Marshal.FreeHGlobal((System.IntPtr)_runs);
			_count = 0;
		}
	}
}
