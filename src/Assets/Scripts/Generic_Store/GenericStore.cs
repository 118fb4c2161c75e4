/*
 * A lazily created singleton that holds the root GSObject and moves it to and from registered
 * IStoreService instances, which are split into local and remote lists. Initialize must run before
 * any load or save, or those calls only log an error. Load asks remote services when connected,
 * then local ones, one at a time. Each call is handed to ThreadUtility.RunOnMainThread, and the
 * loading thread waits for its callback; CompareData keeps the winning snapshot, and AfterLoad
 * hooks then run. Saves do nothing unless a dirty flag is set by GSObject.SetProperty or Set. A
 * save stamps lastModified, runs BeforeSave hooks and writes to local then remote services, either
 * inline or on a worker thread.
 */
using SoltaVex.Core;
using SoltaVex.Services.Debugging;
using LitJson;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Debug = SoltaVex.Services.Debugging.Debug;

namespace SoltaVex.GenericStore
{
    public class GenericStore
    {
        private List<Action> _transformDataActions = new List<Action>();

        private List<IStoreService> _remoteServices = new List<IStoreService>();
        private List<IStoreService> _localServices  = new List<IStoreService>();

        /// <summary>
        /// Per-type factories used in place of the parameterless constructor. Dictionary.Add throws
        /// if a type is registered twice.
        /// </summary>
        private Dictionary<Type, Func<GSObject>> _initializationCallbacks = new Dictionary<Type, Func<GSObject>>();

