// Stand-in for VoxelBusters Native Plugins (VoxelBusters.NativePlugins): the ways a notification may alert the user.
using System;

namespace VoxelBusters.NativePlugins
{
    [Flags]
    public enum NotificationType
    {
        None = 0,
        Badge = 1,
        Sound = 2,
        Alert = 4
    }
}
