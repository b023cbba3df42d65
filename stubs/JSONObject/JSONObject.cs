// Stand-in for the JSONObject asset from Unity's Asset Store: JSON values built and read as the scripts do, parsed by System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type;
    public string str;
    public float n;
    public List<JSONObject> list = new List<JSONObject>();
    bool b;
    List<string> keys = new List<string>();

    public JSONObject(Type t) { type = t; }

    // Bad or null text gives a NULL object.
    public JSONObject(string json, bool strict = false)
    {
        // strict is ignored here, so any JSON value is read as the root, whereas the asset's
        // strict mode gives NULL for text whose root is not an object or array.
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
                Read(doc.RootElement);
        }
        catch (System.Exception) { }
    }

    JSONObject(JsonElement e) { Read(e); }

    void Read(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
            case JsonValueKind.Number: type = Type.NUMBER; n = (float)e.GetDouble(); break;
            case JsonValueKind.True: case JsonValueKind.False: type = Type.BOOL; b = e.GetBoolean(); break;
            case JsonValueKind.Object:
                type = Type.OBJECT;
                foreach (JsonProperty p in e.EnumerateObject()) AddField(p.Name, new JSONObject(p.Value));
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                foreach (JsonElement v in e.EnumerateArray()) list.Add(new JSONObject(v));
                break;
            default: type = Type.NULL; break;
        }
    }

    public bool IsNull => type == Type.NULL;

    public void AddField(string name, string value) { AddField(name, new JSONObject(Type.STRING) { str = value }); }
    public void AddField(string name, int value) { AddField(name, new JSONObject(Type.NUMBER) { n = value }); }
    public void AddField(string name, float value) { AddField(name, new JSONObject(Type.NUMBER) { n = value }); }
    public void AddField(string name, bool value) { AddField(name, new JSONObject(Type.BOOL) { b = value }); }
    public void AddField(string name, JSONObject value)
    {
        type = Type.OBJECT;
        keys.Add(name);
        list.Add(value ?? new JSONObject(Type.NULL));
    }

    // Adding to an object (or a null) makes it an array, as the board sync relies on.
    public void Add(JSONObject value)
    {
        type = Type.ARRAY;
        keys.Clear();
        list.Add(value ?? new JSONObject(Type.NULL));
    }

    public JSONObject GetField(string name)
    {
        int i = type == Type.OBJECT ? keys.IndexOf(name) : -1;
        return i < 0 ? null : list[i];
    }

    public bool HasField(string name) { return GetField(name) != null; }

    public string print(bool pretty = false)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = pretty, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Write(w);
            return Encoding.UTF8.GetString(ms.ToArray());
        }
    }

    void Write(Utf8JsonWriter w)
    {
        switch (type)
        {
            case Type.STRING: w.WriteStringValue(str); break;
            // Whole numbers print without decimals, so int.Parse reads them back.
            case Type.NUMBER: w.WriteRawValue(n.ToString("R", CultureInfo.InvariantCulture)); break;
            case Type.BOOL: w.WriteBooleanValue(b); break;
            case Type.OBJECT:
                w.WriteStartObject();
                for (int i = 0; i < list.Count; i++) { w.WritePropertyName(keys[i]); list[i].Write(w); }
                w.WriteEndObject();
                break;
            case Type.ARRAY:
                w.WriteStartArray();
                foreach (JSONObject o in list) o.Write(w);
                w.WriteEndArray();
                break;
            default: w.WriteNullValue(); break;
        }
    }

    public override string ToString() { return print(); }
}
