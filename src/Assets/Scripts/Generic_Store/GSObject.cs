/*
 * A dictionary-backed property bag whose entries are read and written by key, where the key
 * defaults to the calling member's name. List values are kept as List<object>. A per-key HashSet
 * mirror is built only the first time ListPropertyContains asks about that key, and after that the
 * list mutators keep it in step. SetProperty reports changes to the GenericStore singleton so the
 * store knows a save is needed. GetAllGSObjects walks the values, including list items, to collect
 * nested GSObjects; the store uses it to run the AfterLoad and BeforeSave hooks.
 */
using SoltaVex.Services.Debugging;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SoltaVex.GenericStore
{
    public class GSObject
    {
        public GSObject()
        {
            data = new Dictionary<string, object>();
        }

        /// <summary>
        /// Copies the entries into a new dictionary, so top-level keys are independent, but list
        /// and GSObject values are shared with the source. The list lookup cache is not copied and
        /// starts empty.
        /// </summary>
        public GSObject(GSObject objectToClone)
        {
            if (objectToClone == null)
            {
                data = new Dictionary<string, object>();
                return;
            }

            data = new Dictionary<string, object>(objectToClone.data);
        }

        private Dictionary<string, object> _data;
        public Dictionary<string, object> data
        {
            get
            {
                return _data;
            }

            set
            {
                _data = value;
            }
        }

        /// <summary>
        /// Per-key cache used for fast Contains checks. A key has an entry only after
        /// ListPropertyContains created it, so mutators that find no entry skip the set work.
        /// </summary>
        private Dictionary<string, HashSet<object>> _listPropertyLookup = new Dictionary<string, HashSet<object>>();

        /// <summary>
        /// Stores the given list itself rather than a copy, then rebuilds the cached set if one
        /// exists.
        /// </summary>
        internal void SetListProperty(List<object> value, string listProperty)
        {
            data[listProperty] = value;
            HashSet<object> set = GetHashSetForProperty(listProperty, false);
            if (set != null)
            {
                set.Clear();
                foreach (object item in value)
                {
                    set.Add(item);
                }
            }
        }

        public void ClearListProperty(string listProperty)
        {
            // A missing key gets a new empty list stored in data, so clearing also creates the
            // entry.
            List<object> list = data.ContainsKey(listProperty) ? data[listProperty] as List<object> : (data[listProperty] = new List<object>()) as List<object>;
            list.Clear();
            HashSet<object> set = GetHashSetForProperty(listProperty, false);
            if (set != null)
            {
                set.Clear();
            }
        }

        public void AddItemToListProperty<T>(T item, string listProperty)
        {
            // Adding to a missing key creates the list first, so the first add needs no setup.
            List<object> list = data.ContainsKey(listProperty) ? data[listProperty] as List<object> : (data[listProperty] = new List<object>()) as List<object>;
            list.Add(item);
            HashSet<object> set = GetHashSetForProperty(listProperty, false);
            if (set != null)
            {
                set.Add(item);
            }
        }

        /// <summary>
        /// List.Remove drops only the first match, so the set keeps the item while a duplicate
        /// remains. For example, removing a from [a, a] leaves [a], and the set still holds a.
        /// </summary>
        public void RemoveItemFromListProperty<T>(T item, string listProperty)
        {
            List<object> list = data[listProperty] as List<object>;
            list.Remove(item);
            HashSet<object> set = GetHashSetForProperty(listProperty, false);
            if (set != null && !list.Contains(item))
            {
                set.Remove(item);
            }
        }

        /// <summary>
        /// Returns a new list, so editing it does not change the stored data unless it is written
        /// back with SetListProperty.
        /// </summary>
        public List<T> GetListProperty<T>(string listProperty)
        {
            return GetEnumerableForListProperty<T>(listProperty).Cast<T>().ToList();
        }

        public void SetListProperty<T>(string listProperty, List<T> list)
        {
            data[listProperty] = list.Cast<object>().ToList();
            HashSet<object> set = GetHashSetForProperty(listProperty, false);
            if (set != null)
            {
                set.Clear();
                foreach (T item in list)
                {
                    set.Add(item);
                }
            }
        }

        /// <summary>
        /// Reads a copy, replaces one slot and writes the whole list back, which also rebuilds any
        /// cached set. An index outside the list throws from the List indexer.
        /// </summary>
        public void SetListPropertyItem<T>(string listProperty, int index, T value)
        {
            List<T> list = GetListProperty<T>(listProperty);
            list[index] = value;
            SetListProperty<T>(listProperty, list);
        }

        /// <summary>
        /// Deferred: nothing runs until enumeration, and at that point a missing key gets an empty
        /// list stored. Value-type items are converted with Convert.ChangeType, so a stored long 5
        /// read as int yields 5. Reference items not assignable to T are silently skipped.
        /// </summary>
        public IEnumerable<T> GetEnumerableForListProperty<T>(string listProperty)
        {
            object list = data.ContainsKey(listProperty) ? data[listProperty] : data[listProperty] = new List<object>();
            foreach (var item in list as IEnumerable)
            {
                if (item.GetType().IsValueType)
                {
                    yield return (T)System.Convert.ChangeType(item, typeof(T));
                }
                else if (typeof(T).IsAssignableFrom(item.GetType()))
                {
                    yield return (T)item;
                }
            }
        }

        /// <summary>
        /// Only ListPropertyContains passes create as true. The mutators pass false, so they never
        /// build a set on their own.
        /// </summary>
        private HashSet<object> GetHashSetForProperty(string listProperty, bool create)
        {
            if (!_listPropertyLookup.ContainsKey(listProperty))
            {
                if (create)
                {
                    object list = data.ContainsKey(listProperty) ? data[listProperty] : data[listProperty] = new List<object>();
                    _listPropertyLookup.Add(listProperty, new HashSet<object>(list as List<object>));
                }
                else
                {
                    return null;
                }
            }
            return _listPropertyLookup[listProperty];
        }

        public bool ListPropertyContains<T>(T value, string listProperty)
        {
            // The first call copies the current list into a set, and later calls are hash lookups
            // kept current by the mutators.
            HashSet<object> set = GetHashSetForProperty(listProperty, true);
            return set.Contains(value);
        }

        /// <summary>
        /// With CallerMemberName, a property getter that omits the key reads the entry named after
        /// the property. A missing key is filled with default(T) through SetProperty, which marks
        /// the store dirty.
        /// </summary>
        public T GetProperty<T>([System.Runtime.CompilerServices.CallerMemberName] string key = "")
        {
            if (data.ContainsKey(key))
            {
                return (T)System.Convert.ChangeType(data[key], typeof(T));
            }

            SetProperty<T>(default(T), key);
            return default(T);
        }

        /// <summary>
        /// The constructor runs only when the key is missing, so a default such as a new list is
        /// built once and then stored.
        /// </summary>
        public T GetProperty<T>(System.Func<T> defaultValueConstructor, [System.Runtime.CompilerServices.CallerMemberName] string key = "")
        {
            if (data.ContainsKey(key))
            {
                return (T)System.Convert.ChangeType(data[key], typeof(T));
            }

            T value = defaultValueConstructor();
            SetProperty<T>(value, key);
            return value;
        }

        public T GetProperty<T>(T defaultValue, [System.Runtime.CompilerServices.CallerMemberName] string key = "")
        {
            if (data.ContainsKey(key))
            {
                return (T)System.Convert.ChangeType(data[key], typeof(T));
            }

            SetProperty<T>(defaultValue, key);
            return defaultValue;
        }

        /// <summary>
        /// Compares the stored value, converted to T, with the new one. It returns true and marks
        /// the store dirty only when the key is new or the value differs: stored 3, setting 3 gives
        /// false, and setting 4 gives true. The write happens either way.
        /// </summary>
        public bool SetProperty<T>(T value, [System.Runtime.CompilerServices.CallerMemberName] string key = "")
        {
            bool isDirty = false;
            if (!data.ContainsKey(key) || !EqualityComparer<T>.Default.Equals((T)System.Convert.ChangeType(data[key], typeof(T)), value))
            {
                GenericStore.instance.SetDirty(this);
                isDirty = true;
            }

            data[key] = value;

            return isDirty;
        }

        //Returns a flat list of all GSObjects where this GSObject is the root.
        public IEnumerable<GSObject> GetAllGSObjects()
        {
            // Builds a chained Concat sequence and then enumerates it once to reset every visited
            // flag, so the next search starts clean.
            IEnumerable<GSObject> allGSObjects = Enumerable.Empty<GSObject>();
            BuildGSObjectsList(ref allGSObjects);
            foreach (GSObject gsObject in allGSObjects)
            {
                gsObject._evaluatedForSearch = false;
            }
            return allGSObjects;
        }

        /// <summary>
        /// Marks nodes already added during one search, so an object reachable by several paths, or
        /// through a cycle, appears once.
        /// </summary>
        private bool _evaluatedForSearch;
        private void BuildGSObjectsList(ref IEnumerable<GSObject> allGSObjects)
        {
            _evaluatedForSearch = true;

            // Adds this node before its children, giving a depth-first pre-order list.
            allGSObjects = allGSObjects.Concat(Enumerable.Repeat<GSObject>(this, 1));
            // Scans direct values plus the items of List<object> values; lists nested inside lists
            // are not opened.
            var flatDataValues = data.Values
                                     .Select(value => value)
                                     .Concat(data.Values
                                                 .Where(value => value is List<object>)
                                                 .Select(value => value as List<object>)
                                                 .SelectMany(list => list));

            var gsObjects = flatDataValues.Where(value => value is GSObject)
                                          .Select(value => value as GSObject);
            foreach (GSObject gsObject in gsObjects)
            {
                if (!gsObject._evaluatedForSearch)
                {
                    gsObject.BuildGSObjectsList(ref allGSObjects);
                }
            }
        }

        /// <summary>
        /// Hook run on every object reached from the root after the store loads data.
        /// </summary>
        public virtual void AfterLoad()
        {
        }

        /// <summary>
        /// Hook run on every object reached from the root just before the store writes data.
        /// </summary>
        public virtual void BeforeSave()
        {
        }
    }
}
