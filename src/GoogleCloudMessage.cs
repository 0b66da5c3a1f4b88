/*
 * Android push handler driving a Java notification object: the constructor creates it, Register
 * passes the project id and callback object name, and pause state and debug mode are forwarded as
 * Java calls.
 */
using UnityEngine;
using System.IO;

public class GoogleCloudMessage : IPushHandler{


    AndroidJavaObject pushProxy;
    bool foundJavaClass = false;
    string googleProjectId;
    string objectName;

    public GoogleCloudMessage(string projectId, string gameObjectName){
        googleProjectId = projectId;
        objectName = gameObjectName;
        // A failed Java object creation is rethrown as FileNotFoundException, so a constructed
        // instance always has pushProxy set and foundJavaClass true.
        try
        {
            pushProxy = new AndroidJavaObject("com.wellatro.pnotifications.PushNotifications");
            foundJavaClass = true;
        }
        catch (System.Exception)
        {
            throw new FileNotFoundException("WELLATRO gcm jar not found. Do you have it in your plugin folder?");
        }
    }

    public void Register()
    {
        if (!foundJavaClass)
        {
            return;
        }
        // objectName is the scene object the Java side sends callbacks to. It must match the
        // object holding WELLATROPushNotifications.
        pushProxy.Call("init", googleProjectId, objectName);
    }

    public void OnApplicationPause(bool paused)
    {
        if (!foundJavaClass)
        {
            return;
        }
        // Paused maps to onPause, resumed to onResume.
        if (paused)
        {
            pushProxy.Call("onPause");
        }
        else
        {
            pushProxy.Call("onResume");    
        }
    }

    public void EnableDebugMode()
    {
        if (!foundJavaClass)
        {
            return;
        }
        pushProxy.Call("enableTest");
    }
}
