// Stand-in for VoxelBusters Native Plugins (global namespace): the entry point to the native features the game uses.
using VoxelBusters.NativePlugins;

public static class NPBinding
{
    private static NotificationService _notificationService;
    private static GameServices _gameServices;

    public static NotificationService NotificationService
    {
        get
        {
            if (_notificationService == null)
            {
                _notificationService = new NotificationService();
            }
            return _notificationService;
        }
    }

    public static GameServices GameServices
    {
        get
        {
            if (_gameServices == null)
            {
                _gameServices = new GameServices();
            }
            return _gameServices;
        }
    }
}
