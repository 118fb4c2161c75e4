using System;
using System.Collections;
using SoltaVex.Core;
using SoltaVex.Services.Mentor;
using UnityEngine;

/// <summary>
/// The root of a running game: holds the loaded user, the game's settings and its lifetime events.
/// The real game (<see cref="GameController"/>) and the headless simulator derive from it.
/// </summary>
public class BaseGameController : MonoBehaviour
{
    /// <summary>
    /// Settings of the running game.
    /// </summary>
    [Serializable]
    public class GameSettings
    {
        [Tooltip("When set, the user's data is not saved")]
        [SerializeField] private bool _blockSaving = false;

        [Tooltip("Seconds between two saves of the user's data")]
        [SerializeField] private float _localSaveAttemptSeconds = 30f;

        [Tooltip("Shows the debug text of the businesses on the map")]
        [SerializeField] private bool _showBusinessDebugText = false;

        public bool blockSaving { get { return _blockSaving; } set { _blockSaving = value; } }
        public float localSaveAttemptSeconds { get { return _localSaveAttemptSeconds; } }
        public bool showBusinessDebugText { get { return _showBusinessDebugText; } }
    }

    /// <summary>
    /// Settings that differ between builds: the analytics configuration of the game and of the simulator.
    /// </summary>
    [Serializable]
    public class BuildSettings
    {
        [SerializeField] private MentorConfig _mentorConfig = new MentorConfig();
        [SerializeField] private MentorConfig _simulatorMentorConfig = new MentorConfig();

        public MentorConfig GetConfig()
        {
            return _mentorConfig;
        }

        public MentorConfig GetSimulatorConfig()
        {
            return _simulatorMentorConfig;
        }
    }

    #region Serialized Fields
    [SerializeField] private GameSettings _settings = new GameSettings();
    [SerializeField] private BuildSettings _buildSettings = new BuildSettings();

    [Header("Audio")]
    [SerializeField, WeakReference] private ResourcesReferenceAudioClip _gameMusicLoop = new ResourcesReferenceAudioClip();
    [SerializeField, WeakReference] private ResourcesReferenceAudioClip _seasonTitleStinger = new ResourcesReferenceAudioClip();
    #endregion

    #region Events
    public event Action<bool> onApplicationPause;
    public event Action onApplicationQuit;
    public event Action onInitialized;
    #endregion

    #region Properties
    public static BaseGameController instance { get; private set; }

    public User user { get; protected set; }

    public bool isInitialized { get; protected set; }

    public GameSettings settings { get { return _settings; } }

    public BuildSettings buildSettings { get { return _buildSettings; } }

    public ResourcesReferenceAudioClip gameMusicLoop { get { return _gameMusicLoop; } }

    public ResourcesReferenceAudioClip seasonTitleStinger { get { return _seasonTitleStinger; } }
    #endregion

    #region Unity Messages
    protected virtual void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);

        // Starts the asset manager, which loads the asset bundles (DataManager waits for the "data" bundle among them); it stays across scenes, as this controller does.
        DontDestroyOnLoad(AssetManager.Instance.gameObject);
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Puts the running game back to its starting state. Games that can be reset override this.
    /// </summary>
    public virtual void ResetGame()
    {
        SoltaVex.Services.Debugging.Debug.LogWarning(GetType().Name + " can't reset the game");
    }
    #endregion

    #region Protected Methods
    protected void InvokeOnInitialized()
    {
        if (onInitialized != null)
        {
            onInitialized();
        }
    }

    protected void InvokeOnApplicationPause(bool paused)
    {
        if (onApplicationPause != null)
        {
            onApplicationPause(paused);
        }
    }

    protected void InvokeOnApplicationQuit()
    {
        if (onApplicationQuit != null)
        {
            onApplicationQuit();
        }
    }
    #endregion
}
