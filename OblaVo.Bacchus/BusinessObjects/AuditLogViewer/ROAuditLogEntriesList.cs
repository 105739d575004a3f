using System;
using System.Data;
using System.Collections;
using CSLA;
using CSLA.Data;
using GotDotNet.ApplicationBlocks.Data;
using OblaVo.Bacchus.BusinessObjects.Common;
using OblaVo.CSLAUtils.Session;
using OblaVo.Filters.Conditions;
using OblaVo.QueryBuilder;

namespace OblaVo.Bacchus.BusinessObjects.AuditLogViewer
{

	#region Factory Objects 

	/// <summary>
	/// A collection of <see cref="ROAuditLogEntry"/> objects.
	/// </summary>
	[Serializable()]
	public class ROAuditLogEntriesList : BacchusReadOnlyCollectionBase
	{
        #region Fields
        private FieldCollection mSelectFields = null;
        #endregion

		#region Constructors

		protected ROAuditLogEntriesList() {}

		/// <summary>
		/// Creates a list of ROauditlogentries passed in an ArrayList
		/// </summary>
		/// <param name="logEntries"></param>
		private ROAuditLogEntriesList(ArrayList logEntries)
		{
			// The list is unlocked only while it is being filled and locked again once filling
			// ends.
			Locked = false;
			foreach (object myObj in logEntries)
			{
				// Items that are not ROAuditLogEntry objects are skipped quietly, with no error.
				if (myObj is ROAuditLogEntry)
					List.Add(myObj as ROAuditLogEntry);
			}
			Locked = true;
		}

		#endregion
        
        #region Properties

        public ROAuditLogEntry this [int index]
		{
			get {return List[index] as ROAuditLogEntry;}
		}
		
        public FieldCollection SelectFields
        {
            get
            {
                // The field list is built once and cached for later reads.
                if (mSelectFields == null)
                {
                    mSelectFields = GetSelectFields();
                }
                return mSelectFields;
            }
        }

        /// <summary>
        /// Gets the list of fields to select from the database.
        /// Overriding classes may want to add more fields to this list.
        /// </summary>
        protected virtual FieldCollection GetSelectFields()
        {
            FieldCollection fields = new FieldCollection();

            // Add the id field
            fields.Add("ROAuditLogEntry.ID");
            fields.Add("ROAuditLogEntry.ModuleID");
            fields.Add("ROAuditLogEntry.Identifier");
            fields.Add("ROAuditLogEntry.RecordID");
            fields.Add("ROAuditLogEntry.SessionID");
            fields.Add("ROAuditLogEntry.UserID");
            fields.Add("ROAuditLogEntry.UserName");
            fields.Add("ROAuditLogEntry.NameOfUser");
            fields.Add("ROAuditLogEntry.Date");
            fields.Add("ROAuditLogEntry.ActionType");
            fields.Add("ROAuditLogEntry.ClassType");
            fields.Add("ROAuditLogEntry.ActionSubTypes");
            fields.Add("ROAuditLogEntry.IPAddress");
            fields.Add("ROAuditLogEntry.Details");
            return fields;
        }
        #endregion
        
        #region Factory Methods

		public static ROAuditLogEntriesList NewAuditLogEntriesList()
		{
			return new ROAuditLogEntriesList();
		}

		/// <summary>
		/// Creates a read-only audit log entry list based on ROAuditLogEntry
		/// </summary>
		/// <param name="logEntries">A list of ROAuditLogEntry</param>
		/// <returns></returns>
		public static ROAuditLogEntriesList NewAuditLogEntriesList(ArrayList logEntries)
		{
			return new ROAuditLogEntriesList(logEntries);
		}

		public static ROAuditLogEntriesList GetAuditLogEntriesList(Condition condition)
		{
		    return Session2.Instance().GetList(new ROAuditLogEntriesList.Criteria(condition))
		           as ROAuditLogEntriesList;
		}

		public static ROAuditLogEntriesList GetAuditLogEntriesList()
		{
			// A blank SimpleCondition is passed when no filter is given.
			return GetAuditLogEntriesList(new SimpleCondition());
		}

