/*
 * A JSON object, as the game server, Photon properties and chat messages carry it. Values keep
 * their JSON kind: string, bool, number, null, Hash (object) or list (array). Encodings:
 * an Asset is stored as its name (GetDBItem looks it up), an Enum as its number, a string[] as
 * an array. DateTime is read from an ISO 8601 string (as the server writes it, "...Z" gives UTC)
 * or from a number of Unix seconds. Getters take a key or a dotted path ("a.b.c", array items by
 * index), a key holding the dot itself wins. Set always writes the top-level key; a Hash value is
 * kept by reference, so later changes to it show in this hash.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Vellatix
{
	public class Hash
	{
		readonly List<string> _keys = new List<string>();
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public Hash()
		{
		}

		/// <summary>
		/// Null or blank text gives null; text that is not a JSON object throws.
		/// </summary>
		public static Hash FromString(string json)
		{
			if(string.IsNullOrEmpty(json) || json.Trim().Length == 0) return null;

			var value = FromJsonValue(JsonUtils.Parse(json));
			var hash = value as Hash;
			if(hash == null) throw new FormatException("Json is not an object: " + json);
			return hash;
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			Write(sb, this);
			return sb.ToString();
		}

		#region Set

		public void Set(string key, string value) { SetValue(key, value); }
		public void Set(string key, string[] value) { SetValue(key, value != null ? new List<object>(value) : null); }
		public void Set(string key, int value) { SetValue(key, value); }
		public void Set(string key, long value) { SetValue(key, value); }
		public void Set(string key, float value) { SetValue(key, value); }
		public void Set(string key, double value) { SetValue(key, value); }
		public void Set(string key, Hash value) { SetValue(key, value); }
		public void Set(string key, Asset value) { SetValue(key, value != null ? value.name : null); }
		public void Set(string key, Enum value) { SetValue(key, value != null ? (object)Convert.ToInt64(value, CultureInfo.InvariantCulture) : null); }

		void SetValue(string key, object value)
		{
			if(!_values.ContainsKey(key)) _keys.Add(key);
			_values[key] = value;
		}

		#endregion

		#region Children

		public Hash GetChild(string key)
		{
			return GetChild(key, false);
		}

		/// <summary>
		/// With create, a missing (or non-object) value is replaced by a new empty hash stored under
		/// key; without it such a key gives null.
		/// </summary>
		public Hash GetChild(string key, bool create)
		{
			object value;
			if(TryGetValue(key, out value) && value is Hash) return (Hash)value;

			if(!create) return null;

			var child = new Hash();
			Set(key, child);
			return child;
		}

		/// <summary>
		/// The object items of the array under key (or the object values of a child hash). A
		/// missing key gives nothing.
		/// </summary>
		public IEnumerable<Hash> GetChildren(string key)
		{
			var result = new List<Hash>();

			object value;
			if(!TryGetValue(key, out value)) return result;

			var list = value as List<object>;
			if(list != null)
			{
				foreach(var item in list)
				{
					if(item is Hash) result.Add((Hash)item);
				}
			}
			else if(value is Hash)
			{
				var hash = (Hash)value;
				foreach(var k in hash._keys)
				{
					var item = hash._values[k] as Hash;
					if(item != null) result.Add(item);
				}
			}

			return result;
		}

		/// <summary>
		/// The items of the array under key converted to T (Hash, string, numbers, bool). A missing
		/// key gives nothing; items that do not convert are skipped.
		/// </summary>
		public IEnumerable<T> GetEnumerable<T>(string key)
		{
			var result = new List<T>();

			object value;
			if(!TryGetValue(key, out value)) return result;

			var list = value as List<object>;
			if(list == null) return result;

			foreach(var item in list)
			{
				object converted;
				if(TryConvert(item, typeof(T), out converted)) result.Add((T)converted);
			}

			return result;
		}

		#endregion

		#region Get

		public bool GetBool(string key, bool defaultValue)
		{
			bool value;
			TryGet(key, out value, defaultValue);
			return value;
		}

		public string GetString(string key, string defaultValue)
		{
			string value;
			TryGet(key, out value, defaultValue);
			return value;
		}

		public int GetInt32(string key, int defaultValue = 0)
		{
			int value;
			TryGet(key, out value, defaultValue);
			return value;
		}

		/// <summary>
		/// The asset of type T whose name is stored under key, or null.
		/// </summary>
		public T GetDBItem<T>(string key) where T : Asset
		{
			string name;
			if(!TryGet(key, out name, null) || string.IsNullOrEmpty(name)) return null;

			return Assets.GetItem<T>(name);
		}

		/// <summary>
		/// The child hash under key decoded into a new T (see JsonUtils.CreateInstance).
		/// </summary>
		public T GetCoding<T>(string key, T defaultValue)
		{
			T value;
			return TryGetCoding(key, out value) ? value : defaultValue;
		}

		public bool TryGetCoding<T>(string key, out T value)
		{
			var child = GetChild(key);
			if(child == null)
			{
				value = default(T);
				return false;
			}

			value = JsonUtils.CreateInstance<T>(child);
			return true;
		}

		public bool TryGet(string key, out string value, string defaultValue = null) { return TryGetConverted(key, out value, defaultValue); }
		public bool TryGet(string key, out string[] value, string[] defaultValue = null) { return TryGetConverted(key, out value, defaultValue); }
		public bool TryGet(string key, out int value, int defaultValue = 0) { return TryGetConverted(key, out value, defaultValue); }
		public bool TryGet(string key, out float value, float defaultValue = 0) { return TryGetConverted(key, out value, defaultValue); }
		public bool TryGet(string key, out double value, double defaultValue = 0) { return TryGetConverted(key, out value, defaultValue); }
		public bool TryGet(string key, out bool value, bool defaultValue = false) { return TryGetConverted(key, out value, defaultValue); }
		public bool TryGet(string key, out DateTime value, DateTime defaultValue = default(DateTime)) { return TryGetConverted(key, out value, defaultValue); }
		public bool TryGet(string key, out Hash value, Hash defaultValue = null) { return TryGetConverted(key, out value, defaultValue); }

		/// <summary>
		/// A missing key, a null value or one that does not convert gives defaultValue and false.
		/// </summary>
		bool TryGetConverted<T>(string key, out T value, T defaultValue)
		{
			object raw, converted;
			if(TryGetValue(key, out raw) && raw != null && TryConvert(raw, typeof(T), out converted))
			{
				value = (T)converted;
				return true;
			}

			value = defaultValue;
			return false;
		}

		#endregion

		#region Paths and conversion

		/// <summary>
		/// The value under key, or under the dotted path key when no key has that exact name.
		/// </summary>
		bool TryGetValue(string key, out object value)
		{
			if(key == null)
			{
				value = null;
				return false;
			}

			if(_values.TryGetValue(key, out value)) return true;

			if(key.IndexOf('.') < 0) return false;

			object current = this;
			foreach(var part in key.Split('.'))
			{
				var hash = current as Hash;
				var list = current as List<object>;
				int index;

				if(hash != null)
				{
					if(!hash._values.TryGetValue(part, out current)) { value = null; return false; }
				}
				else if(list != null && int.TryParse(part, NumberStyles.None, CultureInfo.InvariantCulture, out index) && index < list.Count)
				{
					current = list[index];
				}
				else
				{
					value = null;
					return false;
				}
			}

			value = current;
			return true;
		}

		static bool TryConvert(object raw, Type type, out object result)
		{
			result = null;

			if(raw == null) return !type.IsValueType;

			if(type.IsInstanceOfType(raw))
			{
				result = raw;
				return true;
			}

			var culture = CultureInfo.InvariantCulture;

			if(type == typeof(string))
			{
				if(raw is Hash || raw is List<object>) return false;
				if(raw is bool) result = (bool)raw ? "true" : "false";
				else result = IsNumber(raw) ? JsonUtils.NumberToString(raw) : Convert.ToString(raw, culture);
				return true;
			}

			if(type == typeof(string[]))
			{
				var list = raw as List<object>;
				if(list == null) return false;

				var array = new string[list.Count];
				for(int i = 0; i < array.Length; ++i)
				{
					object item;
					if(TryConvert(list[i], typeof(string), out item)) array[i] = (string)item;
				}
				result = array;
				return true;
			}

			if(type == typeof(bool))
			{
				if(IsNumber(raw)) { result = Convert.ToDouble(raw, culture) != 0; return true; }
				var s = raw as string;
				bool b;
				if(s != null && bool.TryParse(s, out b)) { result = b; return true; }
				return false;
			}

			if(type == typeof(DateTime))
			{
				var s = raw as string;
				DateTime dt;
				if(s != null && DateTime.TryParse(s, culture, DateTimeStyles.RoundtripKind, out dt)) { result = dt; return true; }
				if(IsNumber(raw))
				{
					result = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(Convert.ToDouble(raw, culture));
					return true;
				}
				return false;
			}

			if(type == typeof(int) || type == typeof(long) || type == typeof(float) || type == typeof(double))
			{
				double d;
				if(IsNumber(raw)) d = Convert.ToDouble(raw, culture);
				else if(raw is string && double.TryParse((string)raw, NumberStyles.Float, culture, out d)) { }
				else if(raw is bool) d = (bool)raw ? 1 : 0;
				else return false;

				if(type == typeof(int)) result = (int)d;
				else if(type == typeof(long)) result = IsNumber(raw) && !(raw is double) && !(raw is float) ? Convert.ToInt64(raw, culture) : (long)d;
				else if(type == typeof(float)) result = (float)d;
				else result = d;
				return true;
			}

			return false;
		}

		static bool IsNumber(object o)
		{
			return o is int || o is long || o is float || o is double;
		}

		#endregion

		#region Json

		static object FromJsonValue(object json)
		{
			var obj = json as List<KeyValuePair<string, object>>;
			if(obj != null)
			{
				var hash = new Hash();
				foreach(var pair in obj) hash.SetValue(pair.Key, FromJsonValue(pair.Value));
				return hash;
			}

			var array = json as List<object>;
			if(array != null)
			{
				var list = new List<object>(array.Count);
				foreach(var item in array) list.Add(FromJsonValue(item));
				return list;
			}

			return json;
		}

		static void Write(StringBuilder sb, object value)
		{
			if(value == null) { sb.Append("null"); return; }

			var hash = value as Hash;
			if(hash != null)
			{
				sb.Append('{');
				for(int i = 0; i < hash._keys.Count; ++i)
				{
					if(i > 0) sb.Append(',');
					JsonUtils.WriteString(sb, hash._keys[i]);
					sb.Append(':');
					Write(sb, hash._values[hash._keys[i]]);
				}
				sb.Append('}');
				return;
			}

			var list = value as List<object>;
			if(list != null)
			{
				sb.Append('[');
				for(int i = 0; i < list.Count; ++i)
				{
					if(i > 0) sb.Append(',');
					Write(sb, list[i]);
				}
				sb.Append(']');
				return;
			}

			if(value is bool) { sb.Append((bool)value ? "true" : "false"); return; }
			if(IsNumber(value)) { sb.Append(JsonUtils.NumberToString(value)); return; }

			JsonUtils.WriteString(sb, value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture));
		}

		#endregion
	}
}
