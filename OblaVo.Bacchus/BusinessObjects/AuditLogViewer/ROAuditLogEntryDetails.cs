using System;
using CSLA;
using CSLA.Data;
using OblaVo.CSLAUtils.Session;
using System.Data;
using GotDotNet.ApplicationBlocks.Data;

using OblaVo.Bacchus.BusinessObjects.Common;
using OblaVo.Bacchus.ServiceClient;

namespace OblaVo.Bacchus.BusinessObjects.AuditLogViewer
{
	/// <summary>
	/// AuditLogEntryDetails object
	/// This is the partial table access for details field in LogEntries
	/// This object is only included into tje aggregation root ROAuditLogEntry on demand.
	/// It evolves only during ROuditLogEntry methods (Fetch etc); such methodes must call this one directly
	/// The database persistance comes from the main ROAuditLogEntry
	/// </summary>
	
	[Serializable()]
	public class ROAuditLogEntryDetails : BacchusReadOnlyBase
	{
		#region DataMembers of ROAuditLogEntryDetails
		string mDetails = String.Empty;
		#endregion
		
		#region Constructors of ROAuditLogEntryDetails

		/// <summary>
		/// Default constructor.
		/// </summary>
		private ROAuditLogEntryDetails(){}

		#endregion
		
		#region Factory methods of ROAuditLogEntryDetails

		/// <summary>
		/// Factory method to create an ROAuditLogEntryDetails
		/// returns a new instance of class ROAuditLogEntryDetails (with no data inside)
		/// </summary>
		/// <returns></returns>
		public static ROAuditLogEntryDetails NewROAuditLogEntryDetails()
		{
			return new ROAuditLogEntryDetails();
		}
		/// <summary>
		/// gets an ROAuditLogEntryDetails object by select statement criteria
		/// </summary>
		/// <returns>The filled object</returns>
		public static ROAuditLogEntryDetails GetLogEntryDetailsField(int logEntryID)
		{
			
			// Loads the text synchronously through the session, one query per call.
			return (ROAuditLogEntryDetails )OblaVo.CSLAUtils.Session.Session2.Instance().GetObject(
				new Criteria(logEntryID)
				);
			
		}

		/// <summary>
		/// BeginGetLogEntryDetailsField
		/// </summary>
		/// <param name="logEntryID">The logEntryID to return a detail field</param>
		/// <param name="completeCallback">the call back to call back upon complete</param>
		/// <param name="state">the state of the call back</param>
		/// <returns>an ansynhcronous method result</returns>
		/// <remarks>
		/// ROAuditLogEntry and ROAuditLogEntryDetails are two handy object types that must 
		/// be read together;
		/// We have then declared a BeginGetDetailsField() that can be caller by an ASynchronous process.
		/// </remarks>
		
		public static IAsyncResult BeginGetLogEntryDetailsField(int logEntryID, AsyncCallback completeCallback, object state)
		{
			
			// Pair with EndGetLogEntryDetailsField, which casts the result Session2 returns for
			// this request.
			return Session2.Instance().BeginGetObject(
				new Criteria(logEntryID),
				completeCallback, state);
		}

		/// <summary>
		/// EndGetLogEntryDetailsField 
		/// </summary>
		/// <param name="ar"></param>
		/// <returns>the detail field</returns>
		/// <remarks>
		/// ROAuditLogEntry and ROAuditLogEntryDetails are two handy object types that must 
		/// be read together;
		/// We have then declared a BeginGetDetailsField() that can be caller by an ASynchronous process.
		/// </remarks>
		public static ROAuditLogEntryDetails EndGetLogEntryDetailsField(IAsyncResult ar)
		{

			return (ROAuditLogEntryDetails) Session2.Instance().EndGetObject(ar);
		}
		/// <summary>
		/// Reads from a reader already placed on a row; columnIndex must point at the Details
		/// column.
		/// </summary>
		internal static ROAuditLogEntryDetails GetLogEntryDetailsField( SafeDataReader reader, int columnIndex )
		{
			ROAuditLogEntryDetails objectToReturn=new ROAuditLogEntryDetails();
			objectToReturn.Fetch(reader,columnIndex);

			return objectToReturn;
		}
		#endregion
		
		#region Properties

		/// <summary>
		/// Details
		/// </summary>
		public string Details
		{
			get
			{
				return mDetails;
			}
		} 

		#endregion

		#region Private methods

		private void Fetch(SafeDataReader reader,int columnIndex)
		{
			mDetails = reader.GetString(columnIndex);
		}



		#endregion
		
		#region Criteria
		/// <summary>
		/// This class is used to pass the log entry identifier when asking for its details
		/// </summary>
		[Serializable()]
		class Criteria : CriteriaBase
		{
			public int LogEntryID ;

			public Criteria( int logEntryID): base( typeof( ROAuditLogEntryDetails ) )
			{
				LogEntryID=logEntryID;
			}
		}
		#endregion 
		
		#region data access routines
		/// <summary>
		/// Fetches data for the readonly object via the given criteria from the data store.
		/// This overrides the base class in order to provide support for criteria.
		/// </summary>
		/// <param name="criteria">Criteria that indicates what data should be fetched.</param>
		protected override void DataPortal_Fetch(object criteria)
		{

			bool isLoggingFeatureInstalled;
			string connectionString;
			string providerName;
			// The ID is passed as a parameter, never concatenated into the SQL text.
			string sql = "SELECT Details FROM LogEntries WHERE ID = @ID";
			Criteria c = criteria as Criteria;

			ServiceClient.ApplicationServerClientProxy.DefaultInstance().GetAuditLogSettings(
				IdentityUtils.GetCurrentUserConnectionID(), out isLoggingFeatureInstalled,out connectionString,out providerName);
			IDataParameter p = DataAccess.ConnectionFactory.GetParameter("@ID", c.LogEntryID, null, providerName);
						
			using (IDbConnection conn = DataAccess.ConnectionFactory.GetConnection(connectionString,providerName))
			{
				conn.Open();

				AdoHelper helper = AdoHelper.CreateHelper(providerName);
				using (SafeDataReader reader = 
						   new SafeDataReader(helper.ExecuteReader(conn, CommandType.Text, sql,p)))
				{
					// An ID with no row leaves Details empty.
					if (reader.Read())
					{
						Fetch(reader,0);
					}
				}
			}

		}

		#endregion
	}

}
