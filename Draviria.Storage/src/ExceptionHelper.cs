/*
 * Builds exceptions from a message id. The resource text for the id, formatted with any arguments,
 * becomes the message, and the id converted to UInt64 becomes the Code. HiExceptionHelper returns
 * a HiException. ExceptionHelper<C, L> creates an instance of C, writes a debug line and an error
 * entry through the logger it is given, and then throws.
 */
namespace Draviria.Storage
{
	using System;
    using System.Text;

	/// <summary>
	/// Helper class for exceptions
	/// </summary>
	public class HiExceptionHelper
	{
		/// <summary>
		/// Make an exception
		/// </summary>
		public static HiException MakeException<T>(T id, params object[] args)
		{
			HiException ex = null;

			// With no arguments, string.Format is skipped, so braces in the resource text are
			// never read as placeholders and cannot make formatting throw.
			if (args.Length == 0)
				ex = new HiException(HiResourceManager.GetString<T>(id), (UInt64)Convert.ChangeType(id, typeof(UInt64)));
			else
				ex = new HiException(string.Format(HiResourceManager.GetString<T>(id), args), (UInt64)Convert.ChangeType(id, typeof(UInt64)));

			return ex;
		}
	}
	/// <summary>
	/// Helper class for generic exception
	/// </summary>
	public class ExceptionHelper<C, L>
		where C: HiException, new()
		where L : ILogger
	{
		public static void ThrowNewException<T>(L logger, T id, params object[] args)
		{
			C ex = default(C);

			string message;
			if (args.Length == 0)
			{
				message = HiResourceManager.GetString<T>(id);
			}
			else
			{
				message = string.Format(HiResourceManager.GetString<T>(id), args);
			}
			// The id must be convertible to UInt64: enum member 7 gives 7. A negative value makes
			// Convert throw OverflowException.
			UInt64 iCode = (UInt64)Convert.ChangeType(id, typeof(UInt64));

			// The new() constraint only allows a parameterless constructor, so the message and
			// code are filled in afterwards with SetExceptionContext.
			ex = new C();
			ex.SetExceptionContext(message, iCode);
			logger.WriteDebug("Throwing exception. Exception Type: {0}, Message: {1}, Code: {2}.", ex, message, iCode);
			logger.WriteError<T>(id, args);

			// Finally throw the exception
			throw ex;
		}
	}
}
