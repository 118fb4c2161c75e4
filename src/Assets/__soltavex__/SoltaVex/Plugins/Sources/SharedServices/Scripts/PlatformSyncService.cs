using UnityEngine;
using SoltaVex.ThirdParty.LitJson;
using SoltaVex.Core;

public class PlatformSyncService : ServiceBase
{
	private const string LINK_DEVICE_URL = "";

	private string _platform;
	private string _gameService;

	private static PlatformSyncService _instance;
	public static PlatformSyncService instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<PlatformSyncService>();
			}
			
			return _instance;
		}
	}

	public PlatformSyncService()
	{

	}

	#region Virtual Methods
	public override void Initialize()
	{
		base.Initialize();

		_platform = "unknown";
		_gameService = "unknown";

#if UNITY_ANDROID
		_platform = "android";
		_gameService = "googlePlay";
#elif UNITY_IOS
		_platform = "ios";
		_gameService = "gameCenter";
#endif

		if(UserData.current.isSignedIntoNativeGameServices)
		{
			NPBinding.GameServices.LocalUser.Authenticate((bool success, string error) => {
			});
		}
	}
	#endregion

	#region Public Methods
	//gets an existing data set associated with this device or adds new data to be synced to the account
	public void LinkDevice()
	{
		ScreenManager.instance.ShowDialogAsync<LinkDeviceDialog>("LinkDeviceDialog", true, false, (linkDeviceDialog) =>
		{
			linkDeviceDialog.onOldDeviceSelected += () =>
			{
				ScreenManager.instance.ShowDialogAsync<LinkOldDeviceDialog>("LinkOldDeviceDialog", true, false, (oldDeviceDialog) =>
				{
					oldDeviceDialog.onSamePlatformSelected += () =>
					{
						CreateUserConnector((success, error, userData) =>
						{
							if(success)
							{
								if(userData != null)
								{
									//more data exists
									HandleExistingUserData(userData, (existingDataSuccess, existingDataError) =>
									{
										if(existingDataSuccess)
										{
											oldDeviceDialog.Close();
										}
										else
										{
											ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (errorDialog) =>
											{
												errorDialog.Initialize("Error", existingDataError, "OK");
											});
										}
									});
								}
								else
								{
									//no data on current game services platform
									ScreenManager.instance.ShowDialogAsync<LinkSamePlatformDialog>("LinkSamePlatformDialog", true, false, (samePlatformDialog) =>
									{
										oldDeviceDialog.Close();
										linkDeviceDialog.Close();
									});
								}
							}
							else
							{
								ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (errorDialog) =>
								{
									errorDialog.Initialize("Error", "Could not connect to Game Services", "OK");
								});
							}
						});
					};

					oldDeviceDialog.onAnotherPlatformSelected += () =>
					{
						CreateUserConnector((success, error, userData) =>
						{
							if(success)
							{
								if(userData != null)
								{
									//more data exists
									HandleExistingUserData(userData, (existingDataSuccess, existingDataError) =>
									{
										if(existingDataSuccess)
										{
											oldDeviceDialog.Close();
										}
										else
										{
											ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (errorDialog) =>
											{
												errorDialog.Initialize("Error", existingDataError, "OK");
											});
										}
									});
								}
								else
								{
									//no data on other game services platform
									GetLinkCode((linkCodeSuccess, linkCodeError, code, expiryTime) =>
									{
										if(linkCodeSuccess)
										{
											ScreenManager.instance.ShowDialogAsync<LinkAnotherPlatformDialog>("LinkAnotherPlatformDialog", true, false, (anotherPlatformDialog) =>
											{
												anotherPlatformDialog.onCodeExpired += () =>
												{
													ScreenManager.instance.ShowDialogAsync<LinkCodeExpiredDialog>("LinkCodeExpiredDialog", true, false, (linkCodeExpiredDialog) =>
													{
														anotherPlatformDialog.Close();	
													});
												};

												anotherPlatformDialog.onClosed += (dialog) =>
												{
													oldDeviceDialog.Close();
													linkDeviceDialog.Close();
												};

												anotherPlatformDialog.Initialize(code, expiryTime);
											});
										}
										else
										{
											ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (errorDialog) =>
											{
												errorDialog.Initialize("Error", "Could not get Link Code", "OK");
											});
										}
									});
								}
							}
							else
							{
								ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (errorDialog) =>
								{
									errorDialog.Initialize("Error", "Could not connect to Game Services", "OK");
								});
							}
						});
					};
				});
			};

			linkDeviceDialog.onNewDeviceSelected += () =>
			{
				CreateUserConnector((success, error, userData) =>
				{
					if(success)
					{
						if(userData != null)
						{
							//more data exists
							HandleExistingUserData(userData, (existingDataSuccess, existingDataError) =>
							{
								if(existingDataSuccess)
								{
									linkDeviceDialog.Close();

									ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (successDialog) =>
									{
										successDialog.Initialize("Success!", "You have linked this device", "OK");
									});
								}
								else
								{
									ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (errorDialog) =>
									{
										errorDialog.Initialize("Error", existingDataError, "OK");
									});
								}
							});
						}
						else
						{
							//no data exists
							ScreenManager.instance.ShowDialogAsync<LinkNewDeviceDialog>("LinkNewDeviceDialog", true, false, (newDeviceDialog) =>
							{
								newDeviceDialog.onCodeSubmitted += (code) =>
								{
									ConsumeLinkCode(code, (consumeSuccess, consumeError) =>
									{
										if(consumeSuccess)
										{
											newDeviceDialog.Close();

											ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (successDialog) =>
											{
												successDialog.Initialize("Success!", "You need to restart the game to use your new data", "OK");
											});
										}
										else
										{
											ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (errorDialog) =>
											{
												errorDialog.Initialize("Error", consumeError, "OK");
											});
										}
									});
								};

								newDeviceDialog.onClosed += (dialog) =>
								{
									linkDeviceDialog.Close();
								};
							});
						}
					}
					else
					{
						ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (errorDialog) =>
						{
							errorDialog.Initialize("Error", "Could not connect to Game Services", "OK");
						});
					}
				});
			};
        });
    }

	private void HandleExistingUserData(JsonData userData, System.Action<bool, string> onComplete)
	{
		ScreenManager.instance.ShowDialogAsync<ChooseDataDialog>("ChooseDataDialog", true, false, (chooseDeviceDialog) =>
		{
			chooseDeviceDialog.Initialize(userData);

			chooseDeviceDialog.onThisDeviceSelected += () =>
			{
				SetDeviceData(false, (success, error) =>
				{
					chooseDeviceDialog.Close();

					if(onComplete != null)
					{
						onComplete(success, error);
					}
				});
			};
			chooseDeviceDialog.onOtherDeviceSelected += () =>
			{
				SetDeviceData(true, (success, error) =>
				{
					chooseDeviceDialog.Close();

					if(success)
					{
							ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (successDialog) =>
							{
								successDialog.Initialize("Success!", "You need to restart the game to use your new data", "OK");
							});
					}
					else
					{
						if(onComplete != null)
						{
							onComplete(success, error);
						}
					}
				});
			};
		});
	}

	private void CreateUserConnector(System.Action<bool, string, JsonData> onComplete)
	{
		if(!NPBinding.GameServices.LocalUser.IsAuthenticated)
		{
			SignIntoGameServices((success, error) =>
			{
				if(success && NPBinding.GameServices.LocalUser.IsAuthenticated)
				{
					CreateUserConnector(onComplete);
				}
				else
				{
					if(onComplete != null)
					{
						onComplete(success, error, null);
					}
				}
			});
		}
		else
		{
			WWWForm form = new WWWForm();
			form.AddField("clientVersion", TrackedBundleVersion.Current.version);
			form.AddField("platform", _platform);
			form.AddField("platformId", BaseGameController.instance.user.playerId);
			form.AddField("gameService", _gameService);
			form.AddField("gameServiceId", NPBinding.GameServices.LocalUser.Identifier);

			using (WWW www = new WWW(BackendServiceCallConfiguration.main.rootUri + "linkDevice", form))
			{
				while (!www.isDone) {}

				if (!string.IsNullOrEmpty (www.error))
				{
					SoltaVex.Services.Debugging.Debug.Log("Sign-In Failed with error: " + www.error);
					if(onComplete != null)
					{
						onComplete(false, www.error, null);
					}
				} 
				else
				{
					SoltaVex.Services.Debugging.Debug.Log(www.text);
					JsonData json = JsonMapper.ToObject(www.text);

					if(json.Keys.Contains("error"))
					{
						if(onComplete != null)
						{
							onComplete(false, json["error"].ToString(), null);
						}
					}
					else if(json.Keys.Contains("userData"))
					{
						if(onComplete != null)
						{
							onComplete(true, string.Empty, json["userData"]);
						}
					}
					else
					{
						if(onComplete != null)
						{
							onComplete(true, string.Empty, null);
						}
					}
				} 
			}
		}
	}

	private void GetLinkCode(System.Action<bool, string, string, double> onComplete)
	{
		WWWForm form = new WWWForm();
		form.AddField("clientVersion", TrackedBundleVersion.Current.version);
		form.AddField("platform", _platform);
		form.AddField("platformId", BaseGameController.instance.user.playerId);
		form.AddField("gameService", _gameService);
		form.AddField("gameServiceId", NPBinding.GameServices.LocalUser.Identifier);

		using (WWW www = new WWW(BackendServiceCallConfiguration.main.rootUri + "getLinkCode", form)) 
		{
			while (!www.isDone) {}

			if (!string.IsNullOrEmpty (www.error))
			{
				SoltaVex.Services.Debugging.Debug.Log("Get code failed with error: " + www.error);

				if(onComplete != null)
				{
					onComplete(false, www.error, string.Empty, 0d);
				}
			} 
			else
			{
				JsonData json = JsonMapper.ToObject(www.text);

				if(json.Keys.Contains("error")) 
				{
					if(onComplete != null)
					{
						onComplete(false, json ["error"].ToString (), string.Empty, 0d);
					}
				}
				else if(!json.Keys.Contains("linkCode")) 
				{
					if(onComplete != null)
					{
						onComplete(false, "Invalid result", string.Empty, 0d);
					}
				}
				else 
				{ 
					double expiry = 0d;
					double.TryParse(json ["linkCode"]["expiryTime"].ToString(), out expiry);
					System.DateTime expiryTime = TimeUtils.UnixTimeStampToDateTime(expiry);
					double secondsRemaining = (expiryTime - System.DateTime.UtcNow).TotalSeconds;

					if(onComplete != null)
					{
						onComplete(true, string.Empty, json ["linkCode"]["code"].ToString(), secondsRemaining);
					}
				} 
			}
		}
	}

	private void ConsumeLinkCode(string code, System.Action<bool, string> onComplete)
	{
		WWWForm form = new WWWForm();
		form.AddField("clientVersion", TrackedBundleVersion.Current.version);
		form.AddField("platform", _platform);
		form.AddField("platformId", BaseGameController.instance.user.playerId);
		form.AddField("gameService", _gameService);
		form.AddField("gameServiceId", NPBinding.GameServices.LocalUser.Identifier);
		form.AddField("code", code);

		using (WWW www = new WWW(BackendServiceCallConfiguration.main.rootUri + "consumeLinkCode", form)) 
		{
			while (!www.isDone) {}

			if (!string.IsNullOrEmpty (www.error))
			{
				SoltaVex.Services.Debugging.Debug.Log("Consume code failed with error: " + www.error);

				if(onComplete != null)
				{
					onComplete(false, www.error);
				}
			} 
			else
			{
				SoltaVex.Services.Debugging.Debug.Log(www.text);
				JsonData json = JsonMapper.ToObject(www.text);

				if(json.Keys.Contains("error"))
				{
					if(onComplete != null)
					{
						onComplete(false, json["error"].ToString());
					}
				}
				else if(!json.Keys.Contains("success"))
				{
					if(onComplete != null)
					{
						onComplete(false, "Invalid result");
					}
				}
				else 
				{ 
					bool success = (int)json["success"] == 0 ? false : true;

					if(onComplete != null)
					{
						onComplete(success, string.Empty);
					}
				} 
			}
		}
	}

	//deletes device data from database, so no other device can pull this data
	public void UnlinkDevice()
	{
		if(!NPBinding.GameServices.LocalUser.IsAuthenticated)
		{
			NPBinding.GameServices.LocalUser.Authenticate((success, error) =>
			{
				if(success && NPBinding.GameServices.LocalUser.IsAuthenticated)
				{
					UnlinkDevice();
				}
				else
				{
					ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (errorDialog) =>
					{
						errorDialog.Initialize("Error", "Game Services are required", "OK");
					});
				}
			});
		}
		else
		{
			UserData.current.isSignedIntoNativeGameServices = false;

			WWWForm form = new WWWForm();
			form.AddField("clientVersion", TrackedBundleVersion.Current.version);
			form.AddField("platform", _platform);
			form.AddField("platformId", BaseGameController.instance.user.playerId);
			form.AddField("gameService", _gameService);
			form.AddField("gameServiceId", NPBinding.GameServices.LocalUser.Identifier);

			using (WWW www = new WWW(BackendServiceCallConfiguration.main.rootUri + "unlinkDevice", form))
			{
				while (!www.isDone) {}
					
				if (!string.IsNullOrEmpty (www.error))
				{
					ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (errorDialog) =>
					{
						errorDialog.Initialize("Error", "Could not unlink device", "OK");
					});
				} 
				else
				{
					JsonData json = JsonMapper.ToObject(www.text);

					bool success = !json.Keys.Contains("error") && json.Keys.Contains("success") && (int)json["success"] != 0;

					if(success)
					{
						ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (errorDialog) =>
						{
							errorDialog.Initialize("Success!", "Unlinked device", "OK");
						});
					}
					else
					{
						ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (errorDialog) =>
						{
							errorDialog.Initialize("Error", "Could not unlink device", "OK");
						});
					}
				} 
			}
		}
	}
	#endregion

	#region Private Methods
	private void SetDeviceData(bool useOther, System.Action<bool, string> onComplete)
	{
		WWWForm form = new WWWForm();
		form.AddField("clientVersion", TrackedBundleVersion.Current.version);
		form.AddField("platform", _platform);
		form.AddField("platformId", BaseGameController.instance.user.playerId);
		form.AddField("gameService", _gameService);
		form.AddField("gameServiceId", NPBinding.GameServices.LocalUser.Identifier);
		form.AddField("useOther", useOther.ToString());

		using (WWW www = new WWW(BackendServiceCallConfiguration.main.rootUri + "setLinkData", form))
		{
			while (!www.isDone) {}

			if (!string.IsNullOrEmpty (www.error))
			{
				if(onComplete != null)
				{
					onComplete(false, www.error);
				}
			} 
			else
			{
				SoltaVex.Services.Debugging.Debug.Log(www.text);
				JsonData json = JsonMapper.ToObject(www.text);

				if(json.Keys.Contains("error"))
				{
					if(onComplete != null)
					{
						onComplete(false, json["error"].ToString());
					}
				}
				else if(!json.Keys.Contains("success"))
				{
					if(onComplete != null)
					{
						onComplete(false, "Invalid result");
					}
				}
				else 
				{ 
					bool success = (int)json["success"] == 0 ? false : true;

					if(onComplete != null)
					{
						onComplete(success, string.Empty);
					}
				} 
			}
		}
	}

	private void SignIntoGameServices(System.Action<bool, string> onCompleteCallback)
	{
		if(!NPBinding.GameServices.LocalUser.IsAuthenticated)
		{
			NPBinding.GameServices.LocalUser.Authenticate((bool success, string error) => 
			{
				if (success)
				{
					UserData.current.isSignedIntoNativeGameServices = true;
				}
				else
				{
					SoltaVex.Services.Debugging.Debug.Log("Sign-In Failed with error: " + error);
				}
				if(onCompleteCallback != null)
				{
					onCompleteCallback(success, error);
				}
			});
		}
		else if(onCompleteCallback != null)
		{
			onCompleteCallback(true, string.Empty);
		}
	}
	#endregion
}
