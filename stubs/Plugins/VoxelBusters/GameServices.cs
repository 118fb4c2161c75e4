// Stand-in for VoxelBusters Native Plugins (VoxelBusters.NativePlugins): the game-services feature (Game Center / Google Play Games).
namespace VoxelBusters.NativePlugins
{
    public class GameServices
    {
        private readonly LocalUser _localUser = new LocalUser();

        public LocalUser LocalUser { get { return _localUser; } }
    }
}
