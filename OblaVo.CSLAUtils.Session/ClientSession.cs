using System;
using System.Collections;
using System.Security.Principal;
using CSLA;

using OblaVo.CommonInterfaces;
using OblaVo.CSLAUtils.SessionExceptions;

namespace OblaVo.CSLAUtils.Session
{
	public class ClientSession : Session2
	{
		readonly object mLockObject = new object();

		public ClientSession() : base(false)
		{
		}
		
		/// <summary>
		/// Authenticates channel through which CSLA invokes server
		/// Running on the client side reestablishes the system principal.
		/// 
		/// The authentication is performed prior to every dataportal call to the server.
		/// After authentication, the Server side Principal is stored as a class member on the dataportal implementation
		/// (CSLARemotingPortal.cs etc...)
		/// </summary>
		protected void CheckOnline()
		{   
			// Serializes principal updates so each calling thread carries MyPrincipal before the
			// portal call.
			lock(mLockObject)
			{
				// makes this useable by different threads on the client
				if (this.MyPrincipal != null && this.MyPrincipal != System.Threading.Thread.CurrentPrincipal)
				{
					System.Threading.Thread.CurrentPrincipal = this.MyPrincipal;
				}
			}

			// Checked after the principal is set, so an offline session still updates the thread
			// principal before throwing.
			if (!this.Online)
			{
				throw new SessionInvalidException("Session not online");
			}
		}

		public override IAsyncResult BeginGetList(CriteriaBase criteria, AsyncCallback completeCallBack, object state)
		{
			CheckOnline();

			try
			{
				// Logging here covers only queuing the background fetch; DoGetList logs the real
				// portal call again.
				PortalLogger.BeginLogPortalCall(criteria.ObjectType.Name, PortalOpType.Fetch);

				return base.BeginGetList(criteria, completeCallBack, state);
			}
			finally
			{
				PortalLogger.EndLogPortalCall(criteria.ObjectType.Name, PortalOpType.Fetch);
			}
		}
		
		protected override IList DoGetList(CriteriaBase criteria)
		{
			CheckOnline();

			try
			{
				PortalLogger.BeginLogPortalCall(criteria.ObjectType.Name, PortalOpType.Fetch);

				// the client always invokes remote portal when fetching
				return (IList)GenuineDataPortal.Fetch(criteria);
			}
			finally
			{
				PortalLogger.EndLogPortalCall(criteria.ObjectType.Name, PortalOpType.Fetch);
			}
		}
		
		protected override object DoGetObject(CriteriaBase criteria)
		{
			CheckOnline();

			try
			{
				PortalLogger.BeginLogPortalCall(criteria.ObjectType.Name, PortalOpType.Fetch);

				// the client always invokes remote portal when fetching
				return GenuineDataPortal.Fetch(criteria);
			}
			finally
			{
				PortalLogger.EndLogPortalCall(criteria.ObjectType.Name, PortalOpType.Fetch);
			}
		}

		protected override object DoNewObject(CriteriaBase criteria)
		{
			CheckOnline();

			try
			{
				PortalLogger.BeginLogPortalCall(criteria.ObjectType.Name, PortalOpType.Create);

				// the client always invokes remote portal when creating
				return GenuineDataPortal.Create(criteria);
			}
			finally
			{
				PortalLogger.EndLogPortalCall(criteria.ObjectType.Name, PortalOpType.Create);
			}
		}
		
		protected override object DoSaveObject(object saveable)
		{
			CheckOnline();

			try
			{
				PortalLogger.BeginLogPortalCall(saveable.GetType().Name, PortalOpType.Update);	
				
				// no local saving
				return GenuineDataPortal.Update(saveable);
			}
			finally
			{
				PortalLogger.EndLogPortalCall(saveable.GetType().Name, PortalOpType.Update);	
			}
		}
		
		protected override void DoPageList(PageableCriteriaBase criteria, ListPagedCallback pageFetched)
		{
			CheckOnline();

			try
			{
			
				PortalLogger.BeginLogPortalCall(criteria.GetType().Name, PortalOpType.Page);
				
				// Gives the remote paging call mPagingInvocationTimeoutMins instead of the default
				// invocation timeout, since pages stream back while it runs.
				using(new Belikov.GenuineChannels.Security.SecurityContextKeeper(new Belikov.GenuineChannels.Security.SecuritySessionParameters(Belikov.GenuineChannels.Security.SecuritySessionServices.DefaultContext.Name, Belikov.GenuineChannels.Security.SecuritySessionAttributes.None, TimeSpan.FromMinutes(this.mPagingInvocationTimeoutMins))))
				{						
					// the client always invokes remote portal when paging
					GenuineDataPortal.Fetch(criteria);
				}

				// Not called if Fetch throws, so after a failure the helper keeps its caller
				// references.
				criteria.PagingCallbackObject.Complete(null, false, null);
			}
			finally
			{
				PortalLogger.EndLogPortalCall(criteria.GetType().Name, PortalOpType.Page);
			}
		}
		
		/// <summary>
		/// No CheckOnline here, because logging on is how the session becomes online.
		/// </summary>
		protected override IIdentity DoLogOn(CriteriaBase criteria)
		{
			// the client always invokes remote portal when fetching
			return (IIdentity)GenuineDataPortal.Fetch(criteria);
		}

		protected override object DoTryGetObject(CriteriaBase criteria)
		{
			// Skips CheckOnline, so it can be called while offline.
			try
			{
				PortalLogger.BeginLogPortalCall(criteria.GetType().Name, PortalOpType.Fetch);

				return GenuineDataPortal.Fetch(criteria);
			}
			finally
			{
				PortalLogger.EndLogPortalCall(criteria.GetType().Name, PortalOpType.Fetch);
			}
		}
	}
}
