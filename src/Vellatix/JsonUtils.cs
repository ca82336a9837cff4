/*
 * JSON helpers shared by Hash and Node: creating ICodingJsonHash objects from a hash and back, and
 * the small JSON reader/writer both use. The reader gives objects as ordered key/value lists
 * (duplicate keys kept, Node needs them), arrays as List<object>, strings, bools, null, and
 * numbers as long when integral, else double.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Vellatix
{
	public static class JsonUtils
	{
		/// <summary>
		/// Makes a T and lets it read itself from the hash. A null hash gives default(T).
		/// </summary>
		public static T CreateInstance<T>(Hash hash)
		{
			if(hash == null) return default(T);

			// The nonPublic flag lets a private parameterless constructor be used; a type without
			// any parameterless constructor makes Activator throw.
			var obj = (T)Activator.CreateInstance(typeof(T), true);

			// When the type implements neither interface, only a warning is logged and the object
			// is returned as constructed, without reading the hash.
			var decoding = obj as IDecodingJsonHash;
			if(decoding != null)
			{
				decoding.Decode(hash);
			}
			else
			{
				var coding = obj as ICodingJsonHash;
				if(coding != null) coding.Decode(hash);
				else Debug.LogWarning("Type " + typeof(T) + " can't decode json hash");
			}

			return obj;
		}

		public static Hash ToJsonHash(ICodingJsonHash obj)
		{
			if(obj == null) return null;

			var hash = new Hash();
			obj.Encode(hash);
			return hash;
		}

		public static string GetJson(this ICodingJsonHash obj)
		{
			var hash = ToJsonHash(obj);
			// A null object gives the text "null", which is the same form that Write uses for a
			// null value.
			return hash != null ? hash.ToString() : "null";
		}

		#region Reader

		internal static object Parse(string json)
		{
			if(json == null) return null;

			int pos = 0;
			SkipSpaces(json, ref pos);
			// Null, empty or whitespace-only text gives null instead of throwing.
			if(pos >= json.Length) return null;

			var value = ReadValue(json, ref pos);
			SkipSpaces(json, ref pos);
			// Text after the first complete value throws, so "{}x" fails at position 2.
			if(pos < json.Length) throw new FormatException("Unexpected text after json at " + pos);

			return value;
		}

		static void SkipSpaces(string s, ref int pos)
		{
			while(pos < s.Length && char.IsWhiteSpace(s[pos])) ++pos;
		}

		static object ReadValue(string s, ref int pos)
		{
			SkipSpaces(s, ref pos);
			if(pos >= s.Length) throw new FormatException("Unexpected end of json");

			char c = s[pos];
			switch(c)
			{
			case '{': return ReadObject(s, ref pos);
			case '[': return ReadArray(s, ref pos);
			case '"': return ReadString(s, ref pos);
			case 't': Expect(s, ref pos, "true"); return true;
			case 'f': Expect(s, ref pos, "false"); return false;
			case 'n': Expect(s, ref pos, "null"); return null;
			// Any other first character is handed to ReadNumber, which throws when no number
			// character is found at pos.
			default: return ReadNumber(s, ref pos);
			}
		}

		static void Expect(string s, ref int pos, string word)
		{
			if(string.CompareOrdinal(s, pos, word, 0, word.Length) != 0) throw new FormatException("Bad json token at " + pos);
			pos += word.Length;
		}

		static List<KeyValuePair<string, object>> ReadObject(string s, ref int pos)
		{
			var result = new List<KeyValuePair<string, object>>();
			++pos; // {
			SkipSpaces(s, ref pos);
			// "{}" is handled before the loop because the loop requires a key after every comma,
			// so a trailing comma such as {"a":1,} throws "Expected key".
			if(pos < s.Length && s[pos] == '}') { ++pos; return result; }

			while(true)
			{
				SkipSpaces(s, ref pos);
				if(pos >= s.Length || s[pos] != '"') throw new FormatException("Expected key at " + pos);
				var key = ReadString(s, ref pos);
				SkipSpaces(s, ref pos);
				if(pos >= s.Length || s[pos] != ':') throw new FormatException("Expected ':' at " + pos);
				++pos;
				var value = ReadValue(s, ref pos);
				// Pairs are appended in the order they are read, so a repeated key keeps both of
				// its values in that order.
				result.Add(new KeyValuePair<string, object>(key, value));
				SkipSpaces(s, ref pos);
				if(pos >= s.Length) throw new FormatException("Unexpected end of json object");
				if(s[pos] == ',') { ++pos; continue; }
				if(s[pos] == '}') { ++pos; return result; }
				throw new FormatException("Expected ',' or '}' at " + pos);
			}
		}

		static List<object> ReadArray(string s, ref int pos)
		{
			var result = new List<object>();
			++pos; // [
			SkipSpaces(s, ref pos);
			// "[]" is handled here; a trailing comma as in [1,] sends ']' to ReadValue, and
			// ReadNumber then throws "Bad json value".
			if(pos < s.Length && s[pos] == ']') { ++pos; return result; }

			while(true)
			{
				result.Add(ReadValue(s, ref pos));
				SkipSpaces(s, ref pos);
				if(pos >= s.Length) throw new FormatException("Unexpected end of json array");
				if(s[pos] == ',') { ++pos; continue; }
				if(s[pos] == ']') { ++pos; return result; }
				throw new FormatException("Expected ',' or ']' at " + pos);
			}
		}

		static string ReadString(string s, ref int pos)
		{
			var sb = new StringBuilder();
			++pos; // "
			while(pos < s.Length)
			{
				char c = s[pos++];
				if(c == '"') return sb.ToString();
				if(c != '\\') { sb.Append(c); continue; }

				// A backslash that is the last character breaks out of the loop and ends in the
				// "Unterminated json string" error.
				if(pos >= s.Length) break;
				char e = s[pos++];
				switch(e)
				{
				case '"': sb.Append('"'); break;
				case '\\': sb.Append('\\'); break;
				case '/': sb.Append('/'); break;
				case 'b': sb.Append('\b'); break;
				case 'f': sb.Append('\f'); break;
				case 'n': sb.Append('\n'); break;
				case 'r': sb.Append('\r'); break;
				case 't': sb.Append('\t'); break;
				case 'u':
					sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
					pos += 4;
					break;
				default: throw new FormatException("Bad escape at " + pos);
				}
			}
			throw new FormatException("Unterminated json string");
		}

		static object ReadNumber(string s, ref int pos)
		{
			int start = pos;
			while(pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0) ++pos;
			if(pos == start) throw new FormatException("Bad json value at " + pos);

			var text = s.Substring(start, pos - start);
			long l;
			// Integers outside the long range fail this parse and come back as double.
			if(long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l)) return l;
			return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		#endregion

		#region Writer

		internal static void WriteString(StringBuilder sb, string s)
		{
			if(s == null) { sb.Append("null"); return; }

			sb.Append('"');
			foreach(char c in s)
			{
				switch(c)
				{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if(c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
					else sb.Append(c);
					break;
				}
			}
			sb.Append('"');
		}

		/// <summary>
		/// Numbers in invariant form; float and double in their shortest round-trip form.
		/// </summary>
		internal static string NumberToString(object number)
		{
			if(number is float) return ((float)number).ToString("R", CultureInfo.InvariantCulture);
			if(number is double) return ((double)number).ToString("R", CultureInfo.InvariantCulture);
			// int and long values are written with Convert.ToString in the invariant culture.
			return Convert.ToString(number, CultureInfo.InvariantCulture);
		}

		#endregion
	}
}
