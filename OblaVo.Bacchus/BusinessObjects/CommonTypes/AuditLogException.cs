using System;
using System.Runtime.Serialization;

namespace OblaVo.Bacchus.BusinessObjects.CommonTypes
{
	/// <summary>
	/// Thrown when the audit log cannot write an entry; the inner exception is the original error.
	/// </summary>
	[Serializable]
	public class AuditLogException : Exception
	{
		public AuditLogException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected AuditLogException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
