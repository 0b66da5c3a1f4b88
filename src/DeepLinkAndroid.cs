/*
 * Wraps a Java deep link proxy that is created with the listener GameObject name and callback
 * method name. Any failure during construction is rethrown as a FileNotFoundException, and
 * CheckForMessage asks the proxy to check whether a deep link opened the app.
 */
using UnityEngine;

public class DeepLinkAndroid : IDeepLinkHandler {
    private AndroidJavaObject deepLinker;

    public DeepLinkAndroid(string gameListenerName, string methodName) {
        try {
            deepLinker = new AndroidJavaObject("com.wellatro.deeplinker.DeeplinkProxy", gameListenerName, methodName);
        } catch (System.Exception) {
            throw new System.IO.FileNotFoundException("WELLATRO deeplink jar not found. Do you have it in your plugin folder?");
        }
    }

    #region IDeepLink implementation
    public void CheckForMessage() {
        deepLinker.Call("CheckIfDeeplinkOpened");
    }
    #endregion
}
