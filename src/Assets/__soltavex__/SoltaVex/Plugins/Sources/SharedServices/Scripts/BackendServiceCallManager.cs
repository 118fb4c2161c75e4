using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using SoltaVex.Services.Debugging;
using SoltaVex.ThirdParty.LitJson;
using SoltaVex.ThirdParty.TaskManager;
using UnityEngine;
using UnityEngine.Networking;

/*
 * Calls to the game's backend server.
 *
 * A call is an HTTP POST to BackendServiceCallConfiguration.main.rootUri followed by the call's name, its parameters
 * sent as form fields (all strings), the way PlatformSyncService calls the same server. The server answers with one
 * JSON object:
 *   - on failure:  {"error": "<description>"}
 *   - on success:  the call's own fields (below)
 *   - with either, optionally:  "aux": {"<key>": <value>, ...}  data the server sends along with any answer; each
 *     key is handed to the handler added for it with AddAuxiliaryDataHandler:
 *       "serverTime": "dd/MM/yyyy HH:mm:ss" (UTC)                    read by TimerService
 *       "credits":    {"<creditId>": {"message": "...", "source": "...", "creditItems": [...]}, ...}
 *                                                                     read by CreditService
 * A network or HTTP error, no answer within TIME_OUT_SECONDS, or an answer that is not a JSON object fail the call
 * as well.
 *
 * The calls:
 *   verifyReceipt   playerId, transactionId, productId, receipt, payload   ->  {"verified": true | false}
 *   saveData        playerId, data (the GenericStore's data as JSON)       ->  {}
 *   loadData        playerId                                               ->  {"data": <the JSON last saved> | null}
 */
public class BackendServiceCallManager
{
	private const float TIME_OUT_SECONDS = 30f;

