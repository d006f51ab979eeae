using System;
using System.Text;
using JsonFx.Json;
using System.IO;
using UnityEngine;
using System.Linq;

/// <summary>
/// モデルの基底クラス
/// </summary>
public class Model
{
    public string _id;

    /// <summary>
    /// Runs the subclass hook only when parsing produced an object. Parse errors are not caught
    /// here, unlike in CreateObject.
    /// </summary>
    public static T CreateObjectFromJsonString<T>(string jsonString) where T : Model
    {
        var result = JsonReader.Deserialize<T>(jsonString);
        if (result != null)
        {
            result.DeserializedPostProcess();
        }
           
        return result;
    }

    public static T CreateObjectFromFile<T>(string path) where T : Model
    {
        T result = null;
        // A missing or empty file returns null instead of throwing a parse error.
        string contents = Utility.LoadFile(path);
        if (!string.IsNullOrEmpty(contents))
        {
            result = CreateObjectFromJsonString<T>(contents);
        }

        return result;
    }

    /// <summary>
    /// Override this method to post-process after deserialized an object from json string
    /// </summary>
    public virtual void DeserializedPostProcess()
    {

    }

    public void Save(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            Debug.LogWarning("Could not save a model without file path");
            return;
        }

        // Writes the same JSON that ToString produces.
        string contents = ToString();
        Utility.SaveFile(path, contents);
    }

    // serialize the model as a json string
    public override string ToString()
    {
        return JsonWriter.Serialize(this);
    }

    /*
	 * Save model inforamation to PlayerPrefs.
     * JSON is used for storing model information.
	 */
    public bool save(String name = "")
    {
        if (string.IsNullOrEmpty(name))
        {
            name = this.GetType().FullName;
        }

        PlayerPrefs.SetString(name, this.ToString());
        // Flushes to disk right away so the data survives a crash.
        PlayerPrefs.Save();
        return true;
    }

    /*
     * get data from PlayerPrefs.
     * @return data from PlayerPrefs.
     */
    public static T restore<T>(String path = null)
    {
        var filePath = path;
        if (string.IsNullOrEmpty(filePath))
        {
            filePath = typeof(T).FullName;
        }

        // A missing key gives null. CreateObject then logs the parse error and returns default.
        string json = PlayerPrefs.GetString(filePath, null);
        return CreateObject<T>(json);
    }

    public bool reloadFromSave()
    {
        return false;
    }

    /*
     * sync data.
     */
    public bool syncWithServer()
    {
        return true;
    }

    /*
     * create current model object from a json data
     */
    public T LoadObject<T>(String apiUrl, String[] param)
    {
        T result;
        result = default(T);

        string json = String.Empty;
        result = CreateObject<T>(json);
        return result;
    }

    /// <summary>
    /// Any deserialization exception is logged and gives default(T), so callers must check for
    /// null.
    /// </summary>
    public static T CreateObject<T>(String json)
    {
        T result;
        result = default(T);
        //create model object from json
        try
        {
            result = JsonReader.Deserialize<T>(json);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        return result;
    }

    /*
     * get json string from a resource file.
     * @Return json string of the object.
     */
    private static string getJsonString(String id)
    {
        string result = null;
        result = readDataFile(id);
        return result;
    }

    /*
     * @return text of the resource file.
     */
    public static string readDataFile(string fileName)
    {
        // get json data from file name as string object
        StringReader sReader = null;

        // Throws a NullReferenceException when no TextAsset exists at that Resources path.
        TextAsset t = (TextAsset)Resources.Load(fileName, typeof(TextAsset));
        sReader = new StringReader(t.text);

        string jsonModel = sReader.ReadToEnd();

        return jsonModel;
    }

    /*
     * 汎用的なモデルデータのValidation
     * @return バリデーションをパスした場合はtrue、しなかった場合はfalse
     */
    public virtual bool Validate()
    {
        return true;
    }
}
