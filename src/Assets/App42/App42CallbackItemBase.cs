/*
 * Adapts a pair of delegates to the App42 callback interface; either delegate may be null, and
 * then that kind of answer is ignored. ForceQuit's flag is never reset, so an instance stays mute
 * once quit.
 */
using System;
using com.shephertz.app42.paas.sdk.csharp;

namespace Assets.App42
{
    /// <summary>An App42 callback that hands each answer on until ForceQuit, after which it drops them.</summary>
    public class App42CallbackItemBase : App42CallBack
    {
        private readonly Action<object> _onSuccess;
        private readonly Action<Exception> _onException;
        private bool _quit;

        public App42CallbackItemBase(Action<object> onSuccess, Action<Exception> onException)
        {
            _onSuccess = onSuccess;
            _onException = onException;
        }

        public void ForceQuit()
        {
            _quit = true;
        }

        public void OnSuccess(object response)
        {
            if (!_quit && _onSuccess != null) _onSuccess(response);
        }

        public void OnException(Exception ex)
        {
            if (!_quit && _onException != null) _onException(ex);
        }
    }
}
