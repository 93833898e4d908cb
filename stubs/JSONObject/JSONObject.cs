// Stands in for the JSONObject asset (a JSON tree class in the global namespace); hands parsing and printing
// on to Newtonsoft.Json. Only the members the game calls.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
	private readonly JToken token;

	private JSONObject(JToken token) { this.token = token; }

	public JSONObject() : this(new JObject()) { }

	/// <summary>Text that is not JSON gives a null object, as the asset does.</summary>
	public JSONObject(string json)
	{
		try { token = Read(json); }
		catch (JsonException) { token = JValue.CreateNull(); }
	}

	/// <summary>Parses JSON text, strings that look like dates kept as strings; throws on text that is not JSON.
	/// FullSerializer's stand-in parses with it too.</summary>
	internal static JToken Read(string json)
	{
		using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
			return JToken.ReadFrom(reader);
	}

	public bool IsArray { get { return token.Type == JTokenType.Array; } }
	public bool IsString { get { return token.Type == JTokenType.String; } }
	public bool IsNumber { get { return token.Type == JTokenType.Integer || token.Type == JTokenType.Float; } }
	public bool IsNull { get { return token.Type == JTokenType.Null; } }

	/// <summary>The elements of an array or the values of an object.</summary>
	public List<JSONObject> list
	{
		get { return (token is JObject o ? o.PropertyValues() : token.Children()).Select(t => new JSONObject(t)).ToList(); }
	}

	public string str { get { return IsString ? (string)token : null; } }
	public float n { get { return IsNumber ? (float)token : 0f; } }

	public JSONObject this[int index] { get { var l = list; return index < l.Count ? l[index] : null; } }

	public JSONObject GetField(string name)
	{
		var value = (token as JObject)?[name];
		return value == null ? null : new JSONObject(value);
	}

	public bool HasField(string name) { return GetField(name) != null; }

	public bool GetField(out int field, string name, int fallback)
	{
		var f = GetField(name);
		var found = f != null && f.IsNumber;
		field = found ? (int)(double)f.token : fallback;
		return found;
	}

	public bool GetField(out bool field, string name, bool fallback)
	{
		var f = GetField(name);
		var found = f != null && f.token.Type == JTokenType.Boolean;
		field = found ? (bool)f.token : fallback;
		return found;
	}

	public void AddField(string name, int value) { ((JObject)token)[name] = value; }
	public void AddField(string name, bool value) { ((JObject)token)[name] = value; }
	public void AddField(string name, JSONObject value) { ((JObject)token)[name] = value.token; }

	/// <summary>Appends to an array.</summary>
	public void Add(JSONObject value) { ((JArray)token).Add(value.token); }

	public string Print() { return token.ToString(Formatting.None); }

	public override string ToString() { return Print(); }
}
