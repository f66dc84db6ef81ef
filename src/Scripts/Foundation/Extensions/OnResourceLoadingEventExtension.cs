/// <summary>
/// Lets a loading callback be invoked without a null check; a null callback does nothing.
/// </summary>
public static class OnResourceLoadingEventExtension
{
    public static void InvokeSafe(this ResourceCacheMgr.OnResourceLoadingEvent callback, string asset, ResourceCacheMgr.ResourceLoadingEvent loadingEvent)
    {
        if (callback == null)
        {
            return;
        }
        callback(asset, loadingEvent);
    }
}
