/*
 * Implements the session's data operations by calling the CSLA data portal directly: list, object,
 * try-get and logon fetches all go through DataPortal.Fetch, with casts to IList or IIdentity
 * where needed, creation goes through Create and saving through Update.
 */
using System.Collections;
using System.Collections.Generic;

namespace OblaVo.CSLAUtils.Session
{
    public class ServerSession : Session2
    {
        public ServerSession()
            : base(true)
        {

        }
        protected override System.Collections.IList DoGetList(CSLA.CriteriaBase criteria)
        {
            return (IList)CSLA.DataPortal.Fetch(criteria);
        }

        protected override object DoGetObject(CSLA.CriteriaBase criteria)
        {
            return CSLA.DataPortal.Fetch(criteria);
        }

        protected override object DoNewObject(CSLA.CriteriaBase criteria)
        {
            return CSLA.DataPortal.Create(criteria);
        }

        protected override object DoSaveObject(object saveable)
        {
            return CSLA.DataPortal.Update(saveable);
        }

        /// <summary>
        /// Fetches once through GenuineDataPortal, discards the result, and reports completion
        /// through the criteria's PagingCallbackObject with null arguments; pageFetched is never
        /// invoked, and a null PagingCallbackObject throws.
        /// </summary>
        protected override void DoPageList(PageableCriteriaBase criteria, ListPagedCallback pageFetched)
        {
            // paging not really supported
            CSLA.GenuineDataPortal.Fetch(criteria);
            criteria.PagingCallbackObject.Complete(null , false , null);
        }

        protected override System.Security.Principal.IIdentity DoLogOn(CSLA.CriteriaBase criteria)
        {
            return (System.Security.Principal.IIdentity)CSLA.DataPortal.Fetch(criteria);
        }

        protected override object DoTryGetObject(CSLA.CriteriaBase criteria)
        {
            return CSLA.DataPortal.Fetch(criteria);
        }
    }
}