        /// <summary>
        /// Loads the list doing "paged" fetch 
        /// </summary>
        /// <param name="condition">Filtering condition</param>
        /// <param name="moduleList">List of modules</param>
        /// <param name="listPaged">Callback to be invoked </param>
        /// <param name="state">State to be passed to callback</param>
		public static void PageAuditLogEntriesList(Condition condition, ROModuleTypeList moduleList, ListPagedCallback listPaged, object state)
		{

            Criteria crit = new Criteria(condition);
		    // With a module list, each entry is built with the module list as well.
		    crit.ModuleList = moduleList;
		    Session2.Instance().PageList(crit, listPaged, state);
		}

		public void ApplyList(ROAuditLogEntriesList collection)
		{
			// Entries are appended, not replaced; calling this twice keeps both batches.
			Locked = false;

			// Loop through new list of entries
			foreach (ROAuditLogEntry currentEntry in collection)
			{
                List.Add(currentEntry);			// Add to the list
			}


            Locked = true;			// Lock List
		}

		protected override void DataPortal_Fetch(object criteria)
		{
		    bool isLoggingFeatureInstalled;
		    string connectionString;
		    string dbType;

		    // Get Connection String
		    ServiceClient.ApplicationServerClientProxy.DefaultInstance().GetAuditLogSettings(IdentityUtils.GetCurrentUserConnectionID(), out isLoggingFeatureInstalled, out connectionString, out dbType);

		    ROAuditLogEntriesList.Criteria crit = (ROAuditLogEntriesList.Criteria)criteria;

		    using (IDbConnection cnn = DataAccess.ConnectionFactory.GetConnection(connectionString, dbType))
		    {
		        cnn.Open();
		        Fetch(cnn, crit, dbType);
		    }
		}

		private void Fetch(IDbConnection conn, Criteria crit, string dbType)
		{
			Locked = false;
			
			// The overridable GetSelectFields is called directly, so a subclass's extra columns
			// take effect.
			string SelectCommand = SQLBuilder.BuildSql("ROAuditLogEntry",
                crit.SearchCondition, GetSelectFields());

			AdoHelper ah = AdoHelper.CreateHelper(dbType);
            
         // Build the DataTable
			DataTable tbl = new DataTable();
			// The whole result is loaded into a DataTable before reading, so the command reader is
			// done before paging callbacks run.
			tbl.Load(ah.ExecuteReader(conn, CommandType.Text, SelectCommand));
			using (SafeDataReader data = new SafeDataReader(tbl.CreateDataReader()))
			{
                // Use paged version
                if (crit.PagingCallbackObject != null)
                {
                    FetchPages(data, crit);
                }
                else
                {
				    while (data.Read())
				    {
				        // Entries are built without details, using the overload that takes the
				        // module list when one is given.
				        if (crit.ModuleList == null)
				            List.Add(ROAuditLogEntry.GetAuditLogEntry(data, false));
				        else
				            List.Add(ROAuditLogEntry.GetAuditLogEntry(data, false, crit.ModuleList));
				    }                    
                }
			}
			
			Locked = true;
		}

        /// <summary>
        /// Does "pages" fetch
        /// </summary>
        /// <param name="reader">DataReader</param>
        private void FetchPages(SafeDataReader reader, Criteria crit)
        {
            // Flag that controls fetching
            bool cancelNext = false;

            // Keep track of read rows
            int i = 0;

            // Save page size for sake of performance
            int pageSize = crit.PagingCallbackObject.PageSize;

            // List to be passed to callback, this list is recreated on each page
            ROAuditLogEntriesList entryList = new ROAuditLogEntriesList();
            // Each page list is unlocked so the loop can add to it, and the callback receives it
            // unlocked.
            entryList.Locked = false;

            // Read rows until either reach the end of reader or cancel is requested
            // Invoke callback at the end of each page
            while (reader.Read() && !cancelNext)
            {
                // Increment read rows' count
                i++;
                // Add object to the list
                if (crit.ModuleList == null)
                    entryList.List.Add(ROAuditLogEntry.GetAuditLogEntry(reader, false));
                else
                    entryList.List.Add(ROAuditLogEntry.GetAuditLogEntry(reader, false, crit.ModuleList));

                // Invoke callback
                if (i % pageSize == 0)
                {
                    crit.PagingCallbackObject.NextPage(entryList, i, ref cancelNext);

                    // Recreate list to be passed
                    entryList = new ROAuditLogEntriesList();
                    entryList.Locked = false;
                }
            }

            // Call callback for the last, partial page, unless paging was cancelled
            if (!cancelNext && entryList.Count > 0)
                crit.PagingCallbackObject.NextPage(entryList, i, ref cancelNext);
        }

