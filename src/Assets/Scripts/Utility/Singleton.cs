/*
 * Provides one shared instance per type argument. Singleton<T> creates a plain object lazily on
 * first access, while SingletonComponent<T> registers the first component to wake and keeps its
 * game object across scene loads. Static fields in a generic class are separate for each closed
 * type, so each T has its own instance.
 */
using System;
using UnityEngine;
using SoltaVex.Services.Debugging;
using Debug = SoltaVex.Services.Debugging.Debug;

namespace SoltaVex
{
    public class Singleton<T>
    {
        #region Fields

        static T _instance = default(T);

        #endregion

        #region Public Methods

        #endregion

        #region Public Properties

        public static T instance
        {
            get
            {
                if(_instance == null)
                {
                    // Activator.CreateInstance<T> needs a public parameterless constructor and
                    // throws without one.
                    _instance = Activator.CreateInstance<T>();
                }

                return _instance;
            }
        }

        #endregion
    }

    public class SingletonComponent<T> : MonoBehaviour where T : MonoBehaviour
    {
        #region Fields

        static T _instance;

        #endregion

        #region Public Methods

        /// <summary>
        /// Subclasses that override Awake need to call base.Awake for the instance to be
        /// registered.
        /// </summary>
        protected virtual void Awake()
        {
            // Only the first component to wake registers; any later one logs an error and destroys
            // its whole game object, including the other components on it.
            if(_instance != null)
            {
                Debug.LogErrorFormat("Instance of type {0} already exist. This game object will be destroyed now.", typeof(T));

                Destroy(gameObject);
                return;
            }

            _instance = GetComponent<T>();
            // GetComponent<T> finds the T on this game object, normally the subclass itself, and
            // DontDestroyOnLoad keeps the object alive across scene loads.
            DontDestroyOnLoad(gameObject);
        }

        #endregion

        #region Public Properties

        public static T instance
        {
            get
            {
                // Before any instance has woken, this logs an error and returns null instead of
                // creating one.
                if(_instance == null)
                {
                    Debug.LogErrorFormat("Instance of type {0} does not exist", typeof(T));
                }

                return _instance;
            }
        }

        #endregion
    }
}
