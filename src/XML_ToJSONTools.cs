/*
 * Converts battle map definitions into one JSON shape with grid, slots and obstacles arrays,
 * returned as a string. XML_ToJSON_BattleMap reads an XML map by child position and attribute
 * order. JSON_ToJSON_BattleMapOptimize turns an older JSON layout, with width/height slots and
 * flat rot_x-style obstacle fields, into one that nests obstacle id and position under "t".
 * JSON_ToJSON_BattleMapOptimize_v2 lifts "t" back to the top level, so running both JSON
 * converters in that order yields the XML converter's shape. All three store grid id 778 as 0 and
 * keep ai only for ids 11, 12 and 5.
 */
using System.Globalization;
using System.Xml;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public static class XML_ToJSONTools
{
    /// <summary>
    /// Expects the map element as the document's first node, with grid cells in its first child,
    /// slots in its third and obstacles in its sixth; other children are ignored. Attributes are
    /// read by index, so their order in the XML fixes their meaning, and a missing one throws.
    /// </summary>
    public static string XML_ToJSON_BattleMap(string xmlString)
    {
        JSONClass json = new JSONClass();
        JSONArray _grid = new JSONArray();
        JSONArray _slots = new JSONArray();
        JSONArray _obstacles = new JSONArray();
        XmlDocument m_xmlmap = new XmlDocument();
        // With no resolver, LoadXml does not fetch external DTDs or entities that the input refers
        // to.
        m_xmlmap.XmlResolver = null;
        m_xmlmap.LoadXml(xmlString);
        foreach (XmlNode childrenNode in m_xmlmap.ChildNodes[0].ChildNodes[0]) {
            JSONClass _gridChild = new JSONClass();
            // A cell's first two attributes are x and z and its inner text is the id; int.Parse
            // throws on blank or non-numeric text.
            int x = int.Parse(childrenNode.Attributes[0].InnerText);
            int z = int.Parse(childrenNode.Attributes[1].InnerText);
            int id = int.Parse(childrenNode.InnerText);
            _gridChild["x"] = new JSONData(x);
            _gridChild["z"] = new JSONData(z);
            // Only the written id is remapped from 778 to 0; the switch and the 777 check below
            // still test the raw id.
            _gridChild["id"] = new JSONData(id==778 ? 0 : id);
            switch (id) {
                case 11:
                case 12:
                case 5:
                    // A third attribute, when present, is copied as ai for these ids only; for any
                    // other id it is dropped.
                    if (childrenNode.Attributes.Count > 2) {
                        _gridChild["ai"] = new JSONData(int.Parse(childrenNode.Attributes[2].InnerText));
                    }
                    break;
            }
            if (id == 0) {
                Debug.Log("!!!!!!!");
            }
            // Cells with id 777 are left out of the output grid entirely.
            if (id != 777)
                _grid.Add(_gridChild);
        }
        // A count above 2 means a third child exists; without it the slots array stays empty.
        if (m_xmlmap.ChildNodes[0].ChildNodes.Count > 2) {
            foreach (XmlNode childrenNode in m_xmlmap.ChildNodes[0].ChildNodes[2]) {
                JSONClass _slotsChild = new JSONClass();
                // Attribute order is width, height, x, z, written under the short keys w and h.
                int width = int.Parse(childrenNode.Attributes[0].InnerText);
                int height = int.Parse(childrenNode.Attributes[1].InnerText);
                int x = int.Parse(childrenNode.Attributes[2].InnerText);
                int z = int.Parse(childrenNode.Attributes[3].InnerText);
                _slotsChild["w"] = new JSONData(width);
                _slotsChild["h"] = new JSONData(height);
                _slotsChild["x"] = new JSONData(x);
                _slotsChild["z"] = new JSONData(z);
                _slots.Add(_slotsChild);
            }
        }
        // Obstacles need a sixth child; shorter maps get an empty obstacles array.
        if (m_xmlmap.ChildNodes[0].ChildNodes.Count > 5) {
            foreach (XmlNode childrenNode in m_xmlmap.ChildNodes[0].ChildNodes[5]) {
                JSONClass _obstaclesChild = new JSONClass();
                int id = int.Parse(childrenNode.Attributes[0].InnerText);
                // Position, rotation and scale are all rounded with Mathf.Round, which sends
                // halves to the even neighbour: 2.5 becomes 2 and 3.5 becomes 4, and a scale of
                // 0.4 becomes 0.
                float x = Mathf.Round(float.Parse(childrenNode.Attributes[1].InnerText, CultureInfo.InvariantCulture));
                float z = Mathf.Round(float.Parse(childrenNode.Attributes[2].InnerText, CultureInfo.InvariantCulture));

                float rot_x = Mathf.Round(float.Parse(childrenNode.Attributes[3].InnerText, CultureInfo.InvariantCulture));
                float rot_y = Mathf.Round(float.Parse(childrenNode.Attributes[4].InnerText, CultureInfo.InvariantCulture));
                float rot_z = Mathf.Round(float.Parse(childrenNode.Attributes[5].InnerText, CultureInfo.InvariantCulture));

                float scale_x = Mathf.Round(float.Parse(childrenNode.Attributes[6].InnerText, CultureInfo.InvariantCulture));
                float scale_y = Mathf.Round(float.Parse(childrenNode.Attributes[7].InnerText, CultureInfo.InvariantCulture));
                float scale_z = Mathf.Round(float.Parse(childrenNode.Attributes[8].InnerText, CultureInfo.InvariantCulture));

                _obstaclesChild["id"] = new JSONData(id);
                _obstaclesChild["x"] = new JSONData(x);
                _obstaclesChild["z"] = new JSONData(z);
                JSONClass _rot = new JSONClass();
                _rot["x"] = new JSONData(rot_x);
                _rot["y"] = new JSONData(rot_y);
                _rot["z"] = new JSONData(rot_z);
                _obstaclesChild.Add("rot", _rot);
                JSONClass _scale = new JSONClass();
                _scale["x"] = new JSONData(scale_x);
                _scale["y"] = new JSONData(scale_y);
                _scale["z"] = new JSONData(scale_z);
                _obstaclesChild.Add("scale", _scale);
                _obstacles.Add(_obstaclesChild);
            }
        }
        // Keys are added in grid, slots, obstacles order, and empty arrays are still written.
        json.Add("grid", _grid);
        json.Add("slots", _slots);
        json.Add("obstacles", _obstacles);
        return json.ToString();
    }

    /// <summary>
    /// Reads the layout written by JSON_ToJSON_BattleMapOptimize, where obstacle id, x and z sit in
    /// a "t" object, and flattens them to match XML_ToJSON_BattleMap. Missing numeric fields read
    /// as 0 through SimpleJSON.
    /// </summary>
    public static string JSON_ToJSON_BattleMapOptimize_v2(string jsonString)
    {
        JSONClass json = new JSONClass();
        JSONArray _grid = new JSONArray();
        JSONArray _slots = new JSONArray();
        JSONArray _obstacles = new JSONArray();
        JSONClass jsonTemp = JSON.Parse(jsonString).AsObject;
        foreach (JSONNode childrenNode in jsonTemp["grid"].AsArray) {
            JSONClass _gridChild = new JSONClass();
            int x = childrenNode.AsObject["x"].AsInt;
            int z = childrenNode.AsObject["z"].AsInt;
            int id = childrenNode.AsObject["id"].AsInt;
            _gridChild["x"] = new JSONData(x);
            _gridChild["z"] = new JSONData(z);
            _gridChild["id"] = new JSONData(id == 778 ? 0 : id);
            switch (id) {
                case 11:
                case 12:
                case 5:
                    // ai is copied only when it is at least 10000; an absent ai reads as 0 and is
                    // dropped, and so is a value such as 9999.
                    if (childrenNode["ai"].AsInt >= 10000) {
                        _gridChild["ai"] = new JSONData(childrenNode["ai"].AsInt);
                    }
                    break;
            }
            // Every cell is added, whatever its id.
            _grid.Add(_gridChild);
        }
        // Slots here already use w and h, so they are copied unchanged.
        foreach (JSONNode childrenNode in jsonTemp["slots"].AsArray) {
            JSONClass _slotsChild = new JSONClass();
            int width = childrenNode.AsObject["w"].AsInt;
            int height = childrenNode.AsObject["h"].AsInt;
            int x = childrenNode.AsObject["x"].AsInt;
            int z = childrenNode.AsObject["z"].AsInt;
            _slotsChild["w"] = new JSONData(width);
            _slotsChild["h"] = new JSONData(height);
            _slotsChild["x"] = new JSONData(x);
            _slotsChild["z"] = new JSONData(z);
            _slots.Add(_slotsChild);
        }

        foreach (JSONNode childrenNode in jsonTemp["obstacles"].AsArray) {
            // id, x and z come from the nested t object and are written at the top level of the
            // output obstacle.
            int id = childrenNode.AsObject["t"].AsObject["id"].AsInt;
            float x = Mathf.Round(childrenNode.AsObject["t"].AsObject["x"].AsFloat);
            float z = Mathf.Round(childrenNode.AsObject["t"].AsObject["z"].AsFloat);

            // Values are rounded again, so numbers that are already whole pass through unchanged.
            float rot_x = Mathf.Round(childrenNode.AsObject["rot"].AsObject["x"].AsFloat);
            float rot_y = Mathf.Round(childrenNode.AsObject["rot"].AsObject["y"].AsFloat);
            float rot_z = Mathf.Round(childrenNode.AsObject["rot"].AsObject["z"].AsFloat);

            float scale_x = Mathf.Round(childrenNode.AsObject["scale"].AsObject["x"].AsFloat);
            float scale_y = Mathf.Round(childrenNode.AsObject["scale"].AsObject["y"].AsFloat);
            float scale_z = Mathf.Round(childrenNode.AsObject["scale"].AsObject["z"].AsFloat);

            JSONClass _obstaclesChild = new JSONClass();
            _obstaclesChild["id"] = new JSONData(id);
            _obstaclesChild["x"] = new JSONData(x);
            _obstaclesChild["z"] = new JSONData(z);
            JSONClass _rot = new JSONClass();
            _rot["x"] = new JSONData(rot_x);
            _rot["y"] = new JSONData(rot_y);
            _rot["z"] = new JSONData(rot_z);
            _obstaclesChild.Add("rot", _rot);
            JSONClass _scale = new JSONClass();
            _scale["x"] = new JSONData(scale_x);
            _scale["y"] = new JSONData(scale_y);
            _scale["z"] = new JSONData(scale_z);
            _obstaclesChild.Add("scale", _scale);
            _obstacles.Add(_obstaclesChild);
        }
        json.Add("grid", _grid);
        json.Add("slots", _slots);
        json.Add("obstacles", _obstacles);
        return json.ToString();
    }

    /// <summary>
    /// Converts the older layout, where slots use width and height keys and obstacles carry flat
    /// id, x, z, rot_x to scale_z fields. Its output nests id and position under t, which is the
    /// input JSON_ToJSON_BattleMapOptimize_v2 expects.
    /// </summary>
    public static string JSON_ToJSON_BattleMapOptimize(string jsonString)
    {
        JSONClass json = new JSONClass();
        JSONArray _grid = new JSONArray();
        JSONArray _slots = new JSONArray();
        JSONArray _obstacles = new JSONArray();
        JSONClass jsonTemp = JSON.Parse(jsonString).AsObject;
        foreach (JSONNode childrenNode in jsonTemp["grid"].AsArray) {
            JSONClass _gridChild = new JSONClass();
            int x = childrenNode.AsObject["x"].AsInt;
            int z = childrenNode.AsObject["z"].AsInt;
            int id = childrenNode.AsObject["id"].AsInt;
            _gridChild["x"] = new JSONData(x);
            _gridChild["z"] = new JSONData(z);
            _gridChild["id"] = new JSONData(id == 778 ? 0 : id);
            switch (id) {
                case 11:
                case 12:
                case 5:
                    if (childrenNode["ai"].AsInt >= 10000) {
                        _gridChild["ai"] = new JSONData(childrenNode["ai"].AsInt);
                    }
                    break;
            }
            _grid.Add(_gridChild);
        }
        foreach (JSONNode childrenNode in jsonTemp["slots"].AsArray) {
            JSONClass _slotsChild = new JSONClass();
            // The long width and height keys are renamed to w and h.
            int width = childrenNode.AsObject["width"].AsInt;
            int height = childrenNode.AsObject["height"].AsInt;
            int x = childrenNode.AsObject["x"].AsInt;
            int z = childrenNode.AsObject["z"].AsInt;
            _slotsChild["w"] = new JSONData(width);
            _slotsChild["h"] = new JSONData(height);
            _slotsChild["x"] = new JSONData(x);
            _slotsChild["z"] = new JSONData(z);
            _slots.Add(_slotsChild);
        }

        foreach (JSONNode childrenNode in jsonTemp["obstacles"].AsArray) {
            int id = childrenNode.AsObject["id"].AsInt;
            float x = Mathf.Round(childrenNode.AsObject["x"].AsFloat);
            float z = Mathf.Round(childrenNode.AsObject["z"].AsFloat);

            float rot_x = Mathf.Round(childrenNode.AsObject["rot_x"].AsFloat);
            float rot_y = Mathf.Round(childrenNode.AsObject["rot_y"].AsFloat);
            float rot_z = Mathf.Round(childrenNode.AsObject["rot_z"].AsFloat);

            float scale_x = Mathf.Round(childrenNode.AsObject["scale_x"].AsFloat);
            float scale_y = Mathf.Round(childrenNode.AsObject["scale_y"].AsFloat);
            float scale_z = Mathf.Round(childrenNode.AsObject["scale_z"].AsFloat);

            JSONClass _obstaclesChild = new JSONClass();
            // id, x and z are grouped under t, while rotation and scale become nested x/y/z
            // objects.
            JSONClass _tChild = new JSONClass();
            _tChild["id"] = new JSONData(id);
            _tChild["x"] = new JSONData(x);
            _tChild["z"] = new JSONData(z);
            _obstaclesChild.Add("t", _tChild);
            JSONClass _rot = new JSONClass();
            _rot["x"] = new JSONData(rot_x);
            _rot["y"] = new JSONData(rot_y);
            _rot["z"] = new JSONData(rot_z);
            _obstaclesChild.Add("rot", _rot);
            JSONClass _scale = new JSONClass();
            _scale["x"] = new JSONData(scale_x);
            _scale["y"] = new JSONData(scale_y);
            _scale["z"] = new JSONData(scale_z);
            _obstaclesChild.Add("scale", _scale);
            _obstacles.Add(_obstaclesChild);
        }
        json.Add("grid", _grid);
        json.Add("slots", _slots);
        json.Add("obstacles", _obstacles);
        return json.ToString();
    }
}
