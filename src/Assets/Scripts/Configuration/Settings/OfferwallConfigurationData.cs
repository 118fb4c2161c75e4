using UnityEngine;

[CreateAssetMenu(menuName = "Settings/Offerwall")]
public class OfferwallConfigurationData : ScriptableObject
{
    [SerializeField, Header("Test Settings")]
    private bool _useTestSid = false;

    [SerializeField, Header("Settings")]
    private string _iosAppId = string.Empty;
    [SerializeField]
    private string _androidAppId = string.Empty;
    [SerializeField]
    private string _stageEventName = string.Empty;
    [SerializeField]
    private string _prodEventName = string.Empty;

    [SerializeField]
    private string _testSid = string.Empty;

    public string appId
    {
        get
        {
#if UNITY_IOS
            return _iosAppId;
#else
            return _androidAppId;
#endif
        }
    }
    public string eventName { get { return _prodEventName; } }
    public bool useTestSid { get { return _useTestSid; } }
    public string testSid { get { return _useTestSid ? _testSid : string.Empty; } }
}
