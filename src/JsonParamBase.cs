using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using MiniJSON;

/// <summary>
/// Base of the data classes filled from server JSON. Their public fields are named like the JSON
/// keys; parce_basic fills them from a named block {"key":{"num_results":N,"entry":[{...}, ...]}}.
/// </summary>
public class JsonParamBase
{
	/// <summary>
	/// Reads the block named key of json into one T per entry. With is_single the block (or its
	/// entry) may also be a single object, read as one entry. False when the block is missing.
	/// </summary>
	public static bool parce_basic<T>(out T[] result, string json, string key, bool is_single = false) where T : JsonParamBase
	{
		result = null;
		IDictionary root = Json.Deserialize(json) as IDictionary;
		if (root == null)
		{
			return false;
		}
		IList entries = getEntries(root[key], is_single);
		if (entries == null)
		{
			return false;
		}
		result = (T[])toArray(typeof(T), entries);
		return true;
	}

	/// <summary>
	/// The items of a block ({"entry":[...]}, a missing entry being none), of a plain array, or, with
	/// is_single, the lone object; null when value is none of these.
	/// </summary>
	private static IList getEntries(object value, bool is_single)
	{
		if (value is IList)
		{
			return (IList)value;
		}
		IDictionary dic = value as IDictionary;
		if (dic == null)
		{
			return null;
		}
		if (dic.Contains("entry") || dic.Contains("num_results"))
		{
			object entry = dic["entry"];
			if (entry == null)
			{
				return new object[0];
			}
			if (entry is IList)
			{
				return (IList)entry;
			}
			return is_single && entry is IDictionary ? new object[] { entry } : null;
		}
		return is_single ? new object[] { dic } : null;
	}

	private static Array toArray(Type elem_type, IList items)
	{
		Array ret = Array.CreateInstance(elem_type, items.Count);
		for (int i = 0; i < items.Count; i++)
		{
			ret.SetValue(convert(items[i], elem_type), i);
		}
		return ret;
	}

	private static void fill(object obj, IDictionary dic)
	{
		foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			object value = convert(dic[field.Name], field.FieldType);
			if (value != null)
			{
				field.SetValue(obj, value);
			}
		}
	}

	/// <summary>
	/// value as type; null when value is null or can't stand for a type of that kind.
	/// </summary>
	private static object convert(object value, Type type)
	{
		if (value == null)
		{
			return null;
		}
		if (type.IsArray)
		{
			IList items = getEntries(value, true);
			return items == null ? null : toArray(type.GetElementType(), items);
		}
		if (typeof(JsonParamBase).IsAssignableFrom(type))
		{
			// An object, or the first entry of a block.
			IList items = getEntries(value, true);
			IDictionary dic = items != null && items.Count > 0 ? items[0] as IDictionary : null;
			if (dic == null)
			{
				return null;
			}
			object obj = Activator.CreateInstance(type);
			fill(obj, dic);
			return obj;
		}
		if (value is IDictionary || value is IList)
		{
			return null;
		}
		if (type == typeof(string))
		{
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
		if (type == typeof(bool))
		{
			string text = Convert.ToString(value, CultureInfo.InvariantCulture);
			bool flag;
			if (bool.TryParse(text, out flag))
			{
				return flag;
			}
			double num;
			return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out num) ? (object)(num != 0) : null;
		}
		if (type.IsEnum)
		{
			string text = Convert.ToString(value, CultureInfo.InvariantCulture);
			long num;
			if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out num))
			{
				return Enum.ToObject(type, num);
			}
			return Enum.IsDefined(type, text) ? Enum.Parse(type, text) : null;
		}
		if (type.IsPrimitive)
		{
			// Numbers may come as JSON numbers or as text ("12"); other text is left out.
			if (value is string)
			{
				double num;
				if (!double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out num))
				{
					return null;
				}
				value = num;
			}
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
		return null;
	}
}

namespace Param
{
	/// <summary>
	/// The data classes under Param name their base Param.JsonParamBase.
	/// </summary>
	public class JsonParamBase : global::JsonParamBase
	{
	}
}
