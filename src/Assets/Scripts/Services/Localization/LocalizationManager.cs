/*
 * Holds the single process-wide localization state. Init creates the instance with its metadata,
 * SetLibrary picks the active language table, and GetLocalized answers key lookups from that
 * table. Instance throws until Init has run, and GetLocalized throws until a library is set, so
 * startup must call Init and then SetLibrary before any localized text is read. Subscribers to
 * onLocalizationChanged are told whenever the active library actually changes.
 */
using UnityEngine;

namespace SoltaVex.Services.Localization
{
    public class LocalizationManager
    {
        #region Static Members

        private static LocalizationManager _instance;

        public static LocalizationManager Instance
        {
            get
            {
                if (_instance == null) throw new System.NullReferenceException("[LocalizationManager] An attempt to access runtime Locaization was made before calling LocalizationManager.Init");
                return _instance;
            }
        }

        public static void Init(LocalizationMetaData data)
        {
            // Calling Init again replaces the instance, dropping its library and any event
            // subscribers.
            _instance = new LocalizationManager();
            _instance._metaData = data;
        }

        #endregion

        #region Public Properties

        public delegate void LocalizationChanged(LocalizationLibrary library);
        public event LocalizationChanged onLocalizationChanged;
        

        private LocalizationMetaData _metaData;
        public LocalizationMetaData metaData
        {
            get
            {
                return _metaData;
            }
        }

        private LocalizationLibrary _currentLibrary;

        /// <summary>
        /// Returns the current libary.
        /// </summary>
        public LocalizationLibrary currentLibrary
        {
            get
            {
                return _currentLibrary != null ? _currentLibrary : null;
            }
        }

        /// <summary>
        /// Replaces the current library with a new one.
        /// </summary>
        /// <param name="library"></param>
        public void SetLibrary ( LocalizationLibrary library )
        {
            // Setting the same library again does nothing. Setting null is accepted and notifies
            // subscribers with null.
            if( library != _currentLibrary )
            {
                _currentLibrary = library;
                if( onLocalizationChanged != null )
                    onLocalizationChanged( _currentLibrary );
            }
        }

        public LocalizationLanguage currentLanguage
        {
            get
            {
                return _currentLibrary != null ? _currentLibrary.language : null;
            }
        }

        #endregion

        #region Constructors

        private LocalizationManager () { }

        #endregion

        #region Public Interface

        public string GetLocalized(string guid)
        {
            if (_currentLibrary != null)
            {
                return _currentLibrary[guid];
            }

            throw new System.NullReferenceException ("[LocalizationManager] Attempt to get localized string when no LocalizationLibrary has been set!");
        }

        #endregion
    }
}
