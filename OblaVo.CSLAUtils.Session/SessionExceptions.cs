using System;
using System.Runtime.Serialization;

namespace OblaVo.CSLAUtils.SessionExceptions
{
	/// <summary>
	/// Base of the exceptions raised by the session layer.
	/// </summary>
	[Serializable]
	public class BaseSessionException : Exception
	{
		public BaseSessionException()
		{
		}

		public BaseSessionException(string message)
			: base(message)
		{
		}

		public BaseSessionException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected BaseSessionException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// Thrown when a call needs an online session and the session is not.
	/// </summary>
	[Serializable]
	public class SessionInvalidException : BaseSessionException
	{
		public SessionInvalidException(string message)
			: base(message)
		{
		}
	}
}
