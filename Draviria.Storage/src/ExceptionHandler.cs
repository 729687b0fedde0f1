/*
 * A singleton that logs an exception through Config.Instance.Logger and then rethrows it. It also
 * throws a logged HiException built from a message id, or wraps any other exception as a
 * HiException. Every logging path needs Config.Instance to be set first, or reading it throws the
 * not-set-up error.
 */
using System;
using System.Text;

namespace Draviria.Storage
{
    public class ExceptionHandler
    {
        static readonly ExceptionHandler m_Instance = new ExceptionHandler();

        public static ExceptionHandler Instance
        {
            get
            {
                return m_Instance;
            }
        }

        private ExceptionHandler(){}

        /// <summary>
        /// For a HiException it logs under the message id that the logger maps from the numeric
        /// Code. HandleAndThrowException logs the raw code string instead.
        /// </summary>
        public void HandleException(Exception ex)
        {
            if (ex is HiException)
            {
                HiException hiException = ex as HiException;

                string msgID = Config.Instance.Logger.GetErrorMessageID(hiException.Code);

				Config.Instance.Logger.WriteHandledError(msgID, hiException.Message, CallStack.GetCallingMethodInfo());
            }
            else
            {
                LogSystemException(ex.Message);
            }

            throw ex;
        }

		public void HandleAndThrowException( Exception ex )
		{
			if( ex is HiException )
			{
				HiException hiException = ex as HiException;
				Config.Instance.Logger.WriteHandledError( hiException.MessageCode, hiException.Message, CallStack.GetCallingMethodInfo( ) );
			}
			else
			{
				LogSystemException( ex.Message );
			}

			throw ex;
		}

		/// <summary>
		/// A non-HiException is wrapped with the (string, Exception) constructor, so the new
		/// exception's Code is 0 and the original becomes its InnerException.
		/// </summary>
		public static void ThrowHiException( Exception ex )
		{
			if( ex is HiException )
			{
				throw ex;
			}
			else
			{
				throw new HiException( ex.Message, ex );
			}
		}

		public void ThrowException<T>( T id, params object[] args )
		{
			// Taken first, so the log names the method that called ThrowException.
			CallInfo methodInfo = CallStack.GetCallingMethodInfo();

			Config.Instance.Logger.WriteError<T>(methodInfo, id, args);

			HiException hiException = HiExceptionHelper.MakeException<T>( id, args );

			throw hiException;
		}

		private void LogSystemException(string message)
		{
			// Converts the enum member to its number, then to text, to use as the log entry's id.
			string strErrorID = Convert.ChangeType(Messages.MessageID.ERR_SYSTEM_EXCEPTION_OCCURED_1, typeof(UInt64)).ToString();
			string msg = string.Format("{0} {1}", HiResourceManager.GetString(Messages.MessageID.ERR_SYSTEM_EXCEPTION_OCCURED_1), message);
			// Index 3 counts up from LogSystemException's own frame. With no inlining, it passes
			// over the public handler and that handler's caller and reports the frame above those.
			Config.Instance.Logger.WriteHandledError(strErrorID, msg, CallStack.GetMethodInfo(3));
		}
	}
}
