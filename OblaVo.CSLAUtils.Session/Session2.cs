using System;
using System.Collections;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Messaging;
using System.Security.Principal;
using System.Configuration;
using System.Threading;
using CSLA;

using OblaVo.CommonInterfaces;
using OblaVo.CSLAUtils.SessionExceptions;

namespace OblaVo.CSLAUtils.Session
{
	/// <summary>
	/// Very key type of the system. Layers in additional behaviours through raising events as operations
	/// are performed on Objects (for UI updating etc.). Provides the main methods for getting, saving and paging objects, all in their
	/// async and synchronous forms.
	/// </summary>
	public abstract class Session2
	{
		#region PageCallbackHelper
		/// <summary>
		/// Type in charge of connecting the paging protocol in the form of IDataFetchFeedback and the ListPagedCallback. This allows user callbacks to be invoked as we see fit within the paging process. Note that the end of the list cannot be said to have been reached until after the paging call
		/// has completed on the server. See <see cref="OblaVo.CSLAUtils.PageableCriteriaBase"/>
		/// </summary>
		internal class PageCallbackHelper : MarshalByRefObject, IDataFetchFeedback
		{
			public event ListPagedEventHandler PageFetched;

			bool mCancelled;
			int mPageSize;
			
			ListPagedCallback mCallersCallback;
			object mCallersState;

			/// <summary>
			/// Constructor
			/// </summary>
			/// <param name="callersCallback"></param>
			/// <param name="callersState"></param>
			public PageCallbackHelper(ListPagedCallback callersCallback, object callersState)
			{
				mCallersCallback = callersCallback;
				mCallersState = callersState;
			}
			#region Public Methods

			/// <summary>
			/// Callback through which the server code informs us of progress.
			/// </summary>
			/// <param name="progressValue"></param>
			/// <param name="cancelled"></param>
			public void Progress(int progressValue, ref bool cancelled)
			{
			}

			/// <summary>
			/// Callback through which the server code supplies us with the next page of data.
			/// </summary>
			/// <param name="list"></param>
			/// <param name="progressValue"></param>
			/// <param name="cancelled"></param>
			public void NextPage(IList list, int progressValue, ref bool cancelled)
			{			
				ListPagedEventArgs e = new ListPagedEventArgs(list, progressValue);			

				// let any subscribers to this event have first go....
				if (PageFetched != null)
				{
					PageFetched(this, e);
				}

				// The final Cancel goes back to the server through the ref parameter, ending
				// paging early.
				cancelled = e.Cancel;
			}

			/// <summary>
			/// Callback through which the server informs us that paging is complete.
			/// </summary>
			/// <param name="result"></param>
			/// <param name="cancelled"></param>
			/// <param name="error"></param>
			public void Complete(object result, bool cancelled, System.Exception error)
			{
				// release our references so they can be garbage collected ASAP.
				this.mCallersCallback = null;
				this.mCallersState = null;
				
			}
			#endregion

			#region Properties

			/// <summary>
			/// Gets or sets the pagesize to be requested from the server. The server may actually return fewer objects per page (if
			/// for example the max page size limit is less that that requested here, or acts as a default). Alternatively since
			/// the daat fetch streams the data back in a graduated lump of PageSize objects at a time, using the page size ensures
			/// we receive fewer discrete lumps. (Note PageSize may not be implemented as actually a different thing but the idea is the
			/// same).
			/// </summary>
			public int PageSize
			{
				get {return this.mPageSize;}
				set {this.mPageSize = value;}
			}

			/// <summary>
			/// Gets the cancelled status of the operation. 
			/// </summary>
			public bool Cancelled
			{
				get { return this.mCancelled;}
				set {this.mCancelled = value;}
			}

			/// <summary>
			/// Gets the callback supplied by the caller of the paging operation (if any)
			/// </summary>
			public ListPagedCallback CallersCallback
			{
				get{ return this.mCallersCallback;}
			}

			/// <summary>
			/// Gets the state object supplied by the caller of the paging operation (if any)
			/// </summary>
			public object CallersState
			{
				get{ return this.mCallersState;}
			}

			#endregion
		}
		#endregion

		public event ListFetchedEventHandler ListFetched;

		public event ObjectFetchedEventHandler ObjectFetched;
		
		public event ListPagedEventHandler ListPaged;

