/*
 * Runs a Windows Forms front end that keeps a list of benchmark presets and lets the user edit
 * each preset's graphics settings. It launches the game executable once per preset and writes an
 * HTML report with an SVG graph and a CSV frame table for each run. The preset list box is the
 * shared state: each settings handler writes into the selected bench_params object and marks it
 * unsaved, and update_selected_preset copies the selected object back into the controls. On load,
 * the DirectX and resolution lists are filled from the device, and presets named in the registry
 * are reloaded and clamped to those lists. On close, unsaved presets are saved or offered for
 * saving, and the kept file names go back to the registry.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using DXControls;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Globalization;
using System.Xml;
using System.Linq;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.DirectXUtilities;

namespace uBenchmark
{
	public partial class benchmark_window : System.Windows.Forms.Form
	{
		/// <summary>
		/// Builds the controls, then disables the run, edit and parameter controls, because the
		/// preset list starts empty and nothing is selected.
		/// </summary>
		public benchmark_window()
		{
			InitializeComponent();
			update_params_access();
		}

		/// <summary>
		/// These mirror the two check boxes and are set only by their CheckedChanged handlers.
		/// benchmark_window_Load reads _load_last_preset after restoring chkLoadLast, so that
		/// handler has already filled it before presets are reloaded.
		/// </summary>
		bool _load_last_preset, _save_changes_on_exit;

		/// <summary>
		/// Size of the graph's viewBox in SVG units; the HTML report shows it 720 wide, a sixth of
		/// this width.
		/// </summary>
		private const int svg_image_width = 4320;
		private const int svg_image_height = 3240;
		/// <summary>
		/// X of the plot origin; the time axis runs svg_image_x_edge_distance units from here, so
		/// it ends at x = 4100, the bound used by the tick loop.
		/// </summary>
		private const int svg_image_x_zero = 400;
		/// <summary>
		/// Y of the zero-fps baseline; the fps axis rises 2260 units above it to y = 460, the top
		/// used by the grid and tick loops.
		/// </summary>
		private const int svg_image_height_zero = 2720;
		private const int svg_image_x_edge_distance = 3700;

		private static string[] motion_blur = new string[] { "Disabled", "Disabled", "Camera", "Camera + objects (DX10+)" };
		private static string[] skin_shading = new string[] { "Disabled", "Disabled", "Simple", "Sub-scattering" };
		private static string[] bump_mapping = new string[] { "Coarse", "Coarse", "Precise", "Precise" };
		private static string[] soft_particles = new string[] { "Disabled", "Disabled", "Enabled", "Enabled" };
		private static string[] shadow_resolution = new string[] { "2.35 Mpix", "4.19 Mpix", "6.55 Mpix", "9.43 Mpix" };
		private static string[] light_material_interaction = new string[] { "普通", "普通", "普通", "Full" };
		private static string[] geometric_detail = new string[] { "最低", "普通", "很高", "Very high" };
		private static string[] detail_texturing = new string[] { "Disabled", "Enabled", "Enabled", "Enabled" };
		private static string[] ambient_occlusion = new string[] { "Approximate", "Approximate", "Precomputed + SSAO", "Precomputed + SSAO" };
		private static string[] image_post_processing = new string[] { "普通", "普通", "Full", "Full" };
		private static string[] parallax_mapping = new string[] { "Disabled", "Disabled", "Enabled", "Enabled with occlusion" };
		private static string[] shadow_filtering = new string[] { "Fast", "普通", "Hi-quality", "Hi-quality" };
		private static string[] analytical_antialiasing = new string[] { "Disabled", "Disabled", "Disabled", "Enabled" };
		private static string[] volumetric_texturing = new string[] { "Disabled", "Disabled", "Low precision, disabled for sun", "Full quality, including sun" };

		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Button btnRunAll;
		private System.Windows.Forms.GroupBox grpPresets;
		private System.Windows.Forms.GroupBox grpParams;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		/// <summary>
		/// Holds bench_params objects directly, and every handler casts Items[SelectedIndex] back
		/// to bench_params, so only that type may be added to it.
		/// </summary>
		private System.Windows.Forms.ListBox lbPresets;
		private System.Windows.Forms.Button btnNewPreset;
		private System.Windows.Forms.Button btnOpenPreset;
		private System.Windows.Forms.Button btnDeletePreset;
		private System.Windows.Forms.Button btnClonePreset;
		private System.Windows.Forms.Button btnSavePreset;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.GroupBox grpGeneral;
		private System.Windows.Forms.Label lblResolution;
		private System.Windows.Forms.ComboBox cbQuality;
		private System.Windows.Forms.Label lblQuality;
		private System.Windows.Forms.ComboBox cbResolution;
		private System.Windows.Forms.ComboBox cbTextureFiltering;
		private System.Windows.Forms.Label lblTextureFiltering;
		private System.Windows.Forms.ComboBox cbDirectX;
		private System.Windows.Forms.Label lblDirectX;
		private System.Windows.Forms.GroupBox grpDirectX11;
		private System.Windows.Forms.PictureBox pbBenchLogo;
		private System.Windows.Forms.CheckBox chkSaveOnExit;
		private System.Windows.Forms.CheckBox chkLoadLast;
		private System.Windows.Forms.GroupBox grpAdditional;
		private System.Windows.Forms.ComboBox cbScene;
		private System.Windows.Forms.Label lblScene;
		private System.Windows.Forms.NumericUpDown numRuns;
		private System.Windows.Forms.CheckBox chkPhysX;
		private System.Windows.Forms.PictureBox pbReportBackground;
		private System.Windows.Forms.ToolTip ttButtons;
		private System.Windows.Forms.Label lblRuns;
		private System.Windows.Forms.ComboBox cbMotionBlur;
		private System.Windows.Forms.Label lblMotionBlur;
		private System.Windows.Forms.GroupBox grpPhysX;
		private System.Windows.Forms.CheckBox chkSSAA;
		private System.Windows.Forms.ComboBox cbTesselation;
		private System.Windows.Forms.Label lblTesselation;
		private System.Windows.Forms.Button btnRunSelected;
		/// <summary>
		/// Container for components created with it, such as the tooltip, and disposed together
		/// with the form.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Disposes the designer container only on an explicit Dispose rather than from a
		/// finalizer, then lets the form release its controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region DO NOT TOUCH

		/// <summary>
		/// Clamps a loaded preset to this machine. A DirectX index past the end of cbDirectX
		/// becomes the last entry. The resolution is matched by width and height against
		/// cbResolution, and its stored index is rewritten to the matching position; when there is
		/// no match, the last listed mode is used. Example: a preset at 2560x1440 index 7, on a
		/// machine listing 1280x720 and 1920x1080, becomes 1920x1080 index 1. Any change clears
		/// _saved. The combo boxes must already be filled.
		/// </summary>
		private void check_supported_api_and_resolutions(bench_params bp)
		{
			resolution_params prev_param = bp._resolution;
			// Holds the values from before clamping, so they can be compared with the result
			// afterwards.
			resolution_params new_res_param = new resolution_params(prev_param._res_width, prev_param._res_height, prev_param._res_index);
			
			int max_index = cbDirectX.Items.Count - 1;
			ushort prev_api = bp._dx_api;

			// A preset stored with DirectX 11 drops to DirectX 10 when the device lists only one
			// API.
			if (bp._dx_api > max_index) bp._dx_api = (ushort)max_index;

			for (int k = 0; k < cbResolution.Items.Count; k++)
			{
				resolution_params obj_res_param = (resolution_params)(cbResolution.Items[k]);

				// Only the size is compared, because the stored index may come from another
				// machine's list.
				if (prev_param._res_width == obj_res_param._res_width && prev_param._res_height == obj_res_param._res_height)
				{
					bp._resolution._res_index = (uint)k; // real-time setting index settlement
					break;
				}
				else if (k == (cbResolution.Items.Count - 1))
				{
					// The last entry has been reached without a match, so the preset takes the
					// last mode, which is the widest because Load sorts by width.
					bp._resolution._res_width = obj_res_param._res_width;
					bp._resolution._res_height = obj_res_param._res_height;
					bp._resolution._res_index = (uint)k;
				}
			}

			resolution_params resulting_res_param = bp._resolution;
			// manually detect if setting changed
			if ((new_res_param._res_width != resulting_res_param._res_width) ||
				(new_res_param._res_height != resulting_res_param._res_height) ||
				(new_res_param._res_index != resulting_res_param._res_index) ||
				(prev_api != bp._dx_api))
			{
				// A cleared flag enables the save button and makes the closing handler save or
				// prompt for this preset.
				bp._saved = false;
			}
		}

		/// <summary>
		/// Each settings handler calls this after changing the selected preset; refreshing access
		/// then re-enables the save button for that preset.
		/// </summary>
		private void mark_preset_unsaved(uint index)
		{
			((bench_params)lbPresets.Items[(int)index])._saved = false;
			update_params_access();
		}

		/// <summary>
		/// Works out which controls are usable from the list and the selection. Running all needs
		/// at least one preset. Running one, editing, deleting and cloning need a selection.
		/// Tessellation needs DirectX index 1, and saving needs unsaved changes.
		/// </summary>
		private void update_params_access()
		{
			btnRunAll.Enabled = lbPresets.Items.Count > 0;
			bool selected_preset = lbPresets.SelectedIndex >= 0;
			btnRunSelected.Enabled = selected_preset;
			grpParams.Enabled = selected_preset;
			btnDeletePreset.Enabled = selected_preset;
			btnClonePreset.Enabled = selected_preset;
			btnSavePreset.Enabled = selected_preset;
			if (selected_preset)
			{
				bench_params selected_bp = (bench_params)lbPresets.Items[lbPresets.SelectedIndex];
				// Index 1 is the DirectX 11 entry, which Load adds only when the device supports
				// it.
				grpDirectX11.Enabled = selected_bp._dx_api == 1;
				cbTesselation.Enabled = selected_bp._dx_api == 1;
				btnSavePreset.Enabled = !selected_bp._saved;
			}
		}

		private void update_quality_descriptions()
		{
			if (cbQuality.SelectedIndex >= 0)
			{
				switch (cbQuality.SelectedIndex)
				{
					case 0: break;
					case 1: break;
					case 2: break;
					case 3: break;
				}
			}
		}

		/// <summary>
		/// Pushes the selected preset into the controls. Setting SelectedIndex and Checked fires
		/// the settings handlers, but each one writes and marks the preset unsaved only when the
		/// value differs. So showing a preset dirties it only when an index had to be clamped.
		/// </summary>
		private void update_selected_preset()
		{
			update_params_access();
			// set int values
			if (lbPresets.SelectedIndex >= 0)
			{
				bench_params selected_prs = (bench_params)lbPresets.Items[lbPresets.SelectedIndex];

				ushort dx_api = selected_prs._dx_api;
				// A preset stored with DirectX 11 shows the last entry on a device that lists only
				// DirectX 10.
				if (cbDirectX.Items.Count > dx_api) // backward format support
				{
					cbDirectX.SelectedIndex = dx_api;
				}
				else cbDirectX.SelectedIndex = cbDirectX.Items.Count - 1;

				uint res_index = selected_prs._resolution._res_index;
				if (cbResolution.Items.Count > res_index)
				{
					cbResolution.SelectedIndex = (int)res_index;
				}
				else cbResolution.SelectedIndex = cbResolution.Items.Count - 1;

				// Width and height are copied from the listed mode, so the preset matches what is
				// shown even after clamping; a new preset's 0x0 becomes the first mode here.
				resolution_params res_param = (resolution_params)(cbResolution.Items[cbResolution.SelectedIndex]);

				selected_prs._resolution._res_width = res_param._res_width;
				selected_prs._resolution._res_height = res_param._res_height;
				cbQuality.SelectedIndex = selected_prs._quality;
				cbTextureFiltering.SelectedIndex = selected_prs._texture_filtering;
				// The preset keeps motion blur as a flag, and the combo's second entry stands for
				// true.
				cbMotionBlur.SelectedIndex = selected_prs._blur_level ? 1 : 0;
				// _ssaa is a number and is shown as checked for any non-zero value.
				chkSSAA.Checked = selected_prs._ssaa != 0;
				chkPhysX.Checked = selected_prs._physx;
				cbTesselation.SelectedIndex = selected_prs._tesselation;
				// With two scenes listed, a stored scene of 5 is rewritten to 1 in the preset
				// before being selected.
				if (cbScene.Items.Count <= selected_prs._scene)
				{
					selected_prs._scene = (ushort)(cbScene.Items.Count - 1);
				}
				cbScene.SelectedIndex = selected_prs._scene;
				// NumericUpDown throws ArgumentOutOfRangeException for values outside its 1 to 99
				// range, so _runs must stay within it.
				numRuns.Value = selected_prs._runs;
			}
		}

		/// <summary>
		/// Returns an SVG move-then-line fragment. en-US formatting keeps a dot as the decimal
		/// separator in any user locale, and the trailing space lets fragments be joined. Example:
		/// (400, 460, 400, 2720) gives "M 400 460 L 400 2720 ".
		/// </summary>
		private String create_svg_line(float start_x, float start_y, float end_x, float end_y)
		{
			CultureInfo locale = new CultureInfo("en-US");

			return "M " + Convert.ToString(start_x, locale) + " " + Convert.ToString(start_y, locale) +
				" L " + Convert.ToString(end_x, locale) + " " + Convert.ToString(end_y, locale) + " ";
		}

		/// <summary>
		/// Writes one run's graph to path.svg and its frame table to path.csv, with frame times in
		/// microseconds. The trace skips the first three and last three frames and plots fps
		/// against elapsed time, scaled so bench_time spans 3700 units and max_fps spans 2260. The
		/// shape is closed down to the baseline so the gradient fills beneath it, and the same path
		/// data is drawn again later as an outline. Runs with fewer than ten frames, or a run index
		/// past the end, get a header-only CSV and no trace.
		/// </summary>
		private unsafe void create_svg_and_csv(bench_params bp, benchmarks_results* br, String path, uint max_fps, float bench_time, uint run)
		{
			CultureInfo locale = new CultureInfo("en-US");
			XmlDocument svg_doc = new XmlDocument();
			svg_doc.AppendChild(svg_doc.CreateDocumentType("svg", null, null, ""));

			XmlElement svg_root = svg_doc.CreateElement("svg");
			svg_root.SetAttribute("viewBox", ("0 0 " + Convert.ToString(svg_image_width, locale) + " " + Convert.ToString(svg_image_height, locale)));
			svg_root.SetAttribute("version", "1.1");
			svg_root.SetAttribute("xmlns", "http://www.w3.org/2000/svg");
			svg_doc.AppendChild(svg_root);

			// Appended now so the gradient below can reach it as the root's last child.
			svg_doc.DocumentElement.AppendChild(svg_doc.CreateElement("defs"));

			// Vertical gradient from red at the bottom (y1 = 1) to green at the top, so the fill
			// near the baseline is red and high peaks are green.
			XmlElement gradient = svg_doc.CreateElement("linearGradient");
			gradient.SetAttribute("id", "GradientRedGreen");
			gradient.SetAttribute("x1", "0.0");
			gradient.SetAttribute("y1", "1.0");
			gradient.SetAttribute("x2", "0.0");
			gradient.SetAttribute("y2", "0.0");
			XmlElement gradient_start = svg_doc.CreateElement("stop");
			gradient_start.SetAttribute("offset", "0");
			gradient_start.SetAttribute("stop-color", "#DD0000");
			gradient_start.SetAttribute("stop-opacity", "0.9");
			gradient.AppendChild(gradient_start);
			XmlElement gradient_end = svg_doc.CreateElement("stop");
			gradient_end.SetAttribute("offset", "1");
			gradient_end.SetAttribute("stop-color", "#00DD00");
			gradient_end.SetAttribute("stop-opacity", "0.5");
			gradient.AppendChild(gradient_end);
			// LastChild is still the defs element, because nothing else has been appended to the
			// root since.
			svg_doc.DocumentElement.LastChild.AppendChild(gradient);

			XmlElement background = svg_doc.CreateElement("g");
			background.SetAttribute("stroke", "black");
			background.SetAttribute("stroke-width", "0");
			background.SetAttribute("fill", "#FFFFFF");
			background.SetAttribute("shape-rendering", "crispEdges");
			XmlElement background_rectangle = svg_doc.CreateElement("rect");
			background_rectangle.SetAttribute("id", "graphWhiteRectangleNode");
			background_rectangle.SetAttribute("x", "0");
			background_rectangle.SetAttribute("y", "0");
			background_rectangle.SetAttribute("width", Convert.ToString(svg_image_width, locale));
			background_rectangle.SetAttribute("height", Convert.ToString(svg_image_height, locale));
			background.AppendChild(background_rectangle);
			svg_doc.DocumentElement.AppendChild(background);

			XmlElement trace_fill_group = svg_doc.CreateElement("g");
			// The CSV is opened before the length check, so a run too short to plot still gets a
			// file holding only its header line.
			System.IO.StreamWriter w = new System.IO.StreamWriter(path + ".csv");
			w.Write("frame, fps, time\n");
			String svg_path = "";

			// Ten frames are required, so that dropping three at each end still leaves four points
			// to plot.
			if ((br->size() > run) && (br->at(run)->size() > 9)) // simply because m'nah we wanna 9 frames for stats
			{
				// Example: a 60 s run gives about 61.67 units per second, and with max_fps 120
				// each fps is about 18.83 units high.
				float pixels_per_second_x = (float)(svg_image_x_edge_distance / (double)bench_time);
				float pixels_per_fps_y = (float)(2260.0 / max_fps);

				trace_fill_group.SetAttribute("id", "traceFillGroupNode");
				trace_fill_group.SetAttribute("stroke", "#000080");
				trace_fill_group.SetAttribute("fill", "url(#GradientRedGreen)");
				trace_fill_group.SetAttribute("stroke-width", "1");
				XmlElement trace_fill_path = svg_doc.CreateElement("path");
				float elapsed_time = 0;

				// With 10 frames, i runs from 3 to 6; the three frames at each end are not plotted
				// or listed.
				for (uint i = 3; i < br->at(run)->size() - 3; ++i)
				{
					// Frame times are microseconds, so 16667 gives about 0.0167 s, or about 60
					// fps.
					double frame_time_secs = br->at(run)->at((int)i) / 1e6;
					float frame_fps = (float)(1.0f / frame_time_secs);
					// The first kept frame starts the path at time zero. elapsed_time advances
					// only from the second kept frame on, so each later point sits at the end of
					// its own frame.
					if (i == 3)
					{
						// Subtracting from the baseline y makes higher fps plot higher on the
						// canvas.
						svg_path = " M " + Convert.ToString(svg_image_x_zero, locale) + " " + 
							Convert.ToString(svg_image_height_zero - frame_fps * pixels_per_fps_y, locale) + " L ";
					}
					else
					{
						elapsed_time = (float)(elapsed_time + frame_time_secs);
						svg_path = svg_path + Convert.ToString(elapsed_time * pixels_per_second_x + svg_image_x_zero, locale) + 
							" " + Convert.ToString(svg_image_height_zero - frame_fps * pixels_per_fps_y, locale) + " ";
					}
					// CSV rows are numbered from zero at the first kept frame, and the time column
					// is the same elapsed seconds that sets the x position.
					w.Write(Convert.ToString((int)(i - 3u), locale) + ", " + Convert.ToString(frame_fps, locale) + ", " + Convert.ToString(elapsed_time, locale) + "\n");
				}
				// Runs from the right end of the time axis back to the origin on the baseline, and
				// z closes the shape into the area between the curve and zero fps.
				svg_path = svg_path + Convert.ToString((svg_image_x_zero + svg_image_x_edge_distance), locale) + " " + Convert.ToString(svg_image_height_zero, locale) + " " +
					Convert.ToString(svg_image_x_zero, locale) + " " + Convert.ToString(svg_image_height_zero, locale) + " z ";

				trace_fill_path.SetAttribute("d", svg_path);
				trace_fill_path.SetAttribute("fill", "url(#GradientRedGreen)");
				trace_fill_group.AppendChild(trace_fill_path);
			}
			// Closing here releases the CSV file before the rest of the SVG is built.
			w.Flush();
			w.Close();
			
			// Runs longer than 99 s use smaller tick labels, because more five-second ticks share
			// the axis.
			byte text_size = 80;
			if (bench_time > 99) text_size = 50;
			// One tick every five seconds; a 60 s run has 3700 / 12, about 308 units between
			// ticks.
			float time_svg_line_distance = (float)(svg_image_x_edge_distance / (bench_time / 5.0));
			float x_set_distance = svg_image_x_zero;
			String x_grid_path_data = "";
			String x_pins_path_data = "";
			
			XmlElement x_axis_numbers_group = svg_doc.CreateElement("g");
			x_axis_numbers_group.SetAttribute("id", "xAxisNumbersGroupNode");
			x_axis_numbers_group.SetAttribute("font-family",  "Times New Roman");
			x_axis_numbers_group.SetAttribute("font-size", Convert.ToString(text_size, locale));
			x_axis_numbers_group.SetAttribute("text-anchor", "middle");
			uint time_number = 0;
			// Ticks start at the origin and continue until x reaches 4100, the end of the time
			// axis, with labels counting 0, 5, 10 and so on.
			while (x_set_distance < (4100))
			{
				XmlElement x_numbers = svg_doc.CreateElement("text");
				x_numbers.SetAttribute("x",  Convert.ToString(x_set_distance, locale));
				x_numbers.SetAttribute("y",  Convert.ToString(2853, locale));
				x_numbers.AppendChild(svg_doc.CreateTextNode(Convert.ToString(time_number, locale)));
				x_axis_numbers_group.AppendChild(x_numbers);
				// Grid lines reach from the top of the plot at y = 460 down to the baseline, and
				// pins are 50-unit marks just below it.
				x_grid_path_data = x_grid_path_data + create_svg_line(x_set_distance, 460, x_set_distance, svg_image_height_zero);
				x_pins_path_data = x_pins_path_data + create_svg_line(x_set_distance, 2770, x_set_distance, svg_image_height_zero);
				x_set_distance = x_set_distance + time_svg_line_distance;
				time_number = time_number + 5;
			}
			XmlElement grid_path_x = svg_doc.CreateElement("path");
			grid_path_x.SetAttribute("id", "xGridLinesPathNode");
			grid_path_x.SetAttribute("fill", "none");
			grid_path_x.SetAttribute("stroke", "#C0C0FF");
			grid_path_x.SetAttribute("stroke-width", "5");
			grid_path_x.SetAttribute("d", x_grid_path_data);
			svg_doc.DocumentElement.AppendChild(grid_path_x);
			XmlElement x_pin_path = svg_doc.CreateElement("path");
			x_pin_path.SetAttribute("id", "xAxisPinsPathNode");
			x_pin_path.SetAttribute("fill", "none");
			x_pin_path.SetAttribute("stroke", "#000000");
			x_pin_path.SetAttribute("stroke-width", "7");
			x_pin_path.SetAttribute("d", x_pins_path_data);
			svg_doc.DocumentElement.AppendChild(x_pin_path);
			svg_doc.DocumentElement.AppendChild(x_axis_numbers_group);

			// The step is negative because fps ticks move up the canvas, one every 10 fps; with
			// max_fps 120 it is -2260 / 12, about -188 units.
			float fps_svg_line_distance = (float)(-2260.0 / (max_fps / 10.0));
			float y_set_distance = svg_image_height_zero;
			String y_grid_path_data = "";
			String y_pins_path_data = "";
			
			XmlElement y_axis_numbers_group = svg_doc.CreateElement("g");
			y_axis_numbers_group.SetAttribute("id", "yAxisNumbersGroupNode");
			y_axis_numbers_group.SetAttribute("font-family", "Times New Roman");
			y_axis_numbers_group.SetAttribute("font-size", "80");
			y_axis_numbers_group.SetAttribute("text-anchor", "end");
			uint fps_number = 0;
			// Adds a tick every 10 fps, starting at the baseline, while y stays below the top of
			// the plot at 460.
			while (y_set_distance > (460))
			{
				XmlElement y_numbers = svg_doc.CreateElement("text");
				y_numbers.SetAttribute("x", Convert.ToString(335, locale));
				// Each label is placed 15 units below its tick line and right-aligned at x = 335,
				// left of the pins.
				y_numbers.SetAttribute("y", Convert.ToString(y_set_distance + 15, locale));
				y_numbers.AppendChild(svg_doc.CreateTextNode(Convert.ToString(fps_number, locale)));
				y_axis_numbers_group.AppendChild(y_numbers);
				y_grid_path_data = y_grid_path_data + create_svg_line((svg_image_x_zero), y_set_distance, (svg_image_x_zero + svg_image_x_edge_distance), y_set_distance);
				// Pins stick out 50 units to the left of the fps axis.
				y_pins_path_data = y_pins_path_data + create_svg_line((svg_image_x_zero), y_set_distance, (svg_image_x_zero - 50), y_set_distance);
				y_set_distance = y_set_distance + fps_svg_line_distance;
				fps_number = fps_number + 10;
			}
			XmlElement grid_path_y = svg_doc.CreateElement("path");
			grid_path_y.SetAttribute("id", "yGridLinesPathNode");
			grid_path_y.SetAttribute("fill", "none");
			grid_path_y.SetAttribute("stroke", "#C0C0FF");
			grid_path_y.SetAttribute("stroke-width", "5");
			grid_path_y.SetAttribute("d", y_grid_path_data);
			svg_doc.DocumentElement.AppendChild(grid_path_y);

			XmlElement y_pin_path = svg_doc.CreateElement("path");
			y_pin_path.SetAttribute("id", "yAxisPinsPathNode");
			y_pin_path.SetAttribute("fill", "none");
			y_pin_path.SetAttribute("stroke", "#000000");
			y_pin_path.SetAttribute("stroke-width", "7");
			y_pin_path.SetAttribute("d", y_pins_path_data);
			svg_doc.DocumentElement.AppendChild(y_pin_path);
			svg_doc.DocumentElement.AppendChild(y_axis_numbers_group);

			// Each group carries the shared font settings, and the text inside it sets only its
			// position and content.
			XmlElement title_shadow_group = svg_doc.CreateElement("g");
			title_shadow_group.SetAttribute("fill", "#000080");
			title_shadow_group.SetAttribute("font-family", "Arial");
			title_shadow_group.SetAttribute("font-weight", "bold");
			title_shadow_group.SetAttribute("font-size", "120");
			title_shadow_group.SetAttribute("text-anchor", "middle");

			XmlElement title = svg_doc.CreateElement("text");
			title.SetAttribute("id", "titleTextNode");
			title.SetAttribute("x", "2160");
			title.SetAttribute("y", "256");
			title.SetAttribute("text-decoration", "underline");
			// The title shows the zero-based run index, while the file name and the HTML row use
			// run + 1.
			title.AppendChild(svg_doc.CreateTextNode("METRO REDUX FRAMERATE (" + bp._name + ", Run " + Convert.ToString(run, locale) + ")"));
			title_shadow_group.AppendChild(title);
			svg_doc.DocumentElement.AppendChild(title_shadow_group);

			XmlElement x_axis_distance_shadow_group = svg_doc.CreateElement("g");
			x_axis_distance_shadow_group.SetAttribute("fill", "#000080");
			x_axis_distance_shadow_group.SetAttribute("font-family", "Arial");
			x_axis_distance_shadow_group.SetAttribute("font-weight", "bold");
			x_axis_distance_shadow_group.SetAttribute("font-size", "100");
			x_axis_distance_shadow_group.SetAttribute("text-anchor", "middle");

			XmlElement x_axis_distance = svg_doc.CreateElement("text");
			x_axis_distance.SetAttribute("id", "xAxisLabelTextNode");
			x_axis_distance.SetAttribute("x", "2160");
			x_axis_distance.SetAttribute("y", "2993");
			x_axis_distance.SetAttribute("text-decoration", "underline");
			x_axis_distance.AppendChild(svg_doc.CreateTextNode("Time (sec)"));
			x_axis_distance_shadow_group.AppendChild(x_axis_distance);
			svg_doc.DocumentElement.AppendChild(x_axis_distance_shadow_group);

			XmlElement y_axis_fps_shadow_group = svg_doc.CreateElement("g");
			y_axis_fps_shadow_group.SetAttribute("fill", "#000080");
			y_axis_fps_shadow_group.SetAttribute("font-family", "Arial");
			y_axis_fps_shadow_group.SetAttribute("font-weight", "bold");
			y_axis_fps_shadow_group.SetAttribute("font-size", "100");
			y_axis_fps_shadow_group.SetAttribute("text-anchor", "middle");

			XmlElement y_axis_fps = svg_doc.CreateElement("text");
			y_axis_fps.SetAttribute("id", "yAxisLabelTextNode");
			y_axis_fps.SetAttribute("x", "175");
			y_axis_fps.SetAttribute("y", "1620");
			y_axis_fps.SetAttribute("text-decoration", "underline");
			// Rotates the label about its own anchor point, so it reads upward along the fps axis.
			y_axis_fps.SetAttribute("transform", "rotate(-90,175,1620)");
			y_axis_fps.AppendChild(svg_doc.CreateTextNode("FPS"));
			y_axis_fps_shadow_group.AppendChild(y_axis_fps);
			svg_doc.DocumentElement.AppendChild(y_axis_fps_shadow_group);

			// Appended after the grid and labels, so the filled area paints over them, because
			// later SVG elements are drawn on top.
			svg_doc.DocumentElement.AppendChild(trace_fill_group);

			XmlElement trace_group = svg_doc.CreateElement("g");
			trace_group.SetAttribute("id", "traceGroupNode");
			trace_group.SetAttribute("stroke", "#000000");
			trace_group.SetAttribute("stroke-width", "3");
			trace_group.SetAttribute("stroke-linejoin", "round");
			trace_group.SetAttribute("stroke-linecap", "round");
			trace_group.SetAttribute("fill", "none");
			XmlElement trace_path = svg_doc.CreateElement("path");
			// Reuses the fill's path data as an unfilled outline. When the run was too short,
			// svg_path is empty and neither path draws anything.
			trace_path.SetAttribute("d", svg_path);
			trace_path.SetAttribute("stroke", "#000000");
			trace_group.AppendChild(trace_path);
			svg_doc.DocumentElement.AppendChild(trace_group);

			XmlElement legend_group = svg_doc.CreateElement("g");
			legend_group.SetAttribute("id", "legendGroupNode");
			legend_group.SetAttribute("fill", "#000000");
			legend_group.SetAttribute("font-family", "Arial");
			legend_group.SetAttribute("font-weight", "bold");
			legend_group.SetAttribute("font-size", "100");
			legend_group.SetAttribute("text-anchor", "left");
			legend_group.SetAttribute("stroke-width", "40");
			svg_doc.DocumentElement.AppendChild(legend_group);
			
			XmlElement axes_path = svg_doc.CreateElement("path");
			axes_path.SetAttribute("shape-rendering", "crispEdges");
			axes_path.SetAttribute("fill", "none");
			axes_path.SetAttribute("stroke", "#000000");
			axes_path.SetAttribute("stroke-width", "12");
			// The axes overshoot both ends by 55 units and are appended last, so they sit on top
			// of the trace.
			axes_path.SetAttribute("d", create_svg_line(svg_image_x_zero, 460 - 55, svg_image_x_zero, svg_image_height_zero + 55)
				 + create_svg_line(svg_image_x_zero - 55, svg_image_height_zero, svg_image_x_zero + svg_image_x_edge_distance + 55, svg_image_height_zero));
			svg_doc.DocumentElement.AppendChild(axes_path);

			// XmlDocument.Save overwrites any existing file with the same name.
			svg_doc.Save(path + ".svg");
		}

		/// <summary>
		/// Returns the doctype, the opening html tag and the head. The body background is
		/// report_background.jpg, resolved relative to the HTML file, which run_benchmark_list
		/// copies into the same folder. The caller adds the closing html tag.
		/// </summary>
		private String create_html_header()
		{
			return ("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">") +
							 "<html xmlns=\"http://www.w3.org/1999/xhtml\">" +
							 "<head>" +
							 "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />" +
							 "<title>Metro Redux Benchmark Results</title>" +
							 "<style type=\"text/css\">" +
							 "body {" +
							 "font: 100% Verdana, Arial, Helvetica, sans-serif; " +
							 "background: url(report_background.jpg) #000000 no-repeat center top; " +
							 "margin: 0; " +
							 "padding: 0; " +
							 "text-align: center; " +
							 "color: #FFF; " +
							 "}" +
							 ".centeredcolumn #container {" +
							 "width: 1004px; " +
							 "margin: 0 auto; " +
							 "padding-top: 140px; " +
							 "text-align: left; " +
							 "}" +
							 ".centeredcolumn #content {" +
							 "padding-top: 10px; " +
							 "padding-right: 100px; " +
							 "padding-bottom: 0; " +
							 "padding-left: 20px; " +
							 "}" +
							 "table.sample {" +
							 "border-width: 0px; " +
							 "border-spacing:; " +
							 "border-style: none; " +
							 "border-color: black; " +
							 "border-collapse: collapse; " +
							 "background-color: black; " +
							 "margin-left:auto; margin-right:auto; text-align:center; " +
							 "}" +
							 "table.sample th {" +
							 "border-width: 2px; " +
							 "padding: 7px; " +
							 "border-style: solid; " +
							 "border-color: black; " +
							 "background-color: white; " +
							 "-moz-border-radius:; " +
							 "}" +
							 "table.sample td {" +
							 "border-width: 2px; " +
							 "padding: 7px; " +
							 "border-style: solid; " +
							 "border-color: black; " +
							 "background-color: white; " +
							 "-moz-border-radius:; " +
							 "text-align:left; " +
							 "}" +
							 "</style>" +
							 "</head>";
		}

		/// <summary>
		/// Builds the body and a first table row describing the preset, turning stored indices into
		/// the combo boxes' display text, then appends one row per run from create_html_run_report.
		/// DirectX and resolution indices past their lists show the last entry, as
		/// update_selected_preset does. Quality, texture filtering, tessellation and motion blur
		/// indices are used directly and must lie within their lists.
		/// </summary>
		private unsafe string create_html_preset_report(bench_params bp, benchmarks_results* br, string dir)
		{
			String use_advanced_physx, use_tesselation, use_ssaa, dx_api, resolution;
			uint resolution_index = bp._resolution._res_index;
			if (bp._ssaa != 0)
				use_ssaa = "ON; ";
			else
				use_ssaa = "OFF; ";
			// Tessellation is reported only for a DirectX index above zero, which is the DirectX
			// 11 entry.
			if (bp._dx_api > 0)
				use_tesselation = cbTesselation.Items[bp._tesselation].ToString() + "; ";
			else
				use_tesselation = "Not supported; ";
			if (bp._physx)
				use_advanced_physx = "Enabled; ";
			else
				use_advanced_physx = "Disabled; ";
			ushort dx_api_index = bp._dx_api;
			if (cbDirectX.Items.Count > dx_api_index)
				dx_api = cbDirectX.Items[dx_api_index].ToString();
			else
				dx_api = cbDirectX.Items[cbDirectX.Items.Count - 1].ToString();
			if (cbResolution.Items.Count > resolution_index)
				resolution = cbResolution.Items[(int)resolution_index].ToString();
			else
				resolution = cbResolution.Items[cbResolution.Items.Count - 1].ToString();
			// The local time of report generation, formatted with the current culture.
			DateTime current_time = DateTime.Now;
			return "<body class=\"centeredcolumn\">" +
							 "<div id=\"container\">" +
							 "<div id=\"content\">" +
							 "<table class=\"sample\">" +
							 "<tr style=\"color: White;\">" +
							 "<td style=\"width: 100%; background-color: #121212;\" id=\"benchmarkRunTableTitle\" colspan=\"2\" rowspan=\"1\"><big>METRO REDUX BENCHMARK RESULTS</big><br /><big>" +
							 current_time.ToString() + "</big><br /><big>" + bp._name + "</big><br />" +
							 "<small>" +
							 "<hr style=\"width: 100%; height: 2px;\" />" +
							 "<span style=\"font-style: italic;\" id=\"benchmarkRunTableSettings\">" + "<span style=\"font-weight: bold; font-style: italic;\">Options: </span>" +
							 "Resolution: " + resolution + "; " +
							 "DirectX: " + dx_api + "; " +
							 "Quality: " + cbQuality.Items[bp._quality].ToString() + "; " +
							 "Texture filtering: " + cbTextureFiltering.Items[bp._texture_filtering].ToString() + "; " +
							 "Advanced PhysX: " + use_advanced_physx +
							 "Tesselation: " + use_tesselation +
							 "Motion Blur: " + cbMotionBlur.Items[(bp._blur_level) ? 1 : 0].ToString() + "; " +
							 "SSAA: " + use_ssaa + "</span>" +
							 "</small>" +
							 "</td>" +
							 "</tr>" +
							 create_html_run_report(bp, br, dir);
		}

		/// <summary>
		/// Converts a frame count and a time in microseconds to frames per second; 600 frames over
		/// 10,000,000 µs give 60, and (1, 16667) gives about 60.
		/// </summary>
		private float fps_float(uint frames, uint time)
		{
			return (float)(frames / ((float)time / 1e6));
		}

		#endregion

		/// <summary>
		/// Creates and lays out every control, loads images and the icon from the form's resources,
		/// and wires the event handlers. The DirectX, resolution and scene lists are left empty
		/// here; benchmark_window_Load fills them.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(benchmark_window));
			this.btnClose = new System.Windows.Forms.Button();
			this.btnRunAll = new System.Windows.Forms.Button();
			this.grpPresets = new System.Windows.Forms.GroupBox();
			this.chkSaveOnExit = new System.Windows.Forms.CheckBox();
			this.chkLoadLast = new System.Windows.Forms.CheckBox();
			this.btnDeletePreset = new System.Windows.Forms.Button();
			this.btnClonePreset = new System.Windows.Forms.Button();
			this.btnSavePreset = new System.Windows.Forms.Button();
			this.btnOpenPreset = new System.Windows.Forms.Button();
			this.btnNewPreset = new System.Windows.Forms.Button();
			this.lbPresets = new System.Windows.Forms.ListBox();
			this.pbReportBackground = new System.Windows.Forms.PictureBox();
			this.grpParams = new System.Windows.Forms.GroupBox();
			this.grpPhysX = new System.Windows.Forms.GroupBox();
			this.chkPhysX = new System.Windows.Forms.CheckBox();
			this.grpAdditional = new System.Windows.Forms.GroupBox();
			this.numRuns = new System.Windows.Forms.NumericUpDown();
			this.cbScene = new System.Windows.Forms.ComboBox();
			this.lblRuns = new System.Windows.Forms.Label();
			this.lblScene = new System.Windows.Forms.Label();
			this.grpDirectX11 = new System.Windows.Forms.GroupBox();
			this.cbTesselation = new System.Windows.Forms.ComboBox();
			this.lblTesselation = new System.Windows.Forms.Label();
			this.grpGeneral = new System.Windows.Forms.GroupBox();
			this.chkSSAA = new System.Windows.Forms.CheckBox();
			this.cbMotionBlur = new System.Windows.Forms.ComboBox();
			this.lblMotionBlur = new System.Windows.Forms.Label();
			this.lblResolution = new System.Windows.Forms.Label();
			this.cbQuality = new System.Windows.Forms.ComboBox();
			this.lblQuality = new System.Windows.Forms.Label();
			this.cbResolution = new System.Windows.Forms.ComboBox();
			this.cbTextureFiltering = new System.Windows.Forms.ComboBox();
			this.lblTextureFiltering = new System.Windows.Forms.Label();
			this.cbDirectX = new System.Windows.Forms.ComboBox();
			this.lblDirectX = new System.Windows.Forms.Label();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.pbBenchLogo = new System.Windows.Forms.PictureBox();
			this.ttButtons = new System.Windows.Forms.ToolTip(this.components);
			this.btnRunSelected = new System.Windows.Forms.Button();
			this.grpPresets.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbReportBackground)).BeginInit();
			this.grpParams.SuspendLayout();
			this.grpPhysX.SuspendLayout();
			this.grpAdditional.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numRuns)).BeginInit();
			this.grpDirectX11.SuspendLayout();
			this.grpGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbBenchLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(545, 449);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(92, 29);
			this.btnClose.TabIndex = 6;
			this.btnClose.Text = "关闭";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// btnRunAll
			// 
			this.btnRunAll.Location = new System.Drawing.Point(349, 450);
			this.btnRunAll.Name = "btnRunAll";
			this.btnRunAll.Size = new System.Drawing.Size(92, 29);
			this.btnRunAll.TabIndex = 5;
			this.btnRunAll.Text = "运行所有";
			this.btnRunAll.UseVisualStyleBackColor = true;
			this.btnRunAll.Click += new System.EventHandler(this.btnRunAll_Click);
			// 
			// grpPresets
			// 
			this.grpPresets.Controls.Add(this.chkSaveOnExit);
			this.grpPresets.Controls.Add(this.chkLoadLast);
			this.grpPresets.Controls.Add(this.btnDeletePreset);
			this.grpPresets.Controls.Add(this.btnClonePreset);
			this.grpPresets.Controls.Add(this.btnSavePreset);
			this.grpPresets.Controls.Add(this.btnOpenPreset);
			this.grpPresets.Controls.Add(this.btnNewPreset);
			this.grpPresets.Controls.Add(this.lbPresets);
			this.grpPresets.Location = new System.Drawing.Point(130, 12);
			this.grpPresets.Name = "grpPresets";
			this.grpPresets.Size = new System.Drawing.Size(263, 432);
			this.grpPresets.TabIndex = 0;
			this.grpPresets.TabStop = false;
			this.grpPresets.Text = "预设";
			// 
			// chkSaveOnExit
			// 
			this.chkSaveOnExit.AutoSize = true;
			this.chkSaveOnExit.Location = new System.Drawing.Point(6, 410);
			this.chkSaveOnExit.Name = "chkSaveOnExit";
			this.chkSaveOnExit.Size = new System.Drawing.Size(225, 17);
			this.chkSaveOnExit.TabIndex = 7;
			this.chkSaveOnExit.Text = "自动保存预设更改并退出";
			this.chkSaveOnExit.UseVisualStyleBackColor = true;
			this.chkSaveOnExit.CheckedChanged += new System.EventHandler(this.chkSaveOnExit_CheckedChanged);
			// 
			// chkLoadLast
			// 
			this.chkLoadLast.AutoSize = true;
			this.chkLoadLast.Location = new System.Drawing.Point(6, 393);
			this.chkLoadLast.Name = "chkLoadLast";
			this.chkLoadLast.Size = new System.Drawing.Size(144, 17);
			this.chkLoadLast.TabIndex = 6;
			this.chkLoadLast.Text = "加载上一次使用的预设";
			this.chkLoadLast.UseVisualStyleBackColor = true;
			this.chkLoadLast.CheckedChanged += new System.EventHandler(this.chkLoadLast_CheckedChanged);
			// 
			// btnDeletePreset
			// 
			this.btnDeletePreset.Image = ((System.Drawing.Image)(resources.GetObject("btnDeletePreset.Image")));
			this.btnDeletePreset.Location = new System.Drawing.Point(223, 171);
			this.btnDeletePreset.Name = "btnDeletePreset";
			this.btnDeletePreset.Size = new System.Drawing.Size(32, 32);
			this.btnDeletePreset.TabIndex = 5;
			this.ttButtons.SetToolTip(this.btnDeletePreset, "Delete selected preset");
			this.btnDeletePreset.UseVisualStyleBackColor = true;
			this.btnDeletePreset.Click += new System.EventHandler(this.btnDeletePreset_Click);
			// 
			// btnClonePreset
			// 
			this.btnClonePreset.Image = ((System.Drawing.Image)(resources.GetObject("btnClonePreset.Image")));
			this.btnClonePreset.Location = new System.Drawing.Point(223, 133);
			this.btnClonePreset.Name = "btnClonePreset";
			this.btnClonePreset.Size = new System.Drawing.Size(32, 32);
			this.btnClonePreset.TabIndex = 4;
			this.ttButtons.SetToolTip(this.btnClonePreset, "复制所选预设");
			this.btnClonePreset.UseVisualStyleBackColor = true;
			this.btnClonePreset.Click += new System.EventHandler(this.btnClonePreset_Click);
			// 
			// btnSavePreset
			// 
			this.btnSavePreset.Image = ((System.Drawing.Image)(resources.GetObject("btnSavePreset.Image")));
			this.btnSavePreset.Location = new System.Drawing.Point(223, 95);
			this.btnSavePreset.Name = "btnSavePreset";
			this.btnSavePreset.Size = new System.Drawing.Size(32, 32);
			this.btnSavePreset.TabIndex = 3;
			this.ttButtons.SetToolTip(this.btnSavePreset, "保存所选预设");
			this.btnSavePreset.UseVisualStyleBackColor = true;
			this.btnSavePreset.Click += new System.EventHandler(this.btnSavePreset_Click);
			// 
			// btnOpenPreset
			// 
			this.btnOpenPreset.Image = ((System.Drawing.Image)(resources.GetObject("btnOpenPreset.Image")));
			this.btnOpenPreset.Location = new System.Drawing.Point(223, 57);
			this.btnOpenPreset.Name = "btnOpenPreset";
			this.btnOpenPreset.Size = new System.Drawing.Size(32, 32);
			this.btnOpenPreset.TabIndex = 2;
			this.ttButtons.SetToolTip(this.btnOpenPreset, "打开已保存预设");
			this.btnOpenPreset.UseVisualStyleBackColor = true;
			this.btnOpenPreset.Click += new System.EventHandler(this.btnOpenPreset_Click);
			// 
			// btnNewPreset
			// 
			this.btnNewPreset.Image = ((System.Drawing.Image)(resources.GetObject("btnNewPreset.Image")));
			this.btnNewPreset.Location = new System.Drawing.Point(223, 19);
			this.btnNewPreset.Name = "btnNewPreset";
			this.btnNewPreset.Size = new System.Drawing.Size(32, 32);
			this.btnNewPreset.TabIndex = 1;
			this.ttButtons.SetToolTip(this.btnNewPreset, "创建新的预设");
			this.btnNewPreset.UseVisualStyleBackColor = true;
			this.btnNewPreset.Click += new System.EventHandler(this.btnNewPreset_Click);
			// 
			// lbPresets
			// 
			this.lbPresets.FormattingEnabled = true;
			this.lbPresets.Location = new System.Drawing.Point(6, 19);
			this.lbPresets.Name = "lbPresets";
			this.lbPresets.Size = new System.Drawing.Size(211, 368);
			this.lbPresets.TabIndex = 0;
			this.lbPresets.SelectedIndexChanged += new System.EventHandler(this.lbPresets_SelectedIndexChanged);
			// 
			// pbReportBackground
			// 
			this.pbReportBackground.Image = ((System.Drawing.Image)(resources.GetObject("pbReportBackground.Image")));
			this.pbReportBackground.InitialImage = ((System.Drawing.Image)(resources.GetObject("pbReportBackground.InitialImage")));
			this.pbReportBackground.Location = new System.Drawing.Point(12, 469);
			this.pbReportBackground.Name = "pbReportBackground";
			this.pbReportBackground.Size = new System.Drawing.Size(9, 9);
			this.pbReportBackground.TabIndex = 8;
			this.pbReportBackground.TabStop = false;
			this.pbReportBackground.Visible = false;
			// 
			// grpParams
			// 
			this.grpParams.Controls.Add(this.grpPhysX);
			this.grpParams.Controls.Add(this.grpAdditional);
			this.grpParams.Controls.Add(this.grpDirectX11);
			this.grpParams.Controls.Add(this.grpGeneral);
			this.grpParams.Location = new System.Drawing.Point(399, 12);
			this.grpParams.Name = "grpParams";
			this.grpParams.Size = new System.Drawing.Size(237, 431);
			this.grpParams.TabIndex = 1;
			this.grpParams.TabStop = false;
			this.grpParams.Text = "选项";
			// 
			// grpPhysX
			// 
			this.grpPhysX.Controls.Add(this.chkPhysX);
			this.grpPhysX.Location = new System.Drawing.Point(6, 264);
			this.grpPhysX.Name = "grpPhysX";
			this.grpPhysX.Size = new System.Drawing.Size(225, 49);
			this.grpPhysX.TabIndex = 6;
			this.grpPhysX.TabStop = false;
			this.grpPhysX.Text = "NVidia PhysX";
			// 
			// chkPhysX
			// 
			this.chkPhysX.AutoSize = true;
			this.chkPhysX.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.chkPhysX.Location = new System.Drawing.Point(8, 19);
			this.chkPhysX.Name = "chkPhysX";
			this.chkPhysX.Size = new System.Drawing.Size(108, 17);
			this.chkPhysX.TabIndex = 17;
			this.chkPhysX.Text = "高级PhysX";
			this.chkPhysX.UseVisualStyleBackColor = true;
			this.chkPhysX.CheckedChanged += new System.EventHandler(this.chkPhysX_CheckedChanged);
			// 
			// grpAdditional
			// 
			this.grpAdditional.Controls.Add(this.numRuns);
			this.grpAdditional.Controls.Add(this.cbScene);
			this.grpAdditional.Controls.Add(this.lblRuns);
			this.grpAdditional.Controls.Add(this.lblScene);
			this.grpAdditional.Location = new System.Drawing.Point(6, 319);
			this.grpAdditional.Name = "grpAdditional";
			this.grpAdditional.Size = new System.Drawing.Size(225, 106);
			this.grpAdditional.TabIndex = 5;
			this.grpAdditional.TabStop = false;
			this.grpAdditional.Text = "附加";
			// 
			// numRuns
			// 
			this.numRuns.Location = new System.Drawing.Point(93, 49);
			this.numRuns.Maximum = new decimal(new int[] { 99, 0, 0, 0 });
			this.numRuns.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.numRuns.Name = "numRuns";
			this.numRuns.Size = new System.Drawing.Size(37, 20);
			this.numRuns.TabIndex = 2;
			this.numRuns.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numRuns.Value = new decimal(new int[] { 3, 0, 0, 0 });
			this.numRuns.ValueChanged += new System.EventHandler(this.numRuns_ValueChanged);
			// 
			// cbScene
			// 
			this.cbScene.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbScene.Location = new System.Drawing.Point(93, 19);
			this.cbScene.Name = "cbScene";
			this.cbScene.Size = new System.Drawing.Size(126, 21);
			this.cbScene.TabIndex = 1;
			this.cbScene.SelectedIndexChanged += new System.EventHandler(this.cbScene_SelectedIndexChanged);
			// 
			// lblRuns
			// 
			this.lblRuns.AutoSize = true;
			this.lblRuns.Location = new System.Drawing.Point(8, 52);
			this.lblRuns.Name = "lblRuns";
			this.lblRuns.Size = new System.Drawing.Size(62, 13);
			this.lblRuns.TabIndex = 0;
			this.lblRuns.Text = "运行 (1-99)";
			// 
			// lblScene
			// 
			this.lblScene.AutoSize = true;
			this.lblScene.Location = new System.Drawing.Point(8, 22);
			this.lblScene.Name = "lblScene";
			this.lblScene.Size = new System.Drawing.Size(38, 13);
			this.lblScene.TabIndex = 0;
			this.lblScene.Text = "场面";
			// 
			// grpDirectX11
			// 
			this.grpDirectX11.Controls.Add(this.cbTesselation);
			this.grpDirectX11.Controls.Add(this.lblTesselation);
			this.grpDirectX11.Location = new System.Drawing.Point(6, 209);
			this.grpDirectX11.Name = "grpDirectX11";
			this.grpDirectX11.Size = new System.Drawing.Size(225, 49);
			this.grpDirectX11.TabIndex = 3;
			this.grpDirectX11.TabStop = false;
			this.grpDirectX11.Text = "DirectX 11";
			// 
			// cbTesselation
			// 
			this.cbTesselation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbTesselation.FormattingEnabled = true;
			this.cbTesselation.Items.AddRange(new object[] {
			"关闭",
			"普通",
			"很高",
			"极限"});
			this.cbTesselation.Location = new System.Drawing.Point(93, 19);
			this.cbTesselation.Name = "cbTesselation";
			this.cbTesselation.Size = new System.Drawing.Size(126, 21);
			this.cbTesselation.TabIndex = 21;
			this.cbTesselation.SelectedIndexChanged += new System.EventHandler(this.cbTesselation_SelectedIndexChanged);
			// 
			// lblTesselation
			// 
			this.lblTesselation.AutoSize = true;
			this.lblTesselation.Location = new System.Drawing.Point(8, 22);
			this.lblTesselation.Name = "lblTesselation";
			this.lblTesselation.Size = new System.Drawing.Size(61, 13);
			this.lblTesselation.TabIndex = 22;
			this.lblTesselation.Text = "曲面细分";
			// 
			// grpGeneral
			// 
			this.grpGeneral.Controls.Add(this.chkSSAA);
			this.grpGeneral.Controls.Add(this.cbMotionBlur);
			this.grpGeneral.Controls.Add(this.lblMotionBlur);
			this.grpGeneral.Controls.Add(this.lblResolution);
			this.grpGeneral.Controls.Add(this.cbQuality);
			this.grpGeneral.Controls.Add(this.lblQuality);
			this.grpGeneral.Controls.Add(this.cbResolution);
			this.grpGeneral.Controls.Add(this.cbTextureFiltering);
			this.grpGeneral.Controls.Add(this.lblTextureFiltering);
			this.grpGeneral.Controls.Add(this.cbDirectX);
			this.grpGeneral.Controls.Add(this.lblDirectX);
			this.grpGeneral.Location = new System.Drawing.Point(6, 19);
			this.grpGeneral.Name = "grpGeneral";
			this.grpGeneral.Size = new System.Drawing.Size(225, 184);
			this.grpGeneral.TabIndex = 2;
			this.grpGeneral.TabStop = false;
			this.grpGeneral.Text = "常规";
			// 
			// chkSSAA
			// 
			this.chkSSAA.AutoSize = true;
			this.chkSSAA.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.chkSSAA.Location = new System.Drawing.Point(8, 156);
			this.chkSSAA.Name = "chkSSAA";
			this.chkSSAA.Size = new System.Drawing.Size(54, 17);
			this.chkSSAA.TabIndex = 21;
			this.chkSSAA.Text = "SSAA";
			this.chkSSAA.UseVisualStyleBackColor = true;
			this.chkSSAA.CheckedChanged += new System.EventHandler(this.chkSSAA_CheckedChanged);
			// 
			// cbMotionBlur
			// 
			this.cbMotionBlur.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbMotionBlur.FormattingEnabled = true;
			this.cbMotionBlur.Items.AddRange(new object[] {
			"最低",
			"普通"});
			this.cbMotionBlur.Location = new System.Drawing.Point(93, 126);
			this.cbMotionBlur.Name = "cbMotionBlur";
			this.cbMotionBlur.Size = new System.Drawing.Size(126, 21);
			this.cbMotionBlur.TabIndex = 19;
			this.cbMotionBlur.SelectedIndexChanged += new System.EventHandler(this.cbMotionBlur_SelectedIndexChanged);
			// 
			// lblMotionBlur
			// 
			this.lblMotionBlur.AutoSize = true;
			this.lblMotionBlur.Location = new System.Drawing.Point(8, 129);
			this.lblMotionBlur.Name = "lblMotionBlur";
			this.lblMotionBlur.Size = new System.Drawing.Size(59, 13);
			this.lblMotionBlur.TabIndex = 20;
			this.lblMotionBlur.Text = "动态模糊";
			// 
			// lblResolution
			// 
			this.lblResolution.AutoSize = true;
			this.lblResolution.Location = new System.Drawing.Point(8, 48);
			this.lblResolution.Name = "lblResolution";
			this.lblResolution.Size = new System.Drawing.Size(57, 13);
			this.lblResolution.TabIndex = 16;
			this.lblResolution.Text = "分辨率";
			// 
			// cbQuality
			// 
			this.cbQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbQuality.FormattingEnabled = true;
			this.cbQuality.Items.AddRange(new object[] {
			"最低",
			"中等",
			"很高",
			"极限"});
			this.cbQuality.Location = new System.Drawing.Point(93, 72);
			this.cbQuality.Name = "cbQuality";
			this.cbQuality.Size = new System.Drawing.Size(126, 21);
			this.cbQuality.TabIndex = 2;
			this.cbQuality.SelectedIndexChanged += new System.EventHandler(this.cbQuality_SelectedIndexChanged);
			// 
			// lblQuality
			// 
			this.lblQuality.AutoSize = true;
			this.lblQuality.Location = new System.Drawing.Point(8, 75);
			this.lblQuality.Name = "lblQuality";
			this.lblQuality.Size = new System.Drawing.Size(39, 13);
			this.lblQuality.TabIndex = 13;
			this.lblQuality.Text = "质量";
			// 
			// cbResolution
			// 
			this.cbResolution.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbResolution.FormattingEnabled = true;
			this.cbResolution.Location = new System.Drawing.Point(93, 45);
			this.cbResolution.Name = "cbResolution";
			this.cbResolution.Size = new System.Drawing.Size(126, 21);
			this.cbResolution.TabIndex = 1;
			this.cbResolution.SelectedIndexChanged += new System.EventHandler(this.cbResolution_SelectedIndexChanged);
			// 
			// cbTextureFiltering
			// 
			this.cbTextureFiltering.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbTextureFiltering.FormattingEnabled = true;
			this.cbTextureFiltering.Items.AddRange(new object[] {
			"AF 4X",
			"AF 16X"});
			this.cbTextureFiltering.Location = new System.Drawing.Point(93, 99);
			this.cbTextureFiltering.Name = "cbTextureFiltering";
			this.cbTextureFiltering.Size = new System.Drawing.Size(126, 21);
			this.cbTextureFiltering.TabIndex = 4;
			this.cbTextureFiltering.SelectedIndexChanged += new System.EventHandler(this.cbTextureFiltering_SelectedIndexChanged);
			// 
			// lblTextureFiltering
			// 
			this.lblTextureFiltering.AutoSize = true;
			this.lblTextureFiltering.Location = new System.Drawing.Point(8, 102);
			this.lblTextureFiltering.Name = "lblTextureFiltering";
			this.lblTextureFiltering.Size = new System.Drawing.Size(79, 13);
			this.lblTextureFiltering.TabIndex = 14;
			this.lblTextureFiltering.Text = "纹理过滤";
			// 
			// cbDirectX
			// 
			this.cbDirectX.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbDirectX.FormattingEnabled = true;
			this.cbDirectX.Location = new System.Drawing.Point(93, 19);
			this.cbDirectX.Name = "cbDirectX";
			this.cbDirectX.Size = new System.Drawing.Size(126, 21);
			this.cbDirectX.TabIndex = 0;
			this.cbDirectX.SelectedIndexChanged += new System.EventHandler(this.cbDirectX_SelectedIndexChanged);
			// 
			// lblDirectX
			// 
			this.lblDirectX.AutoSize = true;
			this.lblDirectX.Location = new System.Drawing.Point(8, 22);
			this.lblDirectX.Name = "lblDirectX";
			this.lblDirectX.Size = new System.Drawing.Size(42, 13);
			this.lblDirectX.TabIndex = 10;
			this.lblDirectX.Text = "DirectX";
			// 
			// pbBenchLogo
			// 
			this.pbBenchLogo.Image = ((System.Drawing.Image)(resources.GetObject("pbBenchLogo.Image")));
			this.pbBenchLogo.InitialImage = ((System.Drawing.Image)(resources.GetObject("pbBenchLogo.InitialImage")));
			this.pbBenchLogo.Location = new System.Drawing.Point(7, 18);
			this.pbBenchLogo.Name = "pbBenchLogo";
			this.pbBenchLogo.Size = new System.Drawing.Size(117, 425);
			this.pbBenchLogo.TabIndex = 7;
			this.pbBenchLogo.TabStop = false;
			// 
			// btnRunSelected
			// 
			this.btnRunSelected.Location = new System.Drawing.Point(447, 450);
			this.btnRunSelected.Name = "btnRunSelected";
			this.btnRunSelected.Size = new System.Drawing.Size(92, 29);
			this.btnRunSelected.TabIndex = 9;
			this.btnRunSelected.Text = "Run Selected";
			this.btnRunSelected.UseVisualStyleBackColor = true;
			this.btnRunSelected.Click += new System.EventHandler(this.btnRunSelected_Click);
			// 
			// benchmark_window
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(644, 485);
			this.Controls.Add(this.btnRunSelected);
			this.Controls.Add(this.pbReportBackground);
			this.Controls.Add(this.pbBenchLogo);
			this.Controls.Add(this.grpParams);
			this.Controls.Add(this.grpPresets);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnRunAll);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "benchmark_window";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "地铁：归来 游戏配置工具v2.00        ";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.benchmark_window_FormClosing);
			this.Load += new System.EventHandler(this.benchmark_window_Load);
			this.grpPresets.ResumeLayout(false);
			this.grpPresets.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbReportBackground)).EndInit();
			this.grpParams.ResumeLayout(false);
			this.grpPhysX.ResumeLayout(false);
			this.grpPhysX.PerformLayout();
			this.grpAdditional.ResumeLayout(false);
			this.grpAdditional.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numRuns)).EndInit();
			this.grpDirectX11.ResumeLayout(false);
			this.grpDirectX11.PerformLayout();
			this.grpGeneral.ResumeLayout(false);
			this.grpGeneral.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbBenchLogo)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// For each unsaved preset: with auto-save on and a file name known, it saves silently;
		/// otherwise it asks for a file. A preset whose save fails or whose dialog is cancelled is
		/// left out of the stored list, so it is not reloaded next time. Every other preset adds
		/// its file_name() to the list.
		/// </summary>
		private void benchmark_window_FormClosing(object sender, FormClosingEventArgs e)
		{
			// save non-saved presets, remember the list
			String[] last_presets = new String[] { };
			for (int i = 0; i < lbPresets.Items.Count; ++i)
			{
				bench_params obj = (bench_params)lbPresets.Items[i];
				if (!obj._saved)
				{
					// A preset without a file name goes to the dialog even when auto-save is on.
					if (_save_changes_on_exit && !obj._saved && obj.file_name() != "")
					{
						if (!obj.save(obj.file_name()))
							continue;
					}
					else
					{
						saveFileDialog.FileName = obj._name + ".mbcfg";
						saveFileDialog.Filter = "Metro Redux benchmark|*.mbcfg|All Files|*.*";
						if (saveFileDialog.ShowDialog() != DialogResult.OK) 
							continue;
						else 
							if (!obj.save(saveFileDialog.FileName)) 
								continue;
					}
				}
				// The array grows by one for each kept preset, in list order, so reloading
				// restores the same order.
				Array.Resize(ref last_presets, last_presets.Length + 1);
				last_presets.SetValue(obj.file_name(), last_presets.Length - 1);
			}
			// Stored as a multi-string value under the current user, replacing the previous list,
			// even with an empty array.
			Registry.SetValue("HKEY_CURRENT_USER\\Software\\nortaTro\\MetroLL\\Benchmark", "预设", last_presets);
		}

		/// <summary>
		/// Choosing DirectX 10 (index 0) also resets tessellation to its first entry and disables
		/// it. That reset fires cbTesselation_SelectedIndexChanged, which writes the preset's
		/// tessellation before this handler marks it unsaved.
		/// </summary>
		private void cbDirectX_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lbPresets.SelectedIndex >= 0)
			{
				// Comparing first means that setting the same index from update_selected_preset
				// leaves the preset saved.
				if (((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._dx_api != (ushort)cbDirectX.SelectedIndex)
				{
					((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._dx_api = (ushort)cbDirectX.SelectedIndex;
					if (cbDirectX.SelectedIndex < 1)
					{ cbTesselation.SelectedIndex = 0; cbTesselation.Enabled = false; }
					else
						cbTesselation.Enabled = true;
					mark_preset_unsaved((uint)lbPresets.SelectedIndex);
				}
			}
		}

		/// <summary>
		/// Compares width, height and index, and copies all three, so the preset's index stays in
		/// step with the list position that update_selected_preset selects.
		/// </summary>
		private void cbResolution_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lbPresets.SelectedIndex >= 0)
			{
				resolution_params resolution_prms = (resolution_params)(cbResolution.Items[cbResolution.SelectedIndex]);
				bench_params obj_prms = (bench_params)(lbPresets.Items[lbPresets.SelectedIndex]);
				if (obj_prms._resolution._res_width != resolution_prms._res_width ||
					obj_prms._resolution._res_height != resolution_prms._res_height ||
					obj_prms._resolution._res_index != resolution_prms._res_index)
				{
					obj_prms._resolution._res_width = resolution_prms._res_width;
					obj_prms._resolution._res_height = resolution_prms._res_height;
					obj_prms._resolution._res_index = resolution_prms._res_index;
					lbPresets.Items[lbPresets.SelectedIndex] = obj_prms;
					mark_preset_unsaved((uint)lbPresets.SelectedIndex);
				}
			}
		}

		/// <summary>
		/// The settings handlers that follow share one pattern: act only with a selection, write
		/// only a changed value, then mark the preset unsaved.
		/// </summary>
		private void cbQuality_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lbPresets.SelectedIndex >= 0)
			{
				update_quality_descriptions();
				if (((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._quality != (ushort)cbQuality.SelectedIndex)
				{
					((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._quality = (ushort)cbQuality.SelectedIndex;
					mark_preset_unsaved((uint)lbPresets.SelectedIndex);
				}
			}
		}

		private void cbTextureFiltering_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lbPresets.SelectedIndex >= 0)
			{
				if ((((bench_params)lbPresets.SelectedItem)._texture_filtering != (ushort)cbTextureFiltering.SelectedIndex))
				{
					((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._texture_filtering = (ushort)cbTextureFiltering.SelectedIndex;
					mark_preset_unsaved((uint)lbPresets.SelectedIndex);
				}
			}
		}

		/// <summary>
		/// The scene index is stored as shown in the list, with 0 for the first scene and 1 for the
		/// second.
		/// </summary>
		private void cbScene_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lbPresets.SelectedIndex >= 0)
			{
				if (((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._scene != (ushort)cbScene.SelectedIndex)
				{
					((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._scene = (ushort)cbScene.SelectedIndex;
					mark_preset_unsaved((uint)lbPresets.SelectedIndex);
				}
			}
		}

		/// <summary>
		/// Each change of selection reloads the controls from the newly selected preset.
		/// </summary>
		private void lbPresets_SelectedIndexChanged(object sender, EventArgs e)
		{
			update_selected_preset();
		}

		/// <summary>
		/// Persisted at once rather than on close. This also runs when Load restores a true value,
		/// which is how _load_last_preset is set before presets are reloaded.
		/// </summary>
		private void chkLoadLast_CheckedChanged(object sender, EventArgs e)
		{
			_load_last_preset = chkLoadLast.Checked;
			Registry.SetValue("HKEY_CURRENT_USER\\Software\\nortaTro\\MetroLL\\Benchmark", "LoadLast", chkLoadLast.Checked);
		}

		/// <summary>
		/// Read only by the closing handler, which then saves presets that already have a file
		/// without asking.
		/// </summary>
		private void chkSaveOnExit_CheckedChanged(object sender, EventArgs e)
		{
			_save_changes_on_exit = chkSaveOnExit.Checked;
			Registry.SetValue("HKEY_CURRENT_USER\\Software\\nortaTro\\MetroLL\\Benchmark", "AutoSaveChanges", chkSaveOnExit.Checked);
		}

		/// <summary>
		/// The control's 1 to 99 range keeps the decimal within ushort, so Convert.ToUInt16 does
		/// not overflow.
		/// </summary>
		private void numRuns_ValueChanged(object sender, EventArgs e)
		{
			if (lbPresets.SelectedIndex >= 0)
			{
				if (((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._runs != Convert.ToUInt16(numRuns.Value))
				{
					((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._runs = Convert.ToUInt16(numRuns.Value);
					mark_preset_unsaved((uint)lbPresets.SelectedIndex);
				}
			}
		}

		/// <summary>
		/// The check box maps directly to the preset's _physx flag.
		/// </summary>
		private void chkPhysX_CheckedChanged(object sender, EventArgs e)
		{
			if (lbPresets.SelectedIndex >= 0)
			{
				if (((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._physx != chkPhysX.Checked)
				{
					((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._physx = chkPhysX.Checked;
					mark_preset_unsaved((uint)lbPresets.SelectedIndex);
				}
			}
		}

		/// <summary>
		/// Only index 0 means off, and any other entry sets the flag.
		/// </summary>
		private void cbMotionBlur_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lbPresets.SelectedIndex >= 0)
			{
				bool allow_blur = cbMotionBlur.SelectedIndex != 0;
				if (((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._blur_level != allow_blur)
				{
					((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._blur_level = allow_blur;
					mark_preset_unsaved((uint)lbPresets.SelectedIndex);
				}
			}
		}

		/// <summary>
		/// Stores the check box as 1 or 0 in the numeric _ssaa field.
		/// </summary>
		private void chkSSAA_CheckedChanged(object sender, EventArgs e)
		{
			ushort ssaa_value = (ushort)(chkSSAA.Checked ? 1 : 0);
			if (((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._ssaa != ssaa_value)
			{
				((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._ssaa = ssaa_value;
				mark_preset_unsaved((uint)lbPresets.SelectedIndex);
			}
		}

		/// <summary>
		/// Index 0 is also the value forced by the DirectX handler when DirectX 10 is chosen.
		/// </summary>
		private void cbTesselation_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lbPresets.SelectedIndex >= 0)
			{
				if (((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._tesselation != (ushort)cbTesselation.SelectedIndex)
				{
					((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._tesselation = (ushort)cbTesselation.SelectedIndex;
					mark_preset_unsaved((uint)lbPresets.SelectedIndex);
				}
			}
		}

		/// <summary>
		/// Runs only the preset at the selected index.
		/// </summary>
		private void btnRunSelected_Click(object sender, EventArgs e)
		{
			run_benchmark_list(true);
		}

		/// <summary>
		/// Close raises FormClosing, where unsaved presets are saved or offered for saving.
		/// </summary>
		private void btnClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// A single preset runs without asking; with more, the user confirms first.
		/// </summary>
		private void btnRunAll_Click(object sender, EventArgs e)
		{
			if (lbPresets.Items.Count == 1 || MessageBox.Show("You have selected multiple presets to run in sequence and this might take a while. Do you really want to start?", "Warning", MessageBoxButtons.YesNo) == DialogResult.Yes)
				run_benchmark_list(false);
		}

		/// <summary>
		/// Loads a preset file and, if that succeeds, clamps it to this machine. If a listed preset
		/// has the same _name, the user is told it exists when obj == prms holds. Otherwise, after
		/// confirmation, the settings are copied into that existing entry, which keeps its object.
		/// A preset with a new name is appended and selected.
		/// </summary>
		private void btnOpenPreset_Click(object sender, EventArgs e)
		{
			openFileDialog.Filter = "Metro Redux benchmark|*.mbcfg|All Files|*.*";
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				// The file name is the starting name. Going by the clone call's argument order,
				// the defaults are DirectX index 0, a 0x0 resolution at index 0, scene 0 and 3
				// runs, before load fills the fields.
				bench_params prms = new bench_params(openFileDialog.SafeFileName, 0, 0, 0, 0, 0, 0, 0, 0, false, false, 0, 3);
				// A preset that fails to load is disposed, and nothing is added.
				if (!prms.load(openFileDialog.FileName)) prms.Dispose();
				else
				{
					// first of all, we will check presets and api for supporting monitors
					check_supported_api_and_resolutions(prms);

					bool found = false;
					for (int i = 0; i < lbPresets.Items.Count; ++i)
					{
						bench_params obj = (bench_params)(lbPresets.Items[i]);
						if (obj._name == prms._name)
						{
							found = true;
							if (obj == prms)
								MessageBox.Show("Preset [" + obj._name + "] already exist!");
							else if (MessageBox.Show("Replace old preset [" + obj._name + "]?", "Warning", MessageBoxButtons.YesNo) == DialogResult.Yes)
							{
								// Selecting first shows the entry's old values; after the fields
								// are copied, update_selected_preset runs again to show the new
								// ones.
								lbPresets.SelectedIndex = i;
								((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._dx_api = prms._dx_api;

								((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._resolution._res_height = prms._resolution._res_height;
								((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._resolution._res_width = prms._resolution._res_width;
								((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._resolution._res_index = prms._resolution._res_index;

								((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._quality = prms._quality;
								((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._texture_filtering = prms._texture_filtering;
								((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._physx = prms._physx;
								((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._tesselation = prms._tesselation;
								((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._ssaa = prms._ssaa;
								((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._blur_level = prms._blur_level;
								((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._scene = prms._scene;
								((bench_params)lbPresets.Items[lbPresets.SelectedIndex])._runs = prms._runs;
								update_selected_preset();
							}
							break;
						}
					}

					if (!found)
					{
						lbPresets.Items.Add(prms);
						lbPresets.SelectedIndex = lbPresets.Items.Count - 1;
					}
				}
			}
		}

		/// <summary>
		/// With the preset already saved, the short-circuit skips the dialog and nothing happens.
		/// After a successful save, the buttons are refreshed so the save button follows the
		/// preset's flag.
		/// </summary>
		private void btnSavePreset_Click(object sender, EventArgs e)
		{
			bench_params selected_prms = (bench_params)(lbPresets.Items[lbPresets.SelectedIndex]);
			saveFileDialog.FileName = selected_prms._name + ".mbcfg";
			saveFileDialog.Filter = "Metro Redux benchmark|*.mbcfg|All Files|*.*";
			if ((!selected_prms._saved) && (saveFileDialog.ShowDialog() == DialogResult.OK))
			{
				if (selected_prms.save(saveFileDialog.FileName))
				{
					update_params_access();
				}
			}
		}

		/// <summary>
		/// Moves the selection to the preset above, or keeps index 0 when the first one was
		/// removed; an empty list clears the selection. Example: deleting index 3 of 5 selects
		/// index 2.
		/// </summary>
		private void btnDeletePreset_Click(object sender, EventArgs e)
		{
			int shift_index = (lbPresets.SelectedIndex == 0) ? 0 : (lbPresets.SelectedIndex - 1);
			lbPresets.Items.Remove(lbPresets.SelectedItem);
			lbPresets.SelectedIndex = (lbPresets.Items.Count == 0) ? -1 : shift_index;
		}

		/// <summary>
		/// Fills the device-dependent lists before restoring presets, because
		/// check_supported_api_and_resolutions and update_selected_preset clamp against them.
		/// DirectX 10 is always at index 0, and DirectX 11 is at index 1 only when supported.
		/// Resolutions are the primary output's distinct sizes sorted by width, then height, each
		/// remembering its list position.
		/// </summary>
		private void benchmark_window_Load(object sender, EventArgs e)
		{
			// what the device supports
			cbDirectX.Items.Add("DirectX 10");
			if (direct3d_device.supports_direct3d_11())
				cbDirectX.Items.Add("DirectX 11");
			// Distinct relies on Size value equality, so a size reported more than once is listed
			// once.
			foreach (System.Drawing.Size mode in display_modes.of_primary_output().Distinct().OrderBy(mode => mode.Width).ThenBy(mode => mode.Height))
			{
				cbResolution.Items.Add(new resolution_params((ushort)mode.Width, (ushort)mode.Height, (uint)cbResolution.Items.Count));
			}
			cbScene.Items.AddRange(new object[] {
			"Metro 2033 Redux",
			"Metro Last Light Redux"});

			// A missing key or value reads as null or false, and both convert to false. A true
			// value fires the CheckedChanged handler, which sets the matching field and writes the
			// value back.
			chkLoadLast.Checked = Convert.ToBoolean(Registry.GetValue("HKEY_CURRENT_USER\\Software\\nortaTro\\MetroLL\\Benchmark", "LoadLast", false));
			chkSaveOnExit.Checked = Convert.ToBoolean(Registry.GetValue("HKEY_CURRENT_USER\\Software\\nortaTro\\MetroLL\\Benchmark", "AutoSaveChanges", false));
			// Any value that is not a string array casts to null, and then nothing is loaded.
			String[] last_presets = Registry.GetValue("HKEY_CURRENT_USER\\Software\\nortaTro\\MetroLL\\Benchmark", "预设", null) as String[];
			if (_load_last_preset && last_presets != null)
			{
				foreach (String file in last_presets)
				{
					// Each file is loaded as an opened preset would be, and files that fail to
					// load are dropped without a message.
					bench_params prms = new bench_params(Path.GetFileName(file), 0, 0, 0, 0, 0, 0, 0, 0, false, false, 0, 3);
					if (!prms.load(file)) prms.Dispose();
					else
					{
						check_supported_api_and_resolutions(prms);
						lbPresets.Items.Add(prms);
					}
				}
				// Selecting the first preset fills the controls from it.
				if (lbPresets.Items.Count > 0)
					lbPresets.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Adds a default preset with 3 runs under the first free name built from "Preset", then
		/// selects it so the controls fill from it.
		/// </summary>
		private void btnNewPreset_Click(object sender, EventArgs e)
		{
			lbPresets.Items.Add(new bench_params(unique_preset_name("Preset"), 0, 0, 0, 0, 0, 0, 0, 0, false, false, 0, 3));
			lbPresets.SelectedIndex = lbPresets.Items.Count - 1;
		}

		/// <summary>
		/// Copies every setting of the selected preset into a new one whose name gets the first
		/// free number, so "Fast" becomes "Fast (2)" when only "Fast" exists.
		/// </summary>
		private void btnClonePreset_Click(object sender, EventArgs e)
		{
			bench_params src = (bench_params)lbPresets.SelectedItem;
			lbPresets.Items.Add(new bench_params(unique_preset_name(src._name), src._dx_api, src._resolution._res_width, src._resolution._res_height,
				src._resolution._res_index, src._quality, src._texture_filtering, src._tesselation, src._ssaa, src._physx, src._blur_level, src._scene, src._runs));
			lbPresets.SelectedIndex = lbPresets.Items.Count - 1;
		}

		// the name itself when no preset has it, else the name with the first free number
		private String unique_preset_name(String name)
		{
			String unique_name = name;
			// Tries name, then name (2), name (3) and so on. The suffix goes onto the whole given
			// name, so cloning "Preset (2)" gives "Preset (2) (2)".
			for (int number = 2; lbPresets.Items.Cast<bench_params>().Any(prms => prms._name == unique_name); ++number)
				unique_name = name + " (" + number + ")";
			return unique_name;
		}

		/// <summary>
		/// Creates a results folder named after the current time and copies the report background
		/// into it. It then starts the game once per preset, or only for the selected one, waiting
		/// for each to exit. The game gets the preset as arguments and writes frame times to a
		/// temporary file, one line per run; these are parsed into benchmarks_results and turned
		/// into an HTML report named after the preset. The UI thread is blocked until every preset
		/// is done.
		/// </summary>
		private unsafe void run_benchmark_list(bool selected_only)
		{
			// Invariant culture and dashes keep colons and other separators that paths do not
			// allow out of the folder name.
			String dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "results", DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture));
			Directory.CreateDirectory(dir);
			// The HTML header refers to this file by its bare name, so it must sit beside the
			// reports.
			pbReportBackground.Image.Save(Path.Combine(dir, "report_background.jpg"), System.Drawing.Imaging.ImageFormat.Jpeg);
			for (int i = 0; i < lbPresets.Items.Count; ++i)
			{
				if (selected_only && i != lbPresets.SelectedIndex)
					continue;
				bench_params bp = (bench_params)lbPresets.Items[i];
				// the game writes each run's frame times to a line of this file
				String frames_file = Path.GetTempFileName();
				// The booleans are appended as True or False, and the numbers use the current
				// culture's formatting.
				String game_args = "-scene " + bp._scene + " -width " + bp._resolution._res_width + " -height " + bp._resolution._res_height +
					" -dx_api " + bp._dx_api + " -quality " + bp._quality + " -texture_filtering " + bp._texture_filtering +
					" -motion_blur " + bp._blur_level + " -ssaa " + bp._ssaa + " -tesselation " + bp._tesselation + " -physx " + bp._physx +
					" -runs " + bp._runs + " -output \"" + frames_file + "\"";
				// The executable is expected in the program's own directory, and UseShellExecute
				// false starts it directly rather than through the shell.
				Process game = Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MetroLL.exe"), game_args) { UseShellExecute = false });
				game.WaitForExit();
				// Every space-separated token must parse as an unsigned integer; an empty token
				// from a doubled or trailing space makes uint.Parse throw FormatException.
				uint[][] frame_times = File.ReadAllLines(frames_file).Select(line => line.Split(' ').Select(time => uint.Parse(time, CultureInfo.InvariantCulture)).ToArray()).ToArray();
				File.Delete(frames_file);

				// br is a local, so its address can be passed to the pointer-taking report
				// methods; free is called once the report text is complete.
				benchmarks_results br = new benchmarks_results(frame_times);
				// The report and the SVG and CSV files it links to are all named after the preset,
				// inside the timestamped folder.
				File.WriteAllText(Path.Combine(dir, bp._name + ".html"), create_html_header() + create_html_preset_report(bp, &br, dir) + "</html>");
				br.free();
			}
		}

		/// <summary>
		/// For each run, sums the frame times and finds the shortest and longest frame, writes the
		/// run's SVG and CSV, and adds a table row. Statistics use every frame, while the graph
		/// drops three at each end. Minimum fps comes from the longest frame, and maximum fps from
		/// the shortest.
		/// </summary>
		private unsafe string create_html_run_report(bench_params bp, benchmarks_results* br, string dir)
		{
			CultureInfo locale = new CultureInfo("en-US");
			String rows = "";
			for (uint run = 0; run < br->size(); ++run)
			{
				uint frames = br->at(run)->size();
				// time sums microseconds in a uint, which holds about 4295 seconds before
				// wrapping.
				uint time = 0, min_frame_time = uint.MaxValue, max_frame_time = 0;
				for (int i = 0; i < frames; ++i)
				{
					uint frame_time = br->at(run)->at(i);
					time += frame_time;
					min_frame_time = Math.Min(min_frame_time, frame_time);
					max_frame_time = Math.Max(max_frame_time, frame_time);
				}
				// the top of the fps axis is the next ten over the fastest frame
				float max_fps = fps_float(1, min_frame_time);
				// File names number runs from 1, while the loop index starts at 0.
				String file = bp._name + " run " + Convert.ToString(run + 1, locale);
				// bench_time is the full run length, including the frames the graph leaves out.
				create_svg_and_csv(bp, br, Path.Combine(dir, file), (uint)(Math.Ceiling(max_fps / 10.0) * 10), (float)(time / 1e6), run);
				// Links are percent-encoded because preset names may contain spaces.
				rows = rows + "<tr>" +
					"<td>Run " + Convert.ToString(run + 1, locale) + "<br />" +
					"Frames: " + Convert.ToString(frames, locale) + "<br />" +
					"Length: " + (time / 1e6).ToString("0.000", locale) + " s<br />" +
					"Average FPS: " + fps_float(frames, time).ToString("0.0", locale) + "<br />" +
					"Minimum FPS: " + fps_float(1, max_frame_time).ToString("0.0", locale) + "<br />" +
					"Maximum FPS: " + max_fps.ToString("0.0", locale) + "</td>" +
					"<td><img src=\"" + Uri.EscapeDataString(file + ".svg") + "\" width=\"720\" alt=\"graph\" /><br />" +
					"<a href=\"" + Uri.EscapeDataString(file + ".csv") + "\">CSV</a></td>" +
					"</tr>";
			}
			// Closes the table, the two containers and the body opened by
			// create_html_preset_report.
			return rows + "</table></div></div></body>";
		}

	}
}
