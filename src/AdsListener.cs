/// <summary>
/// Callbacks for a rewarded ad: watched through, or not rewarded.
/// </summary>
public interface AdsListener
{
    void OnCompleteVideoWatch();
    void OnSkippedVideo();
}
