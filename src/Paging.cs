/*
 * Reads the before and after cursors from a Graph API reply's paging object. It returns a Paging
 * only when paging has both cursors and next, and cursors holds string values for before and
 * after; otherwise it returns null. So a last page with cursors but no next link gives null, and
 * callers treat that as having no further page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Paging
{
    public string before { get; set; }
    public string after { get; set; }
    
    public static Paging FromJSON(Dictionary<string, object> parameters)
    {
        if (parameters.ContainsKey("paging"))
        {
            Dictionary<string, object> pagingValueDict = (Dictionary<string, object>) parameters["paging"];

            Debug.Log("got paging");
            // Requiring next means cursors alone are ignored on the final page.
            if (pagingValueDict.ContainsKey("cursors") && pagingValueDict.ContainsKey("next"))
            {
                
                Dictionary<string, object> cursorsValueDict = (Dictionary<string, object>) pagingValueDict["cursors"];
                    
                Debug.Log("got cursors");
                if (cursorsValueDict.ContainsKey("before") && cursorsValueDict.ContainsKey("after"))
                {
                    Debug.Log("got g & a keys");
                    // A non-string cursor throws an InvalidCastException here, which is logged,
                    // and null is returned; the earlier cast of cursors sits outside this try.
                    try
                    {
                        Paging paging = new Paging();

                        paging.before = (string) cursorsValueDict["before"];
                        paging.after = (string) cursorsValueDict["after"];
                        Debug.Log("created paging");

                        return paging;
                    }
                    catch (Exception e)
                    {
                        Debug.Log("ex: " + e.Message + " stack: " + e.StackTrace);
                        return null;
                    }
                }
            }
        }

        return null;
    }
}