		public event ObjectCreatedEventHandler ObjectCreated;

		public event ObjectSavedEventHandler ObjectSaved;

		public event LoggedOnEventHandler LoggedOn;

		public event LoggedOffEventHandler LoggedOff;

		/// <summary>
		/// 	<see cref="PreviewExceptionEventArgs"/>.
		/// </summary>
		public event PreviewExceptionHandler PreviewException;

        /// <summary>
        /// This function is called twice during exception handling. Once from either of the EndMethod or BeginMethod
        /// functions and then once in the Catch of the regular synchronous functions. Although it should be possible
        /// to register a handler ahead of that of the background thread handles synchronously. However we are not making
        /// any guarantees about the order of the PreviewException subscribers.
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="isPagingRequest"></param>
        /// <returns></returns>
        bool ProcessException(ref Exception exception, bool isPagingRequest)
        {
            // With no subscribers the exception is never handled, and callers rethrow the original
            // unchanged.
            if (PreviewException != null)
            {
                PreviewExceptionEventArgs e = new PreviewExceptionEventArgs();
                e.Error = exception;
                e.IsBackgroundOperation = IsBackground(isPagingRequest);

                PreviewException(this, e);

                // A subscriber may swap the exception; callers throw this one only when IsHandled
                // is true.
                exception = e.Error;
                return e.IsHandled;
            }
            else
            {
                return false;
            }
        }
		
		
		/// <summary>
		/// Allows processing two circumstances, paging and other. This is necessary because in the case of paging requests, our thread (from the endxx# functions) itself
		/// </summary>
		/// <param name="isPagingRequest"></param>
		/// <returns></returns>
		static bool IsBackground(bool isPagingRequest)
		{
			// Paging requests never count as background, even though BeginPageList runs them on a
			// pool thread.
			return (isPagingRequest == false && Thread.CurrentThread.IsBackground);
		}

		/// <summary>
		/// Starts at -1 and counts down, so the first NewID is -2 and later IDs are always
		/// negative.
		/// </summary>
		private static int mNewID = -1;

		private const string Client = "Client";

		private bool mOnline;
		/// <summary>
		/// Copied into each paging helper when paging starts, so a later change affects only later
		/// calls.
		/// </summary>
		private int mPageSize = 10; // sensible default - Override if you wish to use larger or smaller values
		
		/// <summary>
		/// Per-call timeout in minutes for a client paging call; may be overridden from
		/// PagingTimeoutMins in configuration.
		/// </summary>
		protected double mPagingInvocationTimeoutMins = 5.0;

		private static Session2 mSession;

		private static readonly object mSessionLock = new object();

		/// <summary>
		/// Get the location parameter specified in the application configuration.
		/// </summary>
		public static string Location
		{
			get { return CSLA.ConfigurationSettings.AppSettings["Location"]; }
		}

		/// <summary>
		/// Starts an asynchronous fetch of a list of business objects from the dataportal.
		/// </summary>
		/// <param name="criteria"></param>
		/// <param name="completeCallBack"></param>
		/// <param name="state"></param>
		/// <returns></returns>
		public virtual IAsyncResult BeginGetList(CriteriaBase criteria, AsyncCallback completeCallBack, object state)
		{
			// both the exec methods and the callback methods are executed on a background thread....
			FetchListDelegate fetchList = new FetchListDelegate(GetList);
			// GetList runs on a thread-pool thread, so ListFetched and completeCallBack fire
			// there, not on the caller's thread.
			return fetchList.BeginInvoke(criteria, completeCallBack, state);
		}

		/// <summary>
		/// Raises the ListFetched event.
		/// </summary>
		/// <param name="list"></param>
		protected virtual void OnListFetched(IList list)
		{
			if (ListFetched != null)
			{
                this.ListFetched(this, new ListFetchedEventArgs(list));
			}
		}

		/// <summary>
		/// Blocking synchronous function to obtain
		/// </summary>
		/// <param name="criteria"></param>
		/// <returns></returns>
		public IList GetList(CriteriaBase criteria)
		{
			IList list = null;
			// Works in the same general way as the code below
			try
			{
				list = DoGetList(criteria);
				this.SetOnline(true);
			}
			catch (Exception error)
			{
				// When handled, the possibly replaced exception is thrown, which resets its stack
				// trace; otherwise the original is rethrown intact.
				if ( this.ProcessException(ref error, false) )
				{
					throw error;
				}
				else
				{
					throw;
				}
			}

			// list maybe null...but we do not care here Exposing event:
			this.OnListFetched(list);

			return list;
		}

