using System;
using CommonLib;
using NLog;

namespace WpfGameLib
{
    /// <summary>
    /// Wrappers for UI handlers: an exception thrown by the action is logged and shown in an
    /// error box, and never escapes the handler.
    /// </summary>
    public static class WglUtility
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public static void ButtonActionExceptionLogging(Action aAction, string aCaller, string aWhat)
        {
            Arg1ExceptionLogging(aArg => aAction(), null, aCaller, aWhat);
        }

        public static void Arg1ExceptionLogging(Action<object> aAction, object aArg, string aCaller,
            string aWhat)
        {
            try
            {
                aAction(aArg);
            }
            catch (Exception ex)
            {
                logger.Error(ex, aCaller + ": " + aWhat + " got ex");
                ResultBox.ShowError(aCaller + ": " + aWhat + " failed: " + ex.Message);
            }
        }
    }
}
