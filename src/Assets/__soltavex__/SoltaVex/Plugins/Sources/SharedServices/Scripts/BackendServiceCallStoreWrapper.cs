using System;
using System.Collections.Generic;
using SoltaVex.GenericStore;
using SoltaVex.ThirdParty.LitJson;

namespace SoltaVex.Services.Backend
{
	/// <summary>
	/// The backend server as a remote store of the <see cref="GenericStore.GenericStore"/>: the player's data is
	/// saved to it and loaded from it by the player's id (the calls "saveData" and "loadData" of
	/// <see cref="BackendServiceCallManager"/>), in the JSON form the local store writes.
	/// The GenericStore waits for each call on the thread that makes it, so the calls wait for their answers too.
	/// </summary>
	public class BackendServiceCallStoreWrapper : IStoreService
	{
		private string _playerId;

		public BackendServiceCallStoreWrapper()
		{
			_playerId = PlayerIDHelper.GetPlayerID();
		}

		public bool isRemote { get { return true; } }

		public void Load(Action<GSObject, GSError> onComplete)
		{
			GSObject loadedObject = null;
			GSError error = null;

			Dictionary<string, string> fields = new Dictionary<string, string>() { { "playerId", _playerId } };

			BackendServiceCallError callError;
			JsonData answer = BackendServiceCallManager.instance.CallSync("loadData", fields, out callError);

			if (callError != null)
			{
				error = new GSError(GSErrorType.LoadFailed, string.Format("Could not load from the backend: {0}", callError.errorDescription));
			}
			else if (answer.Keys.Contains("data") && answer["data"] != null && answer["data"].IsObject)
			{
				try
				{
					loadedObject = new JSONParser().RootDeserialize(answer["data"]);
				}
				catch (Exception e)
				{
					error = new GSError(GSErrorType.LoadFailed, string.Format("Could not read the backend's data: {0}", e.Message));
				}
			}

			if (onComplete != null)
			{
				onComplete(loadedObject, error);
			}
		}

		public void Save(GSObject data, Action<GSError> onComplete)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>()
			{
				{ "playerId", _playerId },
				{ "data", JsonMapper.ToJson(new JSONParser().RootSerialize(data)) }
			};

			BackendServiceCallError callError;
			BackendServiceCallManager.instance.CallSync("saveData", fields, out callError);

			GSError error = null;
			if (callError != null)
			{
				error = new GSError(GSErrorType.LoadFailed, string.Format("Could not save to the backend: {0}", callError.errorDescription));
			}

			if (onComplete != null)
			{
				onComplete(error);
			}
		}
	}
}
