using System.Collections.Generic;

namespace SoltaVex.GenericStore
{
    // Turns a GSObject tree into plain serializable data and back
    public interface IParser
    {
        GSObject RootDeserialize<T>(T data);

        Dictionary<string, object> RootSerialize(GSObject gsObject);
    }
}