		/// <summary>
		/// Ends an asynchronous fetch, throwing any exceptions if one occurred (it first asks the Error handler if
		/// the exception has been handled appropriately...)
		/// </summary>
		/// <param name="ar"></param>
		/// <returns></returns>
		public virtual IList EndGetList(IAsyncResult ar)
		{
			IList list = null;
			try
			{
				// Throws NullReferenceException if ar did not come from BeginGetList on this
				// session.
				list = ((ar as AsyncResult).AsyncDelegate as FetchListDelegate).EndInvoke(ar);
				this.SetOnline(true);
			}
			catch (Exception error)
			{
				if ( this.ProcessException(ref error, false) )
				{
					throw error;
				}
				else
				{
					throw;
				}
			}

			// ListFetched was raised by GetList where the fetch ran.
			return list;
		}

		// fetches, in a background thread, ultimately just calls the DoGetObject, which will do different things
		// depending on whether the client is connected or not.
		/// <summary>
		/// Starts an asynchronous fetch on the dataportal for a single business object.
		/// </summary>
		/// <param name="criteria"></param>
		/// <param name="completeCallback"></param>
		/// <param name="state"></param>
		/// <returns></returns>
		public IAsyncResult BeginGetObject(CriteriaBase criteria, AsyncCallback completeCallback, Object state)
		{
			FetchObjectDelegate fetchObject = new FetchObjectDelegate(GetObject);

			// both the exec methods and the callback methods are executed on the background thread....
			return fetchObject.BeginInvoke(criteria, completeCallback, state);
		}

		/// <summary>
		/// Raises the ObjectFetched event.
		/// </summary>
		/// <param name="fetched"></param>
		protected virtual void OnObjectFetched(object fetched)
		{
			if (this.ObjectFetched != null)
			{
				this.ObjectFetched(this, new ObjectFetchedEventArgs(fetched));
			}
		}

		/// <summary>
		/// Call from a non-UI thread - it gets a business object if it is already in the cache, and returns
		/// a null if not.
		/// </summary>
		/// <param name="criteria"></param>
		/// <returns></returns>
		public object TryGetObject(CriteriaBase criteria)
		{
			object obj = null;
			try
			{
				// Unlike GetObject this never calls SetOnline, so a successful try does not bring
				// the session online.
				obj = DoTryGetObject(criteria);
			}
			catch (Exception error)
			{
				if ( this.ProcessException(ref error, false) )
				{
					throw error;
				}
				else
				{
					throw;
				}
			}

			// obj may be null...but we don't care here
			this.OnObjectFetched(obj); 

			return obj;
		}
		
		public IPrincipal MyPrincipal { get; set;}

		public object GetObject(CriteriaBase criteria)
		{
			object obj = null;

			try
			{
				obj = DoGetObject(criteria);

				this.SetOnline(true);
			}
			catch (Exception error)
			{
				if ( this.ProcessException(ref error, false) )
				{
					throw error;
				}
				else
				{
					throw;
				}
			}
			// obj may be null...but we don't care here
			this.OnObjectFetched(obj); 

			return obj;
		}

		/// <summary>
		/// Ends an async GetObject, throwing intercepted exceptions (after allowing them to be intercepted..).
		/// </summary>
		/// <param name="result"></param>
		/// <returns></returns>
		public object EndGetObject(IAsyncResult result)
		{
			object obj = null;

			try
			{
				obj = ((result as AsyncResult).AsyncDelegate as FetchObjectDelegate).EndInvoke(result);

				this.SetOnline(true);
			}
			catch (Exception error)
			{
				if ( this.ProcessException(ref error, false) )
				{
					throw error;
				}
				else
				{
					throw;
				}
				
			}

			// ObjectFetched was raised by GetObject where the fetch ran.
			return obj;
		}
		// Paging


