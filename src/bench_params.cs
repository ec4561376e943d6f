/*
 * Holds one benchmark preset with its display resolution, and writes or reads it as text lines of
 * the form key=value. save and load set the remembered file name and the saved flag only when they
 * succeed; otherwise they return false. Equality compares the name and every setting, while the
 * hash uses only the name, so equal presets always hash alike.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace DXControls
{
	// a display mode of the device, an item of the resolution list
	public class resolution_params
	{
		public ushort _res_width, _res_height;
		public uint _res_index;

		public resolution_params(ushort res_width, ushort res_height, uint res_index)
		{
			_res_width = res_width;
			_res_height = res_height;
			_res_index = res_index;
		}

		public override string ToString()
		{
			// Display text for the list, e.g. width 1920 and height 1080 give "1920 x 1080"; the
			// index is not shown.
			return _res_width + " x " + _res_height;
		}
	}

	// one benchmark preset, kept in a .mbcfg file of key=value lines
	public class bench_params : IDisposable
	{
		public string _name;
		public ushort _dx_api;
		public resolution_params _resolution;
		public ushort _quality, _texture_filtering, _tesselation, _ssaa, _scene, _runs;
		/// <summary>
		/// _saved starts false and is set true by a successful save or load.
		/// </summary>
		public bool _physx, _blur_level, _saved;
		/// <summary>
		/// Stays empty until the first successful save or load.
		/// </summary>
		private string _file_name = "";

		public bench_params(string name, ushort dx_api, ushort res_width, ushort res_height, uint res_index, ushort quality, ushort texture_filtering,
			ushort tesselation, ushort ssaa, bool physx, bool blur_level, ushort scene, ushort runs)
		{
			_name = name;
			_dx_api = dx_api;
			_resolution = new resolution_params(res_width, res_height, res_index);
			_quality = quality;
			_texture_filtering = texture_filtering;
			_tesselation = tesselation;
			_ssaa = ssaa;
			_physx = physx;
			_blur_level = blur_level;
			_scene = scene;
			_runs = runs;
			_saved = false;
		}

		public string file_name()
		{
			return _file_name;
		}

		public bool save(string path)
		{
			try
			{
				// Writes one key=value line per setting; bools come out as True or False, which
				// bool.Parse in load accepts.
				File.WriteAllLines(path, new string[] {
					"name=" + _name,
					"dx_api=" + _dx_api,
					"res_width=" + _resolution._res_width,
					"res_height=" + _resolution._res_height,
					"res_index=" + _resolution._res_index,
					"quality=" + _quality,
					"texture_filtering=" + _texture_filtering,
					"tesselation=" + _tesselation,
					"ssaa=" + _ssaa,
					"physx=" + _physx,
					"blur_level=" + _blur_level,
					"scene=" + _scene,
					"runs=" + _runs });
			}
			catch (Exception)
			{
				// Any write error leaves _file_name and _saved unchanged.
				return false;
			}
			// Set only after the write succeeded, so file_name() names the last file actually
			// written or read.
			_file_name = path;
			_saved = true;
			return true;
		}

		public bool load(string path)
		{
			try
			{
				Dictionary<string, string> values = new Dictionary<string, string>();
				foreach (string line in File.ReadAllLines(path))
				{
					// Splits at the first '=', so "name=a=b" gives key "name" and value "a=b"; a
					// line without '=', an empty one included, fails the whole load.
					int split = line.IndexOf('=');
					if (split < 0)
						return false;
					// A repeated key keeps its last value, and unknown keys are ignored.
					values[line.Substring(0, split)] = line.Substring(split + 1);
				}
				// A missing key, a non-numeric value or one outside the ushort range throws and is
				// caught below, making load return false.
				CultureInfo locale = CultureInfo.InvariantCulture;
				// Fields are assigned in order, so if a later key fails, the fields set before it
				// keep their new values while load returns false.
				_name = values["name"];
				_dx_api = ushort.Parse(values["dx_api"], locale);
				_resolution = new resolution_params(ushort.Parse(values["res_width"], locale), ushort.Parse(values["res_height"], locale), uint.Parse(values["res_index"], locale));
				_quality = ushort.Parse(values["quality"], locale);
				_texture_filtering = ushort.Parse(values["texture_filtering"], locale);
				_tesselation = ushort.Parse(values["tesselation"], locale);
				_ssaa = ushort.Parse(values["ssaa"], locale);
				_physx = bool.Parse(values["physx"]);
				_blur_level = bool.Parse(values["blur_level"]);
				_scene = ushort.Parse(values["scene"], locale);
				_runs = ushort.Parse(values["runs"], locale);
			}
			catch (Exception)
			{
				return false;
			}
			_file_name = path;
			_saved = true;
			return true;
		}

		public void Dispose()
		{
			// Only drops the resolution reference; nothing else is released.
			_resolution = null;
		}

		public override string ToString()
		{
			return _name;
		}

		// same name and settings
		public override bool Equals(object obj)
		{
			// Compares the name and every setting, resolution index included; _saved and the file
			// name are not part of equality.
			bench_params other = obj as bench_params;
			return !ReferenceEquals(other, null) && _name == other._name && _dx_api == other._dx_api &&
				_resolution._res_width == other._resolution._res_width && _resolution._res_height == other._resolution._res_height &&
				_resolution._res_index == other._resolution._res_index && _quality == other._quality &&
				_texture_filtering == other._texture_filtering && _tesselation == other._tesselation && _ssaa == other._ssaa &&
				_physx == other._physx && _blur_level == other._blur_level && _scene == other._scene && _runs == other._runs;
		}

		public override int GetHashCode()
		{
			return _name.GetHashCode();
		}

		public static bool operator ==(bench_params a, bench_params b)
		{
			// Two nulls are equal and a null never equals a preset; otherwise Equals compares the
			// fields.
			return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
		}

		public static bool operator !=(bench_params a, bench_params b)
		{
			return !(a == b);
		}
	}
}
