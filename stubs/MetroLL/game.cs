// stand-in for the game Metro Redux (MetroLL.exe), which can't be had here: it draws nothing, and runs the benchmark as CPU work
// that grows with the resolution and the quality, then writes each frame's time in microseconds, one line a run, to -output
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace metro_benchmark
{
	static class game
	{
		private const int frames_per_run = 300;

		static void Main(string[] args)
		{
			// options come as "-name value" pairs
			Dictionary<string, string> options = new Dictionary<string, string>();
			for (int i = 0; i + 1 < args.Length; i += 2)
				options[args[i].TrimStart('-')] = args[i + 1];
			long pixels = long.Parse(options["width"]) * long.Parse(options["height"]);
			int quality = int.Parse(options["quality"]);
			string[] lines = new string[int.Parse(options["runs"])];
			ulong scene_value = 0;
			for (int run = 0; run < lines.Length; ++run)
			{
				long[] frame_times = new long[frames_per_run];
				for (int frame = 0; frame < frames_per_run; ++frame)
				{
					// the scene's load rises and falls over the run
					long work = (long)(pixels * (quality + 1) * (1.5 + Math.Sin(frame / 40.0)) / 4);
					Stopwatch watch = Stopwatch.StartNew();
					for (long i = 0; i < work; ++i)
						scene_value = scene_value * 6364136223846793005UL + (ulong)i;
					frame_times[frame] = Math.Max(1, watch.ElapsedTicks * 1000000 / Stopwatch.Frequency);
				}
				lines[run] = string.Join(" ", frame_times);
			}
			File.WriteAllLines(options["output"], lines);
		}
	}
}
