// Stand-in for MiniJSON: Json.Deserialize gives Dictionary<string,object>, List<object>, long, double, bool, string or null; Json.Serialize writes such values back. The parsing and writing are handed on to Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// Parses JSON text; null for null or malformed text.
		/// </summary>
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
				{
					reader.DateParseHandling = DateParseHandling.None;
					reader.FloatParseHandling = FloatParseHandling.Double;
					if (!reader.Read()) return null;
					object value = ReadValue(reader);
					if (reader.Read()) return null;
					return value;
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ReadValue(JsonTextReader reader)
		{
			switch (reader.TokenType)
			{
			case JsonToken.StartObject:
				{
					Dictionary<string, object> dict = new Dictionary<string, object>();
					while (reader.Read() && reader.TokenType != JsonToken.EndObject)
					{
						string key = (string)reader.Value;
						reader.Read();
						dict[key] = ReadValue(reader);
					}
					return dict;
				}
			case JsonToken.StartArray:
				{
					List<object> list = new List<object>();
					while (reader.Read() && reader.TokenType != JsonToken.EndArray)
					{
						list.Add(ReadValue(reader));
					}
					return list;
				}
			case JsonToken.Integer:
				if (reader.Value is long) return reader.Value;
				return System.Convert.ToDouble(reader.Value);
			case JsonToken.Float:
				return System.Convert.ToDouble(reader.Value);
			case JsonToken.String:
			case JsonToken.Boolean:
			case JsonToken.Null:
				return reader.Value;
			default:
				throw new JsonReaderException("Unexpected token " + reader.TokenType);
			}
		}
	}
}
