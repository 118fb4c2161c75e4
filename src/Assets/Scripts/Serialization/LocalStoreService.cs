/*
 * Keeps one JSON save file on local disk and signs the user data inside it. Save serializes the
 * object graph, computes an HMAC-SHA1 over the values under user.userData, stores it in
 * user.signature and writes the file. Load reads the file, recomputes the same signature and
 * deserializes only when it matches the stored one. Both methods report through a callback invoked
 * before they return. GenerateUserHash, StringifyJsonValues and ComputeHash form the shared
 * signing path, so Save and Load must keep flattening and hashing the same way for saved files to
 * stay loadable.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using UnityEngine;
using SoltaVex.ThirdParty.LitJson;

namespace SoltaVex.GenericStore
{
    public class LocalStoreService : IStoreService
    {
        string _dataPath;

        public LocalStoreService(string dataPath = null)
        {
            // Without a dataPath (null or empty) the file goes under
            // Application.persistentDataPath; the file name is fixed either way, so two services
            // given the same folder share one file.
            _dataPath = Path.Combine(!string.IsNullOrEmpty(dataPath) ? dataPath : Application.persistentDataPath, "localDataStore.json");
        }

        public bool isRemote { get { return false; } }

        public void Load(Action<GSObject, GSError> onComplete)
        {
            GSObject loadedObject = null;
            GSError error = null;

            try
            {
                // A missing file is not treated as an error: the callback then receives null for
                // both the object and the error.
                if(File.Exists(_dataPath))
                {
                    JsonData json = JsonMapper.ToObject(File.ReadAllText(_dataPath));


                    // Any exception from parsing or from these lookups ends in the LoadFailed
                    // branch below.
                    string hash = GenerateUserHash(json["user"]["userData"]);
                    string encrypted = json["user"]["signature"].GetString();

                    // The signature is recomputed from the loaded values and compared with the
                    // stored one; a nonzero comparison yields SaveTampered and no object.
                    if(hash.CompareTo(encrypted) != 0)
                    {
                        loadedObject = null;
                        error = new GSError(GSErrorType.SaveTampered, "Local save file has been tampered with.");
                    }
                    else
                    {
                        // Once the signature matches, the whole root is deserialized, not only
                        // userData.
                        loadedObject = new JSONParser().RootDeserialize(json);
                    }
                }
            }
            catch(Exception e)
            {
                // loadedObject is still null here, since its only non-null assignment is the last
                // step in the try.
                error = new GSError(GSErrorType.LoadFailed, string.Format("Could not load from local storage: {0}", e.Message));
            }

            // Invoked before Load returns, and at most one of the two arguments is non-null.
            onComplete?.Invoke(loadedObject, error);
        }

        public void Save(GSObject data, Action<GSError> onComplete)
        {
            GSError error = null;

            string json = null;
            // The result of RootSerialize is written to text and parsed back, so the signature can
            // be added to a mutable JsonData tree.
            json = JsonMapper.ToJson(new JSONParser().RootSerialize(data));

            JsonData userData = JsonMapper.ToObject(json);

            // Hashes the same user.userData subtree that Load checks; the signature is stored
            // beside userData, not inside it, so it never feeds into its own hash.
            string hash = GenerateUserHash(userData["user"]["userData"]);
            userData["user"]["signature"] = new JsonData(hash);

            // Nothing in Save catches exceptions, so a serialization or write failure propagates
            // to the caller and onComplete is not called. The file is overwritten in full on each
            // save.
            File.WriteAllText(_dataPath, userData.ToJson());

            onComplete?.Invoke(error);
        }

        #region Private Methods

        /// <summary>
        /// Flattens every leaf value under json to a string, then sorts and concatenates the
        /// strings before signing, so neither key order nor array order changes the result;
        /// property names are not included. For example, userData {"b":2,"a":"x"} flattens to
        /// ["2","x"] and is signed as "2x".
        /// </summary>
        private string GenerateUserHash(JsonData json)
        {
            List<string> jsonStrings = new List<string>();
            StringifyJsonValues(json, jsonStrings);

            jsonStrings.Sort();

            StringBuilder stringBuilder = new StringBuilder();
            jsonStrings.ForEach((value)=> { stringBuilder.Append(value); });

            return ComputeHash(stringBuilder.ToString());
        }

        private string ComputeHash(string value)
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] key = encoding.GetBytes("YOUR_SIGNING_KEY");
            byte[] data = encoding.GetBytes(value);

            using(HMACSHA1 sha = new HMACSHA1(key))
            {
                byte[] encrypted = sha.ComputeHash(data);
                // HMAC-SHA1 yields 20 bytes, which Base64 encodes as a 28-character string ending
                // in one '=' padding character; this is the form stored in user.signature.
                return Convert.ToBase64String(encrypted);
            }
        }

        /// <summary>
        /// Depth-first walk that appends each string, integer, real and boolean leaf to list. Null
        /// nodes and JsonType.None add nothing, and objects and arrays only recurse into their
        /// children.
        /// </summary>
        private void StringifyJsonValues(JsonData json, List<string> list)
        {
            if(json != null)
            {
                switch(json.GetJsonType())
                {
                    case JsonType.None:
                        break;
                    case JsonType.Object:
                        foreach(string jsonKey in json.Keys)
                        {
                            // Values under these two keys, together with everything nested beneath
                            // them, are left out of the signature, so changing them does not
                            // affect the hash.
                            if(jsonKey == "~type"
                                || jsonKey == "~guid")
                            {
                                continue;
                            }

                            JsonData innerData = json[jsonKey];

                            StringifyJsonValues(innerData, list);
                        }

                        break;
                    case JsonType.Array:
                        for(int i = 0; i < json.Count; ++i)
                        {
                            StringifyJsonValues(json[i], list);
                        }

                        break;
                    case JsonType.String:
                        list.Add(json.GetString());
                        break;
                    case JsonType.Natural:
                        list.Add(json.GetNatural().ToString());
                        break;
                    case JsonType.Real:
                        list.Add(json.GetReal().ToString());
                        break;
                    case JsonType.Boolean:
                        list.Add(json.GetBoolean().ToString());
                        break;
                }
            }
        }

        #endregion
    }

}
