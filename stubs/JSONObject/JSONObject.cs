// Replacement for the JSONObject library (a JSON reader for Unity). This is not the original
// library: a small wrapper written for this project, with only the members the game calls. The
// parsing itself is handed on to LitJson.
using System.Collections.Generic;
using LitJson;

/// <summary>
/// One JSON value: an array fills list, an integer n (the game's data has no other numbers), a
/// string str. A missing key gives an empty value (list null, n 0, str null).
/// </summary>
public class JSONObject
{
    public List<JSONObject> list;
    public float n;
    public string str;

    private Dictionary<string, JSONObject> fields;

    public JSONObject(string json) : this(JsonMapper.ToObject(json))
    {
    }

    private JSONObject(JsonData data)
    {
        if (data == null)
            return;
        if (data.IsArray)
        {
            list = new List<JSONObject>();
            for (int i = 0; i < data.Count; i++)
                list.Add(new JSONObject(data[i]));
        }
        else if (data.IsObject)
        {
            fields = new Dictionary<string, JSONObject>();
            foreach (string key in data.Keys)
                fields[key] = new JSONObject(data[key]);
        }
        else if (data.IsString)
            str = (string)data;
        else if (data.IsInt)
            n = (int)data;
    }

    public JSONObject this[string key]
    {
        get
        {
            JSONObject value;
            if (fields != null && fields.TryGetValue(key, out value))
                return value;
            return new JSONObject((JsonData)null);
        }
    }
}