        private static GenericStore _instance;
        /// <summary>
        /// Created on first access, so GSObject.SetProperty can reach the store without any setup
        /// call.
        /// </summary>
        public static GenericStore instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GenericStore();
                }
                return _instance;
            }
        }

        public GenericStore() { }

        private bool _isInitialized;
        /// <summary>
        /// Set by SetDirty or Set and cleared by Save once a write is started. While false, Save
        /// only reports success.
        /// </summary>
        private bool _isDirty;

        //we set as dirty within in the internal GSObject so we can mark the top level as dirty regardless of external access tools
        internal void SetDirty(GSObject data)
        {
            if (data == null)
            {
                return;
            }
            _isDirty = true;
        }

        public const string KEY_DATA_VERSION = "data_version";

        public GSObject data
        {
            get
            {
                return _data;
            }
        }

        /// <summary>
        /// Persisted in PlayerPrefs and read as 0 when absent. The setter saves PlayerPrefs
        /// immediately.
        /// </summary>
        private int dataVersion
        {
            get
            {
                return PlayerPrefs.GetInt(KEY_DATA_VERSION, 0);
            }
            set
            {
                PlayerPrefs.SetInt(KEY_DATA_VERSION, value);
                PlayerPrefs.Save();
            }
        }

        private GSObject _data;

        /// <summary>
        /// Parses the lastModified value that PrepareSave stores, through its string form. It
        /// yields DateTime.MinValue when nothing is loaded or the key is absent.
        /// </summary>
        public DateTime LastSavedTime
        {
            get
            {
                if (_data == null)
                {
                    return DateTime.MinValue;
                }

                if (!_data.data.ContainsKey("lastModified"))
                {
                    return DateTime.MinValue;
                }

                return DateTime.Parse(_data.data["lastModified"].ToString());
            }
        }

        #region Initialization Callbacks

        //Make a callback funtion to handle initialization of your GSObject subclass T
        public void AddInitializationCallback(Type type, Func<GSObject> callback)
        {
            _initializationCallbacks.Add(type, callback);
        }

        //Remove the initialization callback for type T
        public void RemoveInitializationCallback(Type type)
        {
            _initializationCallbacks.Remove(type);
        }

        /// <summary>
        /// A registered callback wins; otherwise the parameterless constructor is used, and `as`
        /// yields null for a type that is not a GSObject.
        /// </summary>
        internal GSObject InstantiateType(Type type)
        {
            if (_initializationCallbacks.ContainsKey(type))
            {
                return _initializationCallbacks[type].Invoke();
            }

            return Activator.CreateInstance(type) as GSObject;
        }

        internal GSObject InstantiateType<T>() where T : GSObject
        {
            Type type = typeof(T);
            if (_initializationCallbacks.ContainsKey(type))
            {
                return _initializationCallbacks[type].Invoke();
            }

            return Activator.CreateInstance<T>() as GSObject;
        }

        #endregion Initialization Callbacks

        //adds a local or remote save/load service for the store. Will not add initial save/load data
        //mid-app runtime. This should be called before initialization or between sessions
        public void AddStoreService(IStoreService service)
        {
            // isRemote decides the list, which controls load order and whether the service is
            // skipped while offline.
            if (service.isRemote)
            {
                _remoteServices.Add(service);
            }
            else
            {
                _localServices.Add(service);
            }

            //if there's already data, save it to the new service
            if (_data != null)
            {
                // Pushes already-loaded data to the new service; a failure is only logged.
                service.Save(_data,
                (error) =>
                {
                    if (error != null)
                    {
                        Debug.Log("Error adding new service: " + error.message);
                    }
                });
            }
        }

        //performs the transform data functions passed to Initialize, starting with the data
        //version's index and incrementing the data version after every transform
        private bool TransformData()
        {
            int startingVersion = dataVersion;
            int newVersion      = _transformDataActions.Count;
            bool transformed    = _transformDataActions.Count > startingVersion;
            if (transformed)
            {
                for (int i = startingVersion; i < newVersion; ++i)
                {
                    _transformDataActions[i].Invoke();
                }
                dataVersion = newVersion;
            }
            return transformed;
        }

        /// <summary>
        /// Replaces any earlier action list, and passing null leaves it empty. Setting
        /// _isInitialized here is what unblocks the load and save entry points.
        /// </summary>
        public void Initialize(params Action[] transformDataActions)
        {
            _isInitialized           = true;
            _transformDataActions    = new List<Action>();
            if (transformDataActions != null)
            {
                _transformDataActions = new List<Action>(transformDataActions);
            }
            
            ConnectionTester.OnConnectionStatusUpdate += HandleConnectionStatusUpdate;
        }

        private void HandleConnectionStatusUpdate(bool isConnected)
        {

        }

        #region Thread Cleanup

        private List<Thread> _threads = new List<Thread>();

        ~GenericStore()
        {
            foreach (var thread in _threads)
            {
                if (thread.IsAlive)
                {
                    thread.Abort();
                }
            }
            _threads.Clear();
        }

        #endregion Thread Cleanup

        #region Load

        /// <summary>
        /// Runs Load on a new thread that is tracked in _threads. The callback is still delivered
        /// through RunOnMainThread.
        /// </summary>
        public void LoadAsync(Action<GSError> onComplete, StoreServiceType type = StoreServiceType.Both)
        {
            if (!_isInitialized)
            {
                Debug.LogError("Generic Store has not been initialized");
                var error = new GSError(GSErrorType.LoadFailed, "Generic Store has not been initialized");
                if (onComplete != null)
                {
                    onComplete(error);
                }
                return;
            }

            var thread = new Thread(() =>
            {
                Load(onComplete, type);
            });
            thread.Start();
            _threads.Add(thread);
        }

        public void LoadSync(Action<GSError> onComplete, StoreServiceType type = StoreServiceType.Both)
        {
            if (!_isInitialized)
            {
                Debug.LogError("Generic Store has not been initialized");
                var error = new GSError(GSErrorType.LoadFailed, "Generic Store has not been initialized");
                if (onComplete != null)
                {
                    onComplete(error);
                }
                return;
            }

            // Runs Load on the caller's thread, so the caller waits while Load waits on each
            // service callback.
            Load(onComplete, type);
        }

        private void Load(Action<GSError> onComplete, StoreServiceType type)
        {
            // Starts from an empty object, so CompareData always has a non-null fallback to
            // return.
            GSObject data = new GSObject();
            GSError  error = null;

            Debug.Log("isConnected: " + ConnectionTester.isConnected);

            // Remote services are used only when the tester reports a connection and the type
            // includes the Remote bit.
            if (ConnectionTester.isConnected && (type & StoreServiceType.Remote) != 0)
            {
                for (int i = 0; i < _remoteServices.Count; ++i)
                {
                    Debug.Log("Loading Remote: " + _remoteServices[i]);

                    bool isDone = false;
                    ThreadUtility.RunOnMainThread(() =>
                        _remoteServices[i].Load((obj, err) =>
                        {
                            data = CompareData(obj, data);
                            // Keeps the first error reported and ignores later ones.
                            error = (error == null) ? err : error;
                            isDone = true;
                        })
                    );
                    while (!isDone) { };
                }
            }
            if ((type & StoreServiceType.Local) != 0)
            {
                for (int i = 0; i < _localServices.Count; ++i)
                {
                    Debug.Log("Loading Local: " + _localServices[i]);

                    bool isDone = false;
                    ThreadUtility.RunOnMainThread(() =>
                        _localServices[i].Load((obj, err) =>
                        {
                            // A tampered local save contributes no data, and its error replaces
                            // any earlier one.
                            if (err != null && err.type == GSErrorType.SaveTampered)
                            {
                                error = err;
                            }
                            else
                            {
                                data = CompareData(obj, data);
                                error = (error == null) ? err : error;
                            }
                            isDone = true;
                        })
                    );
                    while (!isDone) { };
                }
            }

            // If nothing was loaded at all and the only problem was tampering, the error is
            // dropped so the app starts with empty data and no error.
            if (data.data.Count == 0 && error != null && error.type == GSErrorType.SaveTampered)
            {
                error = null;
            }

            _data = data;

            if (_data != null)
            {
                // AfterLoad hooks run on the main thread, and overrideOnLoad is then removed so
                // the flag is not written back on the next save.
                ThreadUtility.RunOnMainThread(() =>
                        {
                            var gsObjects = _data.GetAllGSObjects();
                            foreach (var gsObject in gsObjects)
                            {
                                gsObject.AfterLoad();
                            }

                            if (_data.data.ContainsKey("overrideOnLoad"))
                            {
                                _data.data.Remove("overrideOnLoad");
                            }
                        }
                    );
                
            }
            else
            {
                error = error ?? new GSError(GSErrorType.LoadFailed, "Could not load data");
            }

            if (onComplete != null)
            {
                ThreadUtility.RunOnMainThread(() => { onComplete(error); });
            }
        }

        /// <summary>
        /// Order of rules: a true overrideOnLoad wins, with first checked before second. Next, a
        /// side lacking lastModified loses. Otherwise the strictly later time wins. Load passes the
        /// newly loaded object as first and the current winner as second, so equal times keep the
        /// earlier service's data. For example, 10:00 against 10:00 keeps second, while 10:05
        /// against 10:00 picks first.
        /// </summary>
        private GSObject CompareData(GSObject first, GSObject second)
        {
            if (first != null && first.data != null && first.data.ContainsKey("overrideOnLoad") && (bool)first.data["overrideOnLoad"])
            {
                return first;
            }

            if (second != null && second.data != null && second.data.ContainsKey("overrideOnLoad") && (bool)second.data["overrideOnLoad"])
            {
                return second;
            }

            if (first == null || first.data == null || !first.data.ContainsKey("lastModified"))
            {
                return second;
            }

            if (second == null || second.data == null || !second.data.ContainsKey("lastModified"))
            {
                return first;
            }

            return DateTime.Parse(first.data["lastModified"].ToString()) > DateTime.Parse(second.data["lastModified"].ToString()) ? first : second;
        }

        #endregion Load

        #region Save

        //Asynchronously saves data
        public void SaveAsync(Action<GSError> onComplete, StoreServiceType type = StoreServiceType.Both)
        {
            // When not initialized, this returns without calling onComplete.
            if (!_isInitialized)
            {
                Debug.LogError("Generic Store has not been initialized");
                return;
            }

            Save(onComplete, type);
        }

        //Synchronous save call. Used in instances like when the player is quitting the game
        public void SaveSync(StoreServiceType type = StoreServiceType.Local)
        {
            if (!_isInitialized)
            {
                Debug.LogError("Generic Store has not been initialized");
                return;
            }

            Save(null, type, sync: true);
        }

        private void PrepareSave()
        {
            // Written straight into the dictionary rather than through SetProperty, so stamping
            // does not mark the store dirty. This needs _data to exist, so a load must come first.
            _data.data["lastModified"] = DateTime.Now;

            if (data != null)
            {
                var gsObjects = data.GetAllGSObjects();
                foreach (var gsObject in gsObjects)
                {
                    gsObject.BeforeSave();
                }
            }
        }

        private void Save(Action<GSError> onComplete, StoreServiceType type, bool sync = false)
        {
            // When nothing changed, onComplete gets null at once on the calling thread.
            if (!_isDirty)
            {
                if (onComplete != null)
                {
                    onComplete(null);
                }
                return;
            }

            PrepareSave();

            if (sync)
            {
                ThreadSafeSave(type, _data, onComplete);
            }
            else
            {
                // Shallow snapshot: later top-level key changes on the main thread do not reach
                // the worker, but nested GSObjects and lists are shared.
                GSObject copiedData = new GSObject(_data);

                var thread = new Thread(() => 
                {
                    ThreadSafeSave(type, copiedData, onComplete); 
                });

                thread.Start();
                _threads.Add(thread);
            }

            // Cleared as soon as the write has been started, not when it finishes.
            _isDirty = false;
        }

        /// <summary>
        /// Writes local services before remote ones. The reported error prefers the local one, so a
        /// remote error surfaces only when every local save succeeded.
        /// </summary>
        private void ThreadSafeSave(StoreServiceType type, GSObject data, Action<GSError> onComplete)
        {
            GSError localError = null;
            if ((type & StoreServiceType.Local) != 0)
            {
                localError = SaveLocal(data);
            }
            GSError remoteError = null;
            if ((type & StoreServiceType.Remote) != 0)
            {
                remoteError = SaveRemote(data);
            }

            if (onComplete != null)
            {
                // The result is handed to RunOnMainThread, so even the synchronous path delivers
                // the callback through it rather than calling it directly.
                ThreadUtility.RunOnMainThread(() => { onComplete(localError != null ? localError : remoteError); });
            }
        }

        private GSError SaveRemote(GSObject data)
        {
            GSError error = null;
            // Services are called in turn, and the loop waits for each callback before moving on.
            // The first error is kept.
            for (int i = 0; i < _remoteServices.Count; ++i)
            {
                bool isDone = false;
                _remoteServices[i].Save(data, (err) =>
                {
                    error = (error == null) ? err : error;
                    isDone = true;
                });
                while (!isDone) { };
            }
            return error;
        }

        private GSError SaveLocal(GSObject data)
        {
            GSError error = null;
            // Same sequence as SaveRemote, over the local list.
            for (int i = 0; i < _localServices.Count; ++i)
            {
                bool isDone = false;
                _localServices[i].Save(data, (err) =>
                {
                    error = (error == null) ? err : error;
                    isDone = true;
                });
                while (!isDone) { };
            }
            return error;
        }
        #endregion Save

        #region Convenience Functions

        /// <summary>
        /// These helpers operate on the root object with an explicit key instead of the caller's
        /// member name.
        /// </summary>
        public T Get<T>(string key) where T : GSObject
        {
            return _data.GetProperty<T>(key);
        }

        public T Get<T>(T defaultValue, string key) where T : GSObject
        {
            return _data.GetProperty(defaultValue, key);
        }

        public T Get<T>(Func<T> defaultValueConstructor, string key) where T : GSObject
        {
            return _data.GetProperty(defaultValueConstructor, key);
        }

        public void Set<T>(string key, T data) where T : GSObject
        {
            // != compares GSObject references. The lookup itself stores null under a missing key
            // through SetProperty, which also marks the store dirty.
            if (!_isDirty && _data.GetProperty<T>(key) != data)
            {
                _isDirty = true;
            }
            _data.SetProperty<T>(data, key);
        }
        #endregion Convenience Functions
    }
}
