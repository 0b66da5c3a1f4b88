/*
 * Parses a Graph API albums response into Album objects. Each entry needs a string id, a
 * cover_photo object with an id, and a name, while count is optional. Any entry missing a required
 * field or holding a wrong type throws inside the try and is skipped, so the result can be shorter
 * than data.
 */
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;

public class FBAlbums
{

    public List<Album> albums;
    public Paging paging { get; set; }

    public static FBAlbums FromJSON(string json)
    {
        FBAlbums album = new FBAlbums();
        album.albums = new List<Album>();
        // Only per-entry failures are caught; this cast and the one on data sit outside the try.
        Dictionary<string, object> parameters = (Dictionary<string, object>) Json.Deserialize(json);

        if (parameters.ContainsKey("data"))
        {
            List<object> dataValueDictionary = (List<object>) parameters["data"];
            Debug.Log("data count: " + dataValueDictionary.Count);
            // With no data key or an empty list, the result is an empty list, not null.
            if (dataValueDictionary.Count > 0)
            {
              
              for (int i = 0; i < dataValueDictionary.Count; i++)
              {
                    try
                    {
                        Dictionary<string, object> dataValueDict = (Dictionary<string, object>) dataValueDictionary[i];
                        Album a = new Album();
                        a.id = (string)dataValueDict["id"];
                        Debug.Log("album id "+ a.id);
                        
                        Dictionary<string, object> coverValues = (Dictionary<string, object>)dataValueDict["cover_photo"];
                        Debug.Log("got cover dict");

                        a.cover_photo = (string)coverValues["id"];
                      
                        a.name = (string)dataValueDict["name"];
                        Debug.Log("album.name " + a.name);

                        // Logged before count is read, so it shows 0.
                        Debug.Log ("count " + a.count);
                        if (dataValueDict.ContainsKey("count"))
                        {
                            // ToString then int.Parse accepts whatever numeric type the JSON
                            // parser produced; a value beyond int range throws and drops the
                            // entry.
                            string cString = dataValueDict["count"].ToString();
                            a.count = int.Parse(cString);
                            Debug.Log("count2 " + dataValueDict["count"].ToString());
                        }
                        else
                        {
                            Debug.Log("no key count");
                        }

                        
                        album.albums.Add(a);
                        Debug.Log("added album : " + a.name + " c: " + a.count);
                    }
                    catch (Exception e)
                    {
                        Debug.Log("error creating fb album");
                    }                  
                }
            }
        }

        return album;
    }

    public class Album
    {
        public string id {get; set;}
        public string name {get; set;}
        public int count {get; set;}
        public string cover_photo {get; set;}
    }
}
