/*
 * Deep-copies a JSON object by serializing it to text and parsing that text back.
 */
using SimpleJSONExt;

public class JSONHelper {



    public JSONHelper() {
    }

    public static JSONClass CloneJson(JSONClass json) {

        var objectForCloning = JSONNode.Parse(json.ToString()).AsObject;

        return objectForCloning;
    }

}
