// Stand-in for uPromise as vendored by SoltaVex (SoltaVex.ThirdParty.uPromise): promises made from events.
using System;

namespace SoltaVex.ThirdParty.uPromise
{
    public static class PromiseExtensions
    {
        /// <summary>
        /// A promise resolved the first time the event fires. conversion turns the resolving callback into a
        /// handler of the event's delegate type; addHandler and removeHandler subscribe and unsubscribe it.
        /// </summary>
        public static Promise FromEvent<TDelegate>(Func<Action, TDelegate> conversion, Action<TDelegate> addHandler, Action<TDelegate> removeHandler)
        {
            Promise promise = new Promise();
            TDelegate handler = default(TDelegate);
            handler = conversion(() =>
            {
                removeHandler(handler);
                promise.Resolve();
            });
            addHandler(handler);
            return promise;
        }
    }
}
