using System.IO;
using SoltaVex.GenericStore;
using Xunit;

public class GenericStoreTests
{
	static GSObject SaveData(double cash)
	{
		var userData = new GSObject();
		userData.SetProperty(cash, "cash");
		userData.SetProperty("Map", "lastScreen");
		var user = new GSObject();
		user.SetProperty(userData, "userData");
		var root = new GSObject();
		root.SetProperty(user, "user");
		return root;
	}

	[Fact]
	public void LocalStoreSavesAndLoadsAndRefusesAnAlteredFile()
	{
		string folder = Directory.CreateTempSubdirectory().FullName;
		var store = new LocalStoreService(folder);
		GSError saveError = new GSError(GSErrorType.LoadFailed, "not called");
		store.Save(SaveData(1234.5), error => saveError = error);
		Assert.Null(saveError);

		GSObject loaded = null;
		GSError loadError = null;
		store.Load((data, error) => { loaded = data; loadError = error; });
		Assert.Null(loadError);
		GSObject userData = loaded.GetProperty<GSObject>("user").GetProperty<GSObject>("userData");
		Assert.Equal(1234.5, userData.GetProperty<double>("cash"));
		Assert.Equal("Map", userData.GetProperty<string>("lastScreen"));

		string file = Path.Combine(folder, "localDataStore.json");
		File.WriteAllText(file, File.ReadAllText(file).Replace("1234.5", "99999"));
		store.Load((data, error) => { loaded = data; loadError = error; });
		Assert.Null(loaded);
		Assert.Equal(GSErrorType.SaveTampered, loadError.type);
	}
}
