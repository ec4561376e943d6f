/*
 * xunit tests that drive benchmark_window only through its named controls, with its settings
 * written to the registry first. The constructor resets the registry values and makes a fresh temp
 * folder. Each test then builds preset files there with saved_preset, opens the window through
 * open_window, and clicks or sets controls. Dispose closes the window and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DXControls;
using Microsoft.Win32;
using uBenchmark;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace uBenchmark.Tests
{
	// the window as the program starts it; its settings live in the registry, which these tests set first
	public class benchmark_window_tests : IDisposable
	{
		private const string registry_key = "HKEY_CURRENT_USER\\Software\\nortaTro\\MetroLL\\Benchmark";
		/// <summary>
		/// unique per test instance through a GUID, so preset files never mix between tests
		/// </summary>
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "ubenchmark_tests_" + Guid.NewGuid().ToString("N"));
		private benchmark_window _window;

		/// <summary>
		/// LoadLast off and an empty 预设 list mean a window opened here starts with no presets
		/// unless open_window says otherwise
		/// </summary>
		public benchmark_window_tests()
		{
			Directory.CreateDirectory(_dir);
			Registry.SetValue(registry_key, "LoadLast", false);
			Registry.SetValue(registry_key, "AutoSaveChanges", false);
			Registry.SetValue(registry_key, "预设", new string[] { });
		}

		public void Dispose()
		{
			// null when a test never opened the window
			_window?.Dispose();
			Directory.Delete(_dir, true);
		}

		private T find<T>(string name) where T : Control
		{
			// the true argument searches nested containers; Single fails the test if the name is
			// missing or repeated
			return (T)_window.Controls.Find(name, true).Single();
		}

		private ListBox presets => find<ListBox>("lbPresets");

		// a preset file at the device's smallest resolution, as the window saved it
		private string saved_preset(string name, ushort dx_api, ushort width, ushort height)
		{
			string path = Path.Combine(_dir, name + ".mbcfg");
			// asserting the save stops the test here if the file could not be written
			Assert.True(new bench_params(name, dx_api, width, height, 0, 1, 1, 0, 0, false, true, 0, 2).save(path));
			return path;
		}

		private void open_window(params string[] last_presets)
		{
			// LoadLast is true only when paths are given, so open_window() with none opens an
			// empty list
			Registry.SetValue(registry_key, "LoadLast", last_presets.Length > 0);
			Registry.SetValue(registry_key, "预设", last_presets);
			_window = new benchmark_window();
			// Show, not ShowDialog, returns at once, so the test can go on to click and set
			// controls
			_window.Show();
		}

		[Fact]
		public void start_fills_the_lists_and_loads_the_last_presets()
		{
			string path = saved_preset("fast", 0, 640, 480);
			open_window(path);

			Assert.Equal(new object[] { "DirectX 10", "DirectX 11" }, find<ComboBox>("cbDirectX").Items.Cast<object>());
			resolution_params[] modes = find<ComboBox>("cbResolution").Items.Cast<resolution_params>().ToArray();
			Assert.NotEmpty(modes);
			// modes must be numbered 0, 1, 2… in list order and sorted by width, then height
			Assert.Equal(Enumerable.Range(0, modes.Length).Select(i => (uint)i), modes.Select(mode => mode._res_index));
			Assert.Equal(modes.OrderBy(mode => mode._res_width).ThenBy(mode => mode._res_height), modes);
			Assert.NotEmpty(find<ComboBox>("cbScene").Items);
			Assert.True(find<CheckBox>("chkLoadLast").Checked);
			bench_params loaded = (bench_params)Assert.Single(presets.Items);
			Assert.Equal("fast", loaded._name);
			Assert.Same(loaded, presets.SelectedItem);
			// a preset loaded unchanged counts as saved, so the save button stays disabled
			Assert.True(loaded._saved);
			Assert.False(find<Button>("btnSavePreset").Enabled);
		}

		[Fact]
		public void load_skips_a_missing_file_and_moves_a_preset_to_what_the_device_has()
		{
			// the missing file is skipped, leaving one preset; its API 7 and 9999x9999 size are
			// beyond the list, so it moves to DirectX 11 (index 1) and the last listed mode, and
			// becomes unsaved
			open_window(Path.Combine(_dir, "missing.mbcfg"), saved_preset("future", 7, 9999, 9999));

			ComboBox resolutions = find<ComboBox>("cbResolution");
			bench_params moved = (bench_params)Assert.Single(presets.Items);
			Assert.Equal(1, moved._dx_api);
			Assert.Equal(resolutions.Items[resolutions.Items.Count - 1].ToString(), moved._resolution.ToString());
			Assert.Equal((uint)(resolutions.Items.Count - 1), moved._resolution._res_index);
			Assert.False(moved._saved);
			Assert.True(find<Button>("btnSavePreset").Enabled);
		}

		[Fact]
		public void new_clone_and_delete_change_the_list_and_the_selection()
		{
			open_window();
			find<Button>("btnNewPreset").PerformClick();
			find<Button>("btnNewPreset").PerformClick();
			// a taken name gets " (2)" appended; cloning "Preset (2)" appends again, giving
			// "Preset (2) (2)"
			Assert.Equal(new[] { "Preset", "Preset (2)" }, presets.Items.Cast<bench_params>().Select(prms => prms._name));
			Assert.Equal(1, presets.SelectedIndex);

			find<ComboBox>("cbQuality").SelectedIndex = 3;
			find<CheckBox>("chkPhysX").Checked = true;
			find<Button>("btnClonePreset").PerformClick();
			bench_params source = (bench_params)presets.Items[1], clone = (bench_params)presets.Items[2];
			Assert.Equal(2, presets.SelectedIndex);
			Assert.Equal("Preset (2) (2)", clone._name);
			Assert.False(clone._saved);
			Assert.Equal(3, clone._quality);
			Assert.True(clone._physx);
			// == compares names too, so the name is copied over first to show every other field
			// matched
			clone._name = source._name;
			Assert.True(clone == source);

			// deleting the last of three items leaves two, with the one before it selected
			find<Button>("btnDeletePreset").PerformClick();
			Assert.Equal(2, presets.Items.Count);
			Assert.Equal(1, presets.SelectedIndex);
			find<Button>("btnDeletePreset").PerformClick();
			find<Button>("btnDeletePreset").PerformClick();
			Assert.Empty(presets.Items);
		}

		[Fact]
		public void an_option_changes_the_selected_preset_and_directx_10_turns_tessellation_off()
		{
			open_window(saved_preset("fast", 1, 640, 480));
			bench_params selected = (bench_params)presets.SelectedItem;
			ComboBox tesselation = find<ComboBox>("cbTesselation");
			tesselation.SelectedIndex = 2;
			// the box writes straight into the selected preset object itself
			Assert.Equal(2, selected._tesselation);
			Assert.False(selected._saved);
			Assert.True(find<Button>("btnSavePreset").Enabled);

			// choosing DirectX 10 resets tessellation to 0 and disables its box
			find<ComboBox>("cbDirectX").SelectedIndex = 0;
			Assert.Equal(0, selected._dx_api);
			Assert.Equal(0, selected._tesselation);
			Assert.False(tesselation.Enabled);
		}

		[Fact]
		public void a_saved_preset_loads_equal_and_a_garbled_file_does_not_load()
		{
			bench_params original = new bench_params("night", 1, 1920, 1080, 7, 3, 1, 2, 1, true, false, 1, 5);
			string path = Path.Combine(_dir, "night.mbcfg");
			Assert.True(original.save(path));
			Assert.True(original._saved);
			Assert.Equal(path, original.file_name());

			bench_params loaded = new bench_params("night.mbcfg", 0, 0, 0, 0, 0, 0, 0, 0, false, false, 0, 3);
			Assert.True(loaded.load(path));
			// load replaces every field, including the name and runs given to the constructor
			Assert.True(loaded == original);
			loaded._runs = 4;
			Assert.True(loaded != original);

			// a non-numeric runs value and an empty file each make load return false; a missing
			// folder makes save return false without throwing
			File.WriteAllText(path, "name=night\nruns=many\n");
			Assert.False(new bench_params("x", 0, 0, 0, 0, 0, 0, 0, 0, false, false, 0, 3).load(path));
			File.WriteAllText(path, "");
			Assert.False(new bench_params("x", 0, 0, 0, 0, 0, 0, 0, 0, false, false, 0, 3).load(path));
			Assert.False(original.save(Path.Combine(_dir, "no such folder", "night.mbcfg")));
		}

		[Fact]
		public void closing_with_auto_save_saves_a_changed_preset_and_remembers_its_file()
		{
			string path = saved_preset("fast", 0, 640, 480);
			open_window(path);
			find<CheckBox>("chkSaveOnExit").Checked = true;
			find<NumericUpDown>("numRuns").Value = 5;
			// with auto save on, closing writes the new runs value back into the same file
			_window.Close();

			bench_params saved = new bench_params("", 0, 0, 0, 0, 0, 0, 0, 0, false, false, 0, 3);
			Assert.True(saved.load(path));
			Assert.Equal(5, saved._runs);
			Assert.Equal(new[] { path }, Registry.GetValue(registry_key, "预设", null));
			// a bool is stored in the registry as its text, so it comes back as "True"
			Assert.Equal("True", Registry.GetValue(registry_key, "AutoSaveChanges", null).ToString());
		}

		[Fact]
		public void run_selected_reports_the_selected_preset_only()
		{
			open_window();
			find<Button>("btnNewPreset").PerformClick();
			find<Button>("btnNewPreset").PerformClick();
			presets.SelectedIndex = 0;
			find<NumericUpDown>("numRuns").Value = 2;
			// set on the preset alone, not through its box
			((bench_params)presets.SelectedItem)._ssaa = 1;
			// listing existing folders first lets the test pick out the one folder this run adds
			string results = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "results");
			string[] before = Directory.Exists(results) ? Directory.GetDirectories(results) : new string[0];
			find<Button>("btnRunSelected").PerformClick();

			string dir = Assert.Single(Directory.GetDirectories(results).Except(before));
			try
			{
				string page = File.ReadAllText(Assert.Single(Directory.GetFiles(dir, "*.html")));
				Assert.EndsWith("Preset.html", Directory.GetFiles(dir, "*.html")[0]);
				Assert.Contains("SSAA: ON", page);
				Assert.True(File.Exists(Path.Combine(dir, "report_background.jpg")));
				// groups: run number, frames, length, average, minimum and maximum FPS; one match
				// per run
				MatchCollection rows = Regex.Matches(page, @"Run (\d)<br />Frames: (\d+)<br />Length: ([\d.]+) s<br />Average FPS: ([\d.]+)<br />Minimum FPS: ([\d.]+)<br />Maximum FPS: ([\d.]+)");
				Assert.Equal(2, rows.Count);
				foreach (Match row in rows)
				{
					double[] values = Enumerable.Range(2, 5).Select(i => double.Parse(row.Groups[i].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
					// average FPS must equal frames over length within 1%, e.g. 300 frames in 2.5
					// s gives 120, accepted from 118.8 to 121.2
					Assert.InRange(values[2], values[0] / values[1] * 0.99, values[0] / values[1] * 1.01);
					Assert.InRange(values[2], values[3], values[4]);
					string file = Path.Combine(dir, "Preset run " + row.Groups[1].Value);
					// the CSV holds frames − 6 + 1 lines, e.g. 295 for 300 frames
					Assert.Equal((int)values[0] - 6 + 1, File.ReadAllLines(file + ".csv").Length);
					Assert.Contains("id=\"traceGroupNode\"", File.ReadAllText(file + ".svg"));
					Assert.Matches("<path d=\" M [\\d.]+ [\\d.-]+ L [\\d. -]+z \"", File.ReadAllText(file + ".svg"));
				}
			}
			finally
			{
				// removed even when an assertion fails, so report folders do not build up
				Directory.Delete(dir, true);
			}
		}
	}
}
