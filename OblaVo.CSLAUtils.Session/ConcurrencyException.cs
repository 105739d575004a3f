using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using CSLA;

using OblaVo.CommonInterfaces;
using OblaVo.CSLAUtils.SessionExceptions;

namespace OblaVo.CSLAUtils.Session
{
	/// <summary>
	/// Allows a presentation layer to cope with concurrency exceptions by restoring itself to
	/// the state defined by the server side object. Also allows the presentation layer to override behaviour
	/// and process the exception itself.
	/// </summary>
	[Serializable()]
	public class ConcurrencyException : BaseSessionException
	{
		/// <summary>
		/// Server-side state used to restore the presentation layer after a concurrency conflict;
		/// may be null.
		/// </summary>
		CSLA.BusinessBase mServerState;

		public ConcurrencyException(BusinessBase serverState)
			: base()
		{
			mServerState = serverState;
		}
		
		public ConcurrencyException(string message, BusinessBase serverState)
			: base(message)
		{
			mServerState = serverState;
		}
		
		public ConcurrencyException(string message, Exception innerException, BusinessBase serverState)
			: base(message, innerException)
		{
			mServerState = serverState;
		}

		[
		  SecurityPermission(
		   SecurityAction.LinkDemand,
		   Flags = SecurityPermissionFlag.SerializationFormatter)]
		protected ConcurrencyException(SerializationInfo info,
									   StreamingContext context)
			: base(info, context)
		{
			// Must use the same "ServerState" key that GetObjectData writes, or deserialization
			// fails.
			mServerState = (BusinessBase)info.GetValue("ServerState", typeof(BusinessBase));
		}
		
		public BusinessBase ServerState
		{
			get { return mServerState; }
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// The server object is serialized with the exception, so the client gets its latest
			// state.
			info.AddValue("ServerState", mServerState);
		}
	}
}
