/*
 * Async callback that takes a view context, an opaque state object and a CallbackState, and
 * returns a Task to await.
 */
using System.Threading.Tasks;



internal delegate Task TaskCallback(IViewContext context, object state, CallbackState callbackState);
