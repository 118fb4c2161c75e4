using System;

namespace SoltaVex.GenericStore
{
    // A place the GenericStore saves its data to and loads it from (a local file, a remote backend...)
    public interface IStoreService
    {
        // remote services are only used while connected, local ones always
        bool isRemote { get; }

        // loads the stored data; the callback gets the data (null when there is none) and an error (null on success)
        void Load(Action<GSObject, GSError> onComplete);

        // stores the data; the callback gets an error, null on success
        void Save(GSObject data, Action<GSError> onComplete);
    }
}