	private static BackendServiceCallManager _instance;
	public static BackendServiceCallManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new BackendServiceCallManager();
			}
			return _instance;
		}
	}

	private Dictionary<string, Action<JsonData>> _auxiliaryDataHandlers = new Dictionary<string, Action<JsonData>>();
	private Dictionary<string, JsonData> _unhandledAuxiliaryData = new Dictionary<string, JsonData>();

	#region Auxiliary Data
	/// <summary>
	/// Hands the auxiliary data that answers carry under <paramref name="key"/> to <paramref name="handler"/>
	/// (one handler per key; a later one replaces it).
	/// </summary>
	public void AddAuxiliaryDataHandler(string key, Action<JsonData> handler)
	{
		_auxiliaryDataHandlers[key] = handler;

		// Data that came for the key before it had a handler (e.g. with the answer to the load at start) is handed over now.
		JsonData unhandled;
		if (handler != null && _unhandledAuxiliaryData.TryGetValue(key, out unhandled))
		{
			_unhandledAuxiliaryData.Remove(key);
			handler(unhandled);
		}
	}

	public void RemoveAuxiliaryDataHandler(string key)
	{
		_auxiliaryDataHandlers.Remove(key);
	}
	#endregion

	#region Calls
	/// <summary>
	/// Asks the server whether a store purchase is genuine; <paramref name="onSuccess"/> gets the answer, whose
	/// "verified" tells it.
	/// </summary>
	public void VerifyReceipt(string playerId, string transactionId, string productId, string receipt, string payload,
								Action<JsonData> onSuccess, Action<BackendServiceCallError> onError)
	{
		Dictionary<string, string> fields = new Dictionary<string, string>()
		{
			{ "playerId", playerId },
			{ "transactionId", transactionId },
			{ "productId", productId },
			{ "receipt", receipt },
			{ "payload", payload }
		};

		new Task(CallCoroutine("verifyReceipt", fields, onSuccess, onError));
	}

	/// <summary>
	/// Makes a call and waits for its answer on the calling thread (any thread: the answer's auxiliary data is
	/// handed to its handlers on the main thread). Returns the answer, or null with <paramref name="error"/> set.
	/// </summary>
	public JsonData CallSync(string callName, Dictionary<string, string> fields, out BackendServiceCallError error)
	{
		UnityWebRequest request = Send(callName, fields);
		DateTime timeOut = DateTime.UtcNow.AddSeconds(TIME_OUT_SECONDS);

		while (!request.isError && !request.isDone)
		{
			if (DateTime.UtcNow > timeOut)
			{
				request.Abort();
				error = new BackendServiceCallError(callName + ": request timed out");
				return null;
			}
			Thread.Sleep(1);
		}

		JsonData auxiliaryData;
		JsonData answer = ReadAnswer(callName, request, out auxiliaryData, out error);

		if (auxiliaryData != null)
		{
			ThreadUtility.QueueOnMainThread(() => HandleAuxiliaryData(auxiliaryData));
		}

		return answer;
	}

	private IEnumerator CallCoroutine(string callName, Dictionary<string, string> fields, Action<JsonData> onSuccess, Action<BackendServiceCallError> onError)
	{
		UnityWebRequest request = Send(callName, fields);
		DateTime timeOut = DateTime.UtcNow.AddSeconds(TIME_OUT_SECONDS);

		while (!request.isError && !request.isDone)
		{
			if (DateTime.UtcNow > timeOut)
			{
				request.Abort();
				if (onError != null)
				{
					onError(new BackendServiceCallError(callName + ": request timed out"));
				}
				yield break;
			}
			yield return null;
		}

		JsonData auxiliaryData;
		BackendServiceCallError error;
		JsonData answer = ReadAnswer(callName, request, out auxiliaryData, out error);

		if (auxiliaryData != null)
		{
			HandleAuxiliaryData(auxiliaryData);
		}

		if (error != null)
		{
			if (onError != null)
			{
				onError(error);
			}
		}
		else if (onSuccess != null)
		{
			onSuccess(answer);
		}
	}

	private UnityWebRequest Send(string callName, Dictionary<string, string> fields)
	{
		WWWForm form = new WWWForm();
		foreach (KeyValuePair<string, string> field in fields)
		{
			form.AddField(field.Key, field.Value ?? string.Empty);
		}

		UnityWebRequest request = UnityWebRequest.Post(BackendServiceCallConfiguration.main.rootUri + callName, form);
		request.Send();
		return request;
	}

	private JsonData ReadAnswer(string callName, UnityWebRequest request, out JsonData auxiliaryData, out BackendServiceCallError error)
	{
		auxiliaryData = null;

		if (request.isError || !string.IsNullOrEmpty(request.error))
		{
			error = new BackendServiceCallError(callName + ": " + request.error);
			return null;
		}

		JsonData answer = null;
		try
		{
			answer = JsonMapper.ToObject(request.downloadHandler.text);
		}
		catch (Exception e)
		{
			error = new BackendServiceCallError(callName + ": the answer is not JSON (" + e.Message + ")");
			return null;
		}

		if (answer == null || !answer.IsObject)
		{
			error = new BackendServiceCallError(callName + ": the answer is not a JSON object");
			return null;
		}

		if (answer.Keys.Contains("aux") && answer["aux"] != null && answer["aux"].IsObject)
		{
			auxiliaryData = answer["aux"];
		}

		if (answer.Keys.Contains("error"))
		{
			error = new BackendServiceCallError(callName + ": " + answer["error"]);
			return null;
		}

		error = null;
		return answer;
	}

	private void HandleAuxiliaryData(JsonData auxiliaryData)
	{
		foreach (string key in new List<string>(auxiliaryData.Keys))
		{
			Action<JsonData> handler;
			if (_auxiliaryDataHandlers.TryGetValue(key, out handler) && handler != null)
			{
				handler(auxiliaryData[key]);
			}
			else
			{
				_unhandledAuxiliaryData[key] = auxiliaryData[key];
			}
		}
	}
	#endregion
}
