/*
 * Static helpers for WPF controls. They read and write members by name through the C# runtime
 * binder, and run a validation test that counts any exception as failure. They turn a member name
 * into a binding path or a spaced label, build a title TextBlock, and read XML attributes by
 * case-insensitive name as text, number or boolean. No helper keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;
namespace Melriria.WPF.Controls
{
	public static class mSupport
	{
		public static object GetDynamicMember(object obj, string memberName)
		{
			// Binds the member the way a dynamic read would, against obj's runtime type, so a null
			// obj throws at GetType. A missing member makes the binder throw. A new call site is
			// created on each call.
			var binder = Microsoft.CSharp.RuntimeBinder.Binder.GetMember(Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags.None, memberName, obj.GetType(), new[] { Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo.Create(Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags.None, null) });
			var getter = System.Runtime.CompilerServices.CallSite<Func<System.Runtime.CompilerServices.CallSite, object, object>>.Create(binder);
			return getter.Target(getter, obj);
		}

		public static void SetDynamicMember(object obj, string propName, object val)
		{
			// The set binder takes two argument infos, one for the target and one for the value
			// assigned.
			var binder = Microsoft.CSharp.RuntimeBinder.Binder.SetMember(Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags.None, propName, obj.GetType(), new[] { Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo.Create(Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags.None, null), Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo.Create(Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags.None, null) });
			var setter = System.Runtime.CompilerServices.CallSite<Func<System.Runtime.CompilerServices.CallSite, object, object, object>>.Create(binder);
			setter.Target(setter, obj, val);
		}

		/// <summary>
		/// Runs a validation rule's test; a test that throws, such as the conversion of an empty,
		/// non-numeric or out-of-range entry, fails instead.
		/// </summary>
		internal static bool Passes(Func<bool> test)
		{
			try
			{
				return test();
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static string GetPath(object obj, string path)
		{
			// A DataRowView is replaced by its underlying DataRow, so both take the indexer form
			// below.
			if (obj is System.Data.DataRowView)
			{
				obj = ((System.Data.DataRowView)obj).Row;
			}

			if (obj is System.Data.DataRow || obj is System.Collections.IDictionary)
			{
				// Rows and dictionaries expose values by key rather than as properties, so the
				// path becomes WPF indexer syntax, for example "Name" becomes "[Name]".
				return string.Format("[{0}]", path);
			}
			else
			{
				return path;
			}
		}
		public static System.Windows.Controls.TextBlock StringTitle(string title, System.Windows.TextAlignment align)
		{
			var txt = new System.Windows.Controls.TextBlock();
			object s = null;
			if (System.Windows.Application.Current != null)
			{
				// The style is looked up only when an Application exists. When no "Heading1"
				// resource is found, the TextBlock keeps its default style.
				s = System.Windows.Application.Current.TryFindResource("Heading1");
			}

			if (s != null)
				txt.Style = (System.Windows.Style)s;
			txt.Text = title;
			// Stretch makes the block span its container, so the text alignment has room to take
			// effect.
			txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
			txt.TextAlignment = align;
			return txt;
		}
		public static string CamelToName(this string value)
		{
			var chars = new List<char>();
			chars.AddRange(value.ToCharArray());
			if (chars.Count > 0)
			{
				chars[0] = char.ToUpper(chars[0]);
			}
			// The loop walks backwards so that an inserted space only shifts characters already
			// visited. Underscores become spaces, and a space goes before any character that
			// equals its upper case and follows a lower-case one. For example, "firstName" becomes
			// "First Name". In "a_B", the underscore blocks the insert and then turns into a
			// space, giving "A B". Digits count as upper case, so "ab1" becomes "Ab 1".
			for (var i = chars.Count - 1; i >= 1; i -= 1)
			{
				if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(Microsoft.VisualBasic.CompilerServices.Conversions.ToString(chars[i]), "_", false) == 0)
				{
					chars[i] = ' ';
				}
				else if (chars[i] == char.ToUpper(chars[i]) & chars[i - 1] == char.ToLower(chars[i - 1]) & chars[i - 1] != '_')
				{
					chars.Insert(i, ' ');
				}
			}

			StringBuilder name = new StringBuilder();
			foreach(char c in chars){
				name.Append(c);
			}
			return name.ToString();
		}


		public static string GetAtr(this XmlElement root, string attributeName)
		{
			// Attribute names are compared after lower-casing both sides. The first match's Value
			// is returned, or an empty string if there is none.
			object temp = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(System.Linq.Enumerable.Cast<object>(root.Attributes), a => Microsoft.VisualBasic.CompilerServices.Operators.ConditionalCompareObjectEqual(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(a, null, "Name", new object[] { }, null, null, null), null, "ToLower", new object[] { }, null, null, null), attributeName.ToLower(), false)), a => a));
			if (temp == null)
				return string.Empty;
			else
				return Microsoft.VisualBasic.CompilerServices.Conversions.ToString(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(temp, null, "Value", new object[] { }, null, null, null));
		}

		/// <summary>
		/// A missing attribute returns NaN; a value that is not a number makes Convert throw. The
		/// number is read with invariant rules, as XML writes it.
		/// </summary>
		public static double GetNAtr(this XmlElement root, string attributeName)
		{
			object temp = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(System.Linq.Enumerable.Cast<object>(root.Attributes), a => Microsoft.VisualBasic.CompilerServices.Operators.ConditionalCompareObjectEqual(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(a, null, "Name", new object[] { }, null, null, null), null, "ToLower", new object[] { }, null, null, null), attributeName.ToLower(), false)), a => a));
			if (temp == null)
				return double.NaN;
			else
				return Convert.ToDouble(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(temp, null, "Value", new object[] { }, null, null, null), System.Globalization.CultureInfo.InvariantCulture);
		}

		public static bool GetBAtr(this XmlElement root, string attributeName)
		{
			// A missing attribute reads as false. Convert.ToBoolean accepts "true" or "false" in
			// any case, while text such as "1" throws.
			object temp = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(System.Linq.Enumerable.Cast<object>(root.Attributes), a => Microsoft.VisualBasic.CompilerServices.Operators.ConditionalCompareObjectEqual(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(a, null, "Name", new object[] { }, null, null, null), null, "ToLower", new object[] { }, null, null, null), attributeName.ToLower(), false)), a => a));
			if (temp == null)
				return false;
			else
				return Convert.ToBoolean(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(temp, null, "Value", new object[] { }, null, null, null));
		}
	}
}
