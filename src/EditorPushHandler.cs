/*
 * No-op push handler used off Android, so every push call does nothing.
 */
using UnityEngine;

public class EditorPushHandler : IPushHandler{

    public void Register(){}

    public void OnApplicationPause(bool paused) {}

    public void EnableDebugMode() {}
}