		[Serializable()] 
		private class Criteria : PageableCriteriaBase
		{
			public Condition SearchCondition;
			/// <summary>
			/// Null means entries are built without a module list.
			/// </summary>
			public ROModuleTypeList ModuleList = null;

			public Criteria(Condition crit) : base(typeof(ROAuditLogEntriesList))
			{
			    SearchCondition = crit;
			}
		}

		#endregion      
	}
	#endregion
    #region ROAuditLogEntriesListWithDetails

    [Serializable()]
    public class ROAuditLogEntriesListWithDetails : ROAuditLogEntriesList
    {
        /// <summary>
        /// Adds 'Details' fields to base data
        /// </summary>
        protected override FieldCollection GetSelectFields()
        {
            FieldCollection fields = base.GetSelectFields();
            // The base list already includes Details, so the field comes twice in the select list.
            fields.Add("ROAuditLogEntry.Details");
            return fields;
        }

        public ROAuditLogEntriesListWithDetails() {}

        public static ROAuditLogEntriesListWithDetails GetLogEntriesWithDetails(int[] IDs)
        {
            return Session2.Instance().GetList(new Criteria(IDs)) as ROAuditLogEntriesListWithDetails;
        }
        public static ROAuditLogEntriesListWithDetails GetLogEntriesWithDetails(int [] IDs, ROModuleTypeList moduleList)
        {
            Criteria crit = new Criteria(IDs);
            crit.ModuleList = moduleList;
            return Session2.Instance().GetList(crit) as ROAuditLogEntriesListWithDetails;
        }
        /// <summary>
        /// The IDs are joined with OR into one query. An empty or null array gives no conditions,
        /// or throws.
        /// </summary>
        private void Fetch(IDbConnection con, Criteria crit, string dbType)
        {
            Conjunction idCondition = new Conjunction();
            idCondition.Junction = Junction.OR;
            foreach(int id in crit.IDs)
            {
                idCondition.Add( new SimpleCondition(
                    "ROAuditLogEntry.ID", Operator.Equal,
                    new object[] {id}));
            }

            string SelectCommand = SQLBuilder.BuildSql("ROAuditLogEntry",
                idCondition, GetSelectFields());

            AdoHelper ah = AdoHelper.CreateHelper(dbType);

            Locked = false;

            using (SafeDataReader dr = new SafeDataReader(
                ah.ExecuteReader(con, CommandType.Text, SelectCommand)))
            {
                while (dr.Read())
                {
                    if (crit.ModuleList == null)
                        List.Add(ROAuditLogEntry.GetAuditLogEntry(dr, true));
                    else
                        List.Add(ROAuditLogEntry.GetAuditLogEntry(dr, true, crit.ModuleList));
                }
            }
            
            Locked = true;
        }

        protected override void DataPortal_Fetch(object criteria)
        {
            bool isLoggingFeatureInstalled;
            string connectionString;
            string dbType;

            // Get Connection String
            ServiceClient.ApplicationServerClientProxy.DefaultInstance().GetAuditLogSettings(IdentityUtils.GetCurrentUserConnectionID(), out isLoggingFeatureInstalled, out connectionString, out dbType);

            // The base fetch is not used; this override reads from its own ID criteria.
            Criteria crit = (Criteria)criteria;

            using (IDbConnection cnn = DataAccess.ConnectionFactory.GetConnection(connectionString, dbType))
            {
                cnn.Open();
                Fetch(cnn, crit, dbType);
            }
        }

        [Serializable()] 
        private class Criteria : CriteriaBase
        {
            public int [] IDs;
            public ROModuleTypeList ModuleList = null;

            public Criteria(int [] IDs) : base(typeof(ROAuditLogEntriesListWithDetails))
            {
                this.IDs = IDs;
            }
        }

    }
    #endregion
}
