/*
 * Exception that carries a numeric Code and keeps its own copy of the message, which Message
 * returns in place of the base text. Code is 0 unless it is passed in, taken from an inner
 * HiException, or set later through SetExceptionContext.
 */
using System;

namespace Draviria.Storage
{
	public class HiException : Exception
	{
		private string message = string.Empty;

		/// <summary>
		/// Leaves message empty and Code 0 until SetExceptionContext fills them, as ExceptionHelper
		/// does.
		/// </summary>
		public HiException() : base()
		{
		}

		public HiException(string message) : base(message)
		{
			this.Code = 0;
			this.message = message;
		}

		public HiException(string message, Exception innerException) : base(message, innerException)
		{
			this.Code = 0;
			this.message = message;
		}

		/// <summary>
		/// Chosen only when the inner argument's static type is HiException, and then the inner
		/// exception's Code is carried over.
		/// </summary>
		public HiException(string message, HiException innerException) : base(message, innerException)
		{
			this.Code = innerException.Code;
			this.message = message;
		}



		public HiException(string message, UInt64 Code) : base(message)
		{
			this.Code = Code;
			this.message = message;
		}

		public HiException(string message, UInt64 Code, Exception innerException)
			: base(message, innerException)
		{
			this.Code = Code;
			this.message = message;
		}

		public string Description
		{
			get;
			set;
		}

		public UInt64 Code
		{
			get;
			set;
		}

		public override string Message
		{
			get
			{
				return message;
			}
		}

		/// <summary>
		/// Decimal text of Code: Code 1042 gives "1042".
		/// </summary>
		public string MessageCode
		{
			get
			{
				return this.Code.ToString();
			}
		}

		public void SetExceptionContext(string message, UInt64 code)
		{
			this.Code = code;
			this.message = message;
		}
	}
}
