/*
 * Copies an image through PlayerPrefs. Start runs a coroutine that loads a PNG from the project's
 * Resources/Deck folder, re-encodes it and stores it as a Base64 string under one key, with its
 * width and height under two more. Update later reads that entry back into a texture and writes it
 * as a file under the data path. The fileWritten flag, cleared at the end of each save, makes
 * Update do that write once per save.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ImageSaver : MonoBehaviour {

    public Texture2D test;
    WWW www;
    bool fileWritten;

	// Use this for initialization
	void Start () {
        StartCoroutine(SaveTexture("monster_1", "bar"));
	}

    public IEnumerator SaveTexture(string imageName, string saveAs) {
        // The path is made into a file URL so WWW can read a local file; the yield on the next
        // line waits until the load has finished.
        WWW www = new WWW("file://" + Application.dataPath + "//Resources//Deck//" + imageName + ".png");
        yield return www;
        if(!string.IsNullOrEmpty(www.error) || www.texture == null) {
            Debug.Log(www.error);
            yield break;
        }
        Debug.Log("success");
        Texture2D tex = www.texture;
        byte[] byteArray = tex.EncodeToPNG();
        // Width and height go into keys with _w and _h suffixes beside the Base64 image, and
        // RetriveTexture reads all three using the same base name.
        PlayerPrefs.SetString(saveAs, System.Convert.ToBase64String(byteArray));
        PlayerPrefs.SetInt(saveAs + "_w", tex.width);
        PlayerPrefs.SetInt(saveAs + "_h", tex.height);
        fileWritten = false;
    }

    public Texture2D RetriveTexture(string savedImageName) {
        string imageString = PlayerPrefs.GetString(savedImageName);
        int width = PlayerPrefs.GetInt(savedImageName + "_w");
        int height = PlayerPrefs.GetInt(savedImageName + "_h");
        byte[] byteArray = System.Convert.FromBase64String(imageString);
        // The stored size only sets the starting texture; LoadImage resizes it to the dimensions
        // held in the PNG data.
        Texture2D returnTexture = new Texture2D(width, height);
        returnTexture.LoadImage(byteArray);
        return returnTexture;
    }

    public void SaveTextureToFile(Texture2D texture, string filename){
        byte[] bytes = texture.EncodeToPNG();
		Debug.Log(Application.dataPath + "/" + filename);
        // FileMode.Create replaces any existing file of that name.
        var file = System.IO.File.Open(Application.dataPath + "/" + filename, System.IO.FileMode.Create);
        var binary = new System.IO.BinaryWriter(file);
        binary.Write(bytes);
        file.Close();
    }
    
        void Update () {
        // Runs every frame, but the preference is decoded and the file written only once after each
        // save, and not before the preference exists.
        if (fileWritten || !PlayerPrefs.HasKey("bar")) {
            return;
        }
        fileWritten = true;
        test = RetriveTexture("bar");
        SaveTextureToFile(test, "fyq");
        }
}