		/// <summary>
		/// async paging call. You supply an IDataFetchFeedback for paging, just as we did before. Note that this DataPortal call sequence is now async all the way to the server. No more separate events, kludgy delegates and threads to make your UI talk... yippee.
		/// </summary>
		/// <param name="criteria"></param>
		/// <param name="pageFetched"></param>
		/// <param name="completeCallback"></param>
		/// <param name="state"></param>
		/// <returns></returns>
		public IAsyncResult BeginPageList(PageableCriteriaBase criteria, ListPagedCallback pageFetched, AsyncCallback completeCallback, Object state)
		{
			if (criteria == null)
			{
				throw new ArgumentNullException("criteria");
			}

			// Prepare the helper object - we could subclass and override its methods to e.g. refresh the UI etc...
			PageCallbackHelper helper = new PageCallbackHelper(pageFetched, state);
			helper.PageFetched += new ListPagedEventHandler(pageHelper_PageFetched);
			helper.PageSize = this.PageSize;
			// The data portal reports pages through this helper, which routes them to ListPaged
			// and then to pageFetched.
			criteria.PagingCallbackObject = helper;
	
			PageListDelegate pageList = new PageListDelegate(DoPageList);

			// we initiate the call specifying that completeCallback is to be called when it completes, otherwise we
			// could call EndPageList() explicitly within the pageFetched callback method.
			return pageList.BeginInvoke(criteria, pageFetched, completeCallback, state);
		}

		/// <summary>
		/// synchronous paging call. You supply an IDataFetchFeedback for paging, just as we did before.
		/// </summary>
		/// <param name="criteria"></param>
		/// <param name="pageFetched"></param>
		/// <param name="state"></param>
		public void PageList(PageableCriteriaBase criteria, ListPagedCallback pageFetched, object state)
		{
			try
			{
				if (criteria == null)
				{
					throw new ArgumentNullException("criteria");
				}

				// Prepare the helper object - we could subclass and override its methods to e.g. refresh the UI etc...
				PageCallbackHelper helper = new PageCallbackHelper(pageFetched, state);
				// Same wiring as BeginPageList, but inside the try so a null criteria also goes
				// through PreviewException.
				helper.PageFetched += new ListPagedEventHandler(pageHelper_PageFetched);
				helper.PageSize = this.PageSize;
				criteria.PagingCallbackObject = helper;

				DoPageList(criteria, pageFetched);
			}
			catch (Exception error)
			{
				if (this.ProcessException(ref error, true))
				{
					throw error;
				}
				else
				{
					throw;
				}
			}
		}
		
		/// <summary>
		/// <see cref="PageCallbackHelper"/>. 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void pageHelper_PageFetched(object sender, ListPagedEventArgs e)
		{
			// Runs before any subscriber sees the page, so objects in it are already marked as
			// deserialized.
			DataPortal.SetAsDeserialized(e.List);
			
			e.Cancel = OnListPaged(e.List, e.Progress);

			PageCallbackHelper helper = sender as PageCallbackHelper;

			ListPagedCallbackArgs args = new ListPagedCallbackArgs(e.List, e.Progress, helper.CallersState);
			
			// The caller's callback is skipped once ListPaged has cancelled; its own Cancel then
			// decides whether paging stops.
			if (!e.Cancel && helper.CallersCallback != null)
			{
				helper.CallersCallback(this, args);

				e.Cancel = args.Cancel;
			}
		}

		/// <summary>
		/// Allow subclass selective prevention of callback here.
		/// </summary>
		/// <param name="list"></param>
		/// <param name="progress"></param>
		/// <returns></returns>
		protected virtual bool OnListPaged(IList list, int progress)
		{
			ListPagedEventArgs e = new ListPagedEventArgs(list, progress);

			if (this.ListPaged != null)
			{
				this.ListPaged(this, e);
			}

			return e.Cancel;
		}

