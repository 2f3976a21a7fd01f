/*
 * Maps color names to WPF Color values and back. The static constructor collects every Color-typed
 * property of Colors and SystemColors into case-insensitive name tables and a reverse table.
 * FromName normalizes input through those tables, and ToName falls back to an ARGB hex string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace Melriria.WPF.Controls;

internal sealed class NamedColors
{

	private static Dictionary<string, string> _name = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
	private static Dictionary<string, string> _sys = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
	private static Dictionary<string, string> _all = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
	/// <summary>
	/// Holds one name per color; the first name found is kept, so a Colors name wins over a
	/// SystemColors name for the same value.
	/// </summary>
	private static Dictionary<Color, string> _reverse = new Dictionary<Color, string>();
	static NamedColors()
	{
		PropertyInfo[] props = typeof(Colors).GetProperties();
		int index = 0;
		while (index < props.Length)
		{
			PropertyInfo item = props[index];
			if (Operators.CompareString(item.PropertyType.FullName, "System.Windows.Media.Color", false) == 0)
			{
				_name.Add(item.Name, item.Name);
				_all.Add(item.Name, item.Name);
				// FromName already sees this name in _all and _name, so it parses the name rather
				// than returning null.
				Color c = (Color)FromName(item.Name);
				if (!_reverse.ContainsKey(c))
				{
					_reverse.Add(c, item.Name);
				}
			}
			checked { index++; }
		}
		PropertyInfo[] systemProps = typeof(SystemColors).GetProperties();
		int systemIndex = 0;
		while (systemIndex < systemProps.Length)
		{
			PropertyInfo systemItem = systemProps[systemIndex];
			if (Operators.CompareString(systemItem.PropertyType.FullName, "System.Windows.Media.Color", false) == 0)
			{
				// The name is added to _sys before FromName runs, so the lookup reads the
				// SystemColors property.
				_sys.Add(systemItem.Name, systemItem.Name);
				_all.Add(systemItem.Name, systemItem.Name);
				Color systemColor = (Color)FromName(systemItem.Name);
				if (!_reverse.ContainsKey(systemColor))
				{
					_reverse.Add(systemColor, systemItem.Name);
				}
			}
			checked { systemIndex++; }
		}
	}

	public static string[] AllNames
	{
		get
		{
			return _all.Keys.ToArray();
		}
	}
	public static string[] Names
	{
		get
		{
			return _name.Keys.ToArray();
		}
	}
	public static string[] SystemNames
	{
		get
		{
			return _sys.Keys.ToArray();
		}
	}
	public static Color? FromName(string name)
	{
		Color? result;
		if (Operators.CompareString(name, string.Empty, false) == 0)
		{
			result = null;
		}
		else
		{
			// Spaces are removed, so "Alice Blue" becomes "AliceBlue".
			if (Strings.InStr(name, " ", CompareMethod.Binary) > 0)
			{
				name = Strings.Replace(name, " ", "", 1, -1, CompareMethod.Binary);
			}
			// This replaces the input with the stored spelling, e.g. "aliceblue" becomes
			// "AliceBlue", so the case-sensitive GetProperty call below finds the property.
			if (_all.ContainsKey(name))
			{
				name = _all[name];
			}
			Color? color;
			if (_sys.ContainsKey(name))
			{
				color = (Color?)typeof(SystemColors).GetProperty(name).GetValue(null);
			}
			else
			{
				// Only known names and strings starting with "#" reach the converter. Any other
				// text gives null, and a malformed hex string also gives null because the
				// exception is caught.
				if (_name.ContainsKey(name) || (name.Length > 0 && Operators.CompareString(Conversions.ToString(name[0]), "#", false) == 0))
				{
					try
					{
						color = (Color?)ColorConverter.ConvertFromString(name);
					}
					catch (Exception ex)
					{
						ProjectData.SetProjectError(ex);
						color = null;
						ProjectData.ClearProjectError();
					}
				}
				else
				{
					color = null;
				}
			}
			result = color;
		}
		return result;
	}
	public static string ToName(Color value)
	{
		string result;
		if (_reverse.ContainsKey(value))
		{
			result = _reverse[value];
		}
		else
		{
			// An unnamed color with A=255, R=16, G=32, B=48 gives "#ff102030".
			result = $"#{value.A:x2}{value.R:x2}{value.G:x2}{value.B:x2}";
		}
		return result;
	}
	public static bool IsValid(string name)
	{
		Color? color = FromName(name);
		return color.HasValue;
	}
}
