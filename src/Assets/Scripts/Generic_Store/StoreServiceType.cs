using System;

namespace SoltaVex.GenericStore
{
    // Which store services a load or save goes through
    [Flags]
    public enum StoreServiceType
    {
        Local  = 1,
        Remote = 2,
        Both   = Local | Remote
    }
}