		/// <summary>
		/// Ends an async PageList
		/// </summary>
		/// <param name="ar"></param>
		public void EndPageList(IAsyncResult ar)
		{
			// Not not assign result because we will get it via the callback..
			try
			{
				((ar as AsyncResult).AsyncDelegate as PageListDelegate).EndInvoke(ar);
			}
			catch (Exception error)
			{
				if (this.ProcessException(ref error, true))
				{
					throw error;
				}
				else
				{
					throw;
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the pagesize to be used, for all fetch operations.
		/// </summary>
		public int PageSize
		{
			get
			{
				return mPageSize;
			}
			set
			{
				mPageSize = value;
			}

		}
		// End Paging Region
		
		public IAsyncResult BeginNewObject(CriteriaBase criteria, AsyncCallback userCallback, object state)
		{
			NewObjectDelegate newObjectDelegate = new NewObjectDelegate(NewObject);

			// both the exec methods and the callback methods are executed on the background thread....
			return newObjectDelegate.BeginInvoke(criteria, userCallback, state);
		}
		
		protected virtual void OnObjectCreated(object created)
		{
			if (this.ObjectCreated != null)
			{
				this.ObjectCreated(this, new ObjectCreatedEventArgs(created));
			}
		}
		
		public object NewObject(CriteriaBase criteria)
		{
			object obj = null;

			try
			{
				obj = DoNewObject(criteria);

				this.SetOnline(true);
			}
			catch (Exception error)
			{
				if ( this.ProcessException(ref error, false) )
				{
					throw error;
				}
				else
				{
					throw;
				}
			}

			// obj may be null...we don't care here.
			this.OnObjectCreated(obj);

			return obj;
		}

		// works the same as all the other EndXX methods
		public object EndNewObject (IAsyncResult ar)
		{
			object obj = null;
			try
			{
				obj = ((ar as AsyncResult).AsyncDelegate as NewObjectDelegate).EndInvoke(ar);

				this.SetOnline(true);
			}
			catch (Exception error)
			{
				if ( this.ProcessException(ref error, false) )
				{
					throw error;
				}
				else
				{
					throw;
				}
			}
			// ObjectCreated was raised by NewObject where the create ran.
			return obj;
		}
		
		public IAsyncResult BeginSaveObject(object saveable, AsyncCallback completeCallback, object state)
		{
			SaveObjectDelegate saveObject = new SaveObjectDelegate(SaveObject);

			// both the exec methods and the callback methods are executed on the background thread....
			return saveObject.BeginInvoke(saveable, completeCallback, state);
		}

		protected void OnObjectSaved(object saved)
		{
			if (this.ObjectSaved != null)
			{
				this.ObjectSaved(this, new ObjectSavedEventArgs(saved));
			}
		}
		
		public object SaveObject(object saveable)
		{
			object obj;

			try
			{
				obj = DoSaveObject(saveable);

				this.SetOnline(true);
			}
			catch (Exception error)
			{
				// if is a concurrency exception, return the latest version of the server side object
				object candidate = null;
				
				// Captured before ProcessException, because a subscriber may replace the
				// exception.
				if (error is DataPortalException)
				{
					candidate = ((DataPortalException)error).BusinessObject;
				}
				
				if ( this.ProcessException(ref error, false) )
				{
					// A handled ConcurrencyException returns the server object instead of throwing
					// and skips ObjectSaved; the result may be null.
					if (error is ConcurrencyException)
					{
						return candidate;
					}
					else
					{
						throw error;
					}
				}
				else
				{
					throw;
				}
			}

			// obj may be null...we don't care here.
			this.OnObjectSaved(obj);

			return obj;
		}
		
		public object EndSaveObject (IAsyncResult ar)
		{
			object obj;

			try
			{
				obj = ((ar as AsyncResult).AsyncDelegate as SaveObjectDelegate).EndInvoke(ar);

				this.SetOnline(true);
			}
			catch (Exception error)
			{
				if ( this.ProcessException(ref error, false) )
				{
					throw error;
				}
				else
				{
					throw;
				}
			}
			// ObjectSaved was raised by SaveObject where the save ran, and not for a handled
			// concurrency failure.
			return obj;
		}
		
		public IAsyncResult BeginLogOn(CriteriaBase criteria, AsyncCallback completeCallback, object state)
		{
			LogOnDelegate logonDelegate = new LogOnDelegate(LogOn);

			// both the exec methods and the callback methods are executed on the background thread....
			return logonDelegate.BeginInvoke(criteria, completeCallback, state);
		}

		/// <summary>
		/// 
		/// provides a natural place to additional subscribe to the LoggedOn event.
		/// 
		/// </summary>
		protected virtual void OnLoggedOn()
		{
			if (this.LoggedOn != null)
			{
				this.LoggedOn(this, System.EventArgs.Empty);
			}
		}
		
		protected virtual void OnLoggedOff()
		{
			if (this.LoggedOff != null)
			{
				this.LoggedOff(this, System.EventArgs.Empty);
			}
		}
		
		public IIdentity LogOn(CriteriaBase criteria)
		{
			if (criteria == null)
			{
				throw new ArgumentNullException("criteria");
			}

			IIdentity identity = null;

			try
			{
				identity = DoLogOn(criteria);

				// There are more effective ways of determining online-ness but it's probably a stylistic preference
				// crediting the online state from a successful logon
				this.SetOnline( (identity != null ? identity.IsAuthenticated : false ));
			}
			catch (Exception error)
			{
				if ( this.ProcessException(ref error, false) )
				{
					throw error;
				}
				else
				{
					throw;
				}
			}

			return identity;
		}
		
		public IIdentity EndLogOn(IAsyncResult ar)
		{
			IIdentity identity = null;

			try
			{
				identity = ((ar as AsyncResult).AsyncDelegate as LogOnDelegate).EndInvoke(ar);

				// There are more effective ways of determining online-ness but it's probably a stylistic preference
				// crediting the online state from a successful logon
				this.SetOnline((identity != null ? identity.IsAuthenticated : false));
			}
			catch (Exception error)
			{
				if ( this.ProcessException(ref error, false) )
				{
					throw error;
				}
				else
				{
					throw;
				}
			}

			return identity;
		}
		
		protected abstract IList DoGetList(CriteriaBase criteria);
		
		protected abstract object DoGetObject(CriteriaBase criteria);
		
		protected abstract object DoTryGetObject(CriteriaBase criteria);

		/// <summary>
		/// Handle the actual paging.
		/// </summary>
		/// <param name="criteria"></param>
		/// <param name="pageFetched"></param>
		protected abstract void DoPageList(PageableCriteriaBase criteria, ListPagedCallback pageFetched);
	
		protected abstract object DoNewObject(CriteriaBase criteria);
		
		protected abstract object DoSaveObject(object saveable);
		
		protected abstract IIdentity DoLogOn(CriteriaBase criteria);

		protected Session2(bool online)
		{
			mOnline = online;

			// PagingTimeoutMins obtained from the application configuration. If this operation fails leave
			// 	the default value found above.
			try
			{
				// A missing key keeps 5.0; a value that fails to parse is swallowed by the empty
				// catch and also keeps 5.0.
				string paramText = System.Configuration.ConfigurationManager.AppSettings["PagingTimeoutMins"];

				if(paramText != null)
				{
					mPagingInvocationTimeoutMins = Double.Parse(paramText);
				}
			}
            catch
            {	
			}
		} 

		private delegate IList FetchListDelegate(CriteriaBase criteria);

		private delegate object FetchObjectDelegate(CriteriaBase criteria);

		private delegate IIdentity LogOnDelegate(CriteriaBase criteria);
	
		private delegate object NewObjectDelegate(CriteriaBase criteria);

		private delegate void PageListDelegate(PageableCriteriaBase criteria, ListPagedCallback pageFetched);

		private delegate object SaveObjectDelegate(object saveable);

		public static int NewID
		{
			get
			{
				// The decremented value is returned by the same atomic operation, so no two
				// threads get the same ID.
				return Interlocked.Decrement(ref mNewID);
			}
		}

		public static Session2 Instance()
		{
			// The lock makes concurrent first calls build one session between them.
			lock (mSessionLock)
			{
				if (mSession == null)
				{
					// Any Location other than exactly "Client", including a missing setting, gives a
					// ServerSession.
					if (Location == Client)
					{
						mSession = new ClientSession();
					}
					else
					{
						mSession = new ServerSession();
					}
				}
			}

			return mSession;
		}

		public bool Online
		{
			get
			{
				return mOnline;
			}
		}

		/// <summary>
		/// Replace this function if you require a call (previously hardwired to set the session credentials)
		/// to happen when you are set online again (having been off for a while...).
		/// </summary>
		/// <param name="online"></param>
		public virtual void SetOnline(bool online)
		{
			// Events fire only on a real change, so repeated successes do not raise LoggedOn
			// again.
			if (mOnline != online)
			{
				mOnline = online;
				
				if (mOnline)
				{
					this.OnLoggedOn();
				}
				else
				{
					this.OnLoggedOff();
				}
			}
		}
	}
}
