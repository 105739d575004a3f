/*
 * Defines the argument types carried by session events and callbacks, plus pageable criteria and
 * an operation-kind enum. Each args class stores its values once in the constructor and exposes
 * them read-only, except PreviewExceptionEventArgs, whose properties are all settable so a handler
 * can record the error and mark it handled. Paged results share one base: ListPagedEventArgs
 * carries a page and its progress, and ListPagedCallbackArgs adds an opaque caller state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace OblaVo.CSLAUtils.Session
{
    [Serializable]
    public class PageableCriteriaBase : CSLA.CriteriaBase
    {
        /// <summary>
        /// Feedback target for paged fetches; ServerSession.DoPageList calls Complete on it
        /// directly, so it must be set before paging through that session.
        /// </summary>
        public OblaVo.CommonInterfaces.IDataFetchFeedback PagingCallbackObject;
        public PageableCriteriaBase(Type type)
            : base(type)
        {
        }
    }

    public delegate void ListPagedCallback(Object sender , ListPagedCallbackArgs e);

    /// <summary>
    /// Hands back the state object the caller supplied, unchanged, alongside the page and progress
    /// held by the base class.
    /// </summary>
    public class ListPagedCallbackArgs : ListPagedEventArgs
    {
        private object mState;
        public ListPagedCallbackArgs(IList list, int progress, object state)
            : base(list , progress )
        {
            mState = state;
        }
        public object State
        {
            get
            {
                return mState;
            }
        }
    }
    
    public class ListFetchedEventArgs : EventArgs
    {
        private IList mList;

        public ListFetchedEventArgs(IList list)
        {
            mList = list;
        }

        /// <summary>
        /// Gets the results of the list request
        /// </summary>
        public IList List
        {
            get
            {
                return mList;
            }
        }

    }

    public class ObjectFetchedEventArgs : EventArgs
    {
        private object mFetched;

        public ObjectFetchedEventArgs(object fetched)
        {
            mFetched = fetched;
        }

        /// <summary>
        /// Gets the results of the fetch request
        /// </summary>
        public object Fetched
        {
            get
            {
                return mFetched;
            }
        }

    }

    public class ObjectCreatedEventArgs : EventArgs
    {
        private object mCreated;

        public ObjectCreatedEventArgs(object created)
        {
            mCreated = created;
        }

        /// <summary>
        /// Gets the results of the create request
        /// </summary>
        public object Created
        {
            get
            {
                return mCreated;
            }
        }
    }

    /// <summary>
    /// Derives from CancelEventArgs, so each paged event also carries a Cancel flag that a handler
    /// can set.
    /// </summary>
    public class ListPagedEventArgs : CancelEventArgs
    {
        private IList mList;
        private int mProgress;

        public ListPagedEventArgs(IList list, int progress)
        {
            mList = list;
            mProgress = progress;
        }

        /// <summary>
        /// Gets the results of the list request
        /// </summary>
        public IList List
        {
            get
            {
                return mList;
            }
        }


        /// <summary>
        /// Gets the progress of the list request
        /// </summary>
        public int Progress
        {
            get
            {
                return mProgress;
            }
        }

    }

    public class ObjectSavedEventArgs : EventArgs
    {
        private object mSaved;

        public ObjectSavedEventArgs(object saved)
        {
            mSaved = saved;
        }

        /// <summary>
        /// Gets the results of the save request
        /// </summary>
        public object Saved
        {
            get
            {
                return mSaved;
            }
        }
    }

    public class PreviewExceptionEventArgs : EventArgs
    {

        /// <summary>
        /// Everything here is mutable: a handler may replace Error or set IsHandled, and
        /// IsBackgroundOperation is also writable rather than fixed at construction.
        /// </summary>
        public Exception Error { get; set; }
        public bool IsHandled { get; set; }
        public bool IsBackgroundOperation { get; set; }
    }

    /// <summary>
    /// Kind of data-portal operation, passed to PortalLogger's begin and end calls.
    /// </summary>
    public enum PortalOpType
    {
        Create,
        Fetch,
        Page,
        Update
    }
}
