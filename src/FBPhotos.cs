/*
 * Parses a Graph API photos response into FBPhoto entries, each with an id, a preview URL and the
 * raw images list. It also reads paging cursors from the same root object. GetImagePath later
 * picks, from a photo's images list, the source whose width is closest to the requested width.
 */
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;

public class FBPhotos
{
    public FBPhotos()
    {
        
    }
    
    public List<FBPhoto> photos { get; set; }
    
    public Paging paging { get; set; }
    
    public static FBPhotos FromJSON(string json)
    {
        FBPhotos photos = new FBPhotos();
        photos.photos = new List<FBPhoto>();
        Dictionary<string, object> parameters = (Dictionary<string, object>) Json.Deserialize(json);

        // With no data key the list stays empty, but paging is still read below.
        if (parameters.ContainsKey("data"))
        {
            List<object> dataValueDictionary = (List<object>) parameters["data"];
            Debug.Log("data count: " + dataValueDictionary.Count);
            if (dataValueDictionary.Count > 0)
            {
                for (int i = 0; i < dataValueDictionary.Count; i++)
                {
                    try
                    {
                        Dictionary<string, object> photoData = (Dictionary<string, object>) dataValueDictionary[i];
                        FBPhoto photo = new FBPhoto();
                        photo.id = (string)photoData["id"];

                        // Kept as raw JSON objects; GetImagePath parses widths and sources only
                        // when a full image is requested.
                        photo.fullImagesJsonData = (List<object>) photoData["images"];
                        
                        photo.preview = (string)photoData["picture"];

                        photos.photos.Add(photo);
                    }
                    catch (Exception e)
                    {
                        Debug.Log("error creating fb photo");
                    }                  
                }
            }
        }

        // Null unless the reply has a next page with both cursors; see Paging.FromJSON.
        photos.paging = Paging.FromJSON(parameters);
  
        return photos;
    }
    
    public class FBPhoto
    {
        
        public string id {get; set;}
        public string preview {get; set;}   
        public List<object> fullImagesJsonData { get; set; }
    }

    
    /// <summary>
    /// An entry is added to both lists only after width and source both parse, so the two lists
    /// stay index-aligned. A broken entry is skipped, and the method returns null if none parse.
    /// </summary>
    public static string GetImagePath(List<object> data, int width)
    {
        string path = null;
        List<int> widthArray = new List<int>();
        List<string> pathArray = new List<string>();
        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                Dictionary<string, object> dataValueDict = (Dictionary<string, object>) data[i];
                string widthString = dataValueDict["width"].ToString();
                string imagePath = dataValueDict["source"].ToString();

                int width0 = int.Parse(widthString);
                widthArray.Add(width0);
                pathArray.Add(imagePath);
            }
            catch (Exception e)
            {
                Debug.Log("error parsing image array item");
            }
        }

        if (widthArray.Count > 0)
        {
            int minWidthIndex = 0;
            // Starts at the maximum so the first entry always becomes the first candidate.
            int minDifference = Int32.MaxValue;
            for (int i = 0; i < widthArray.Count; i++)
            {
                int dif = Math.Abs(widthArray[i] - width);
                // Strict less-than keeps the earlier entry on ties. Widths 720, 960 and 1280 with
                // a target of 1000 give gaps of 280, 40 and 280, so 960 wins.
                if (dif < minDifference)
                {
                    minDifference = dif;
                    minWidthIndex = i;
                }
            }
            Debug.Log("image path: " + pathArray[minWidthIndex]);
            return pathArray[minWidthIndex];
        }
        else
        {
            Debug.Log("failed to parse width array");
        }
        return path;
    }
}
