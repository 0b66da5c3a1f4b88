/// <summary>
/// No-op handler that WELLATRODeepLink uses on platforms other than Android.
/// </summary>
public class DummyDeepLinkHandler : IDeepLinkHandler {
    #region IDeepLink implementation
    public void CheckForMessage() { }
    #endregion
}
