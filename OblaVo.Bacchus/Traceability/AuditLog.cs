/*
 * DBAuditLog writes audit log entries to a database through three stored procedures: BeginEntry
 * runs AddNewLogEntry and wraps the returned ID in a new AuditLogEntry, CommitEntry sends that
 * entry's fields to CommitLogEntry, and RollbackEntry sends only its ID to RollbackLogEntry. Each
 * call opens its own connection from the connection string and database type given at
 * construction, and closes it in a finally block. Failures are rewrapped by ProcessException as an
 * AuditLogException. LoginChecks is a read-only object fetched through the session; it records
 * whether the audit log feature is installed and whether the current user holds the ViewAuditLog
 * permission, and CanViewLogEntries needs both.
 */
using System;
using System.Data;
using OblaVo.Bacchus.BusinessObjects.Common;
using OblaVo.Bacchus.Security.Common;
using OblaVo.CSLAUtils.Session;

namespace OblaVo.Bacchus.Traceability
{
	#region Database Audit Log
	
	public class DBAuditLog : AuditLog
	{
		/// <summary>
		/// Set once in the constructor; every method passes both values to ConnectionFactory, so
		/// all calls on one instance go to the same database.
		/// </summary>
		private string mConnectionString;
		private string mDBType;

		public DBAuditLog(string auditLogDBConnectionString,
			string dbType)
		{
			mConnectionString = auditLogDBConnectionString;
			mDBType = dbType;
		}

		public override AuditLogEntry BeginEntry()
		{
		    try
		    {
		        AuditLogEntry logEntry;
                
                IDbConnection cnn = DataAccess.ConnectionFactory.GetConnection(
                    mConnectionString, mDBType);

		        // The inner try/finally starts only after Open succeeds; if Open throws, the outer
		        // catch still converts the error.
		        cnn.Open();

		        try
		        {
		            IDbCommand cmd = cnn.CreateCommand();
		            cmd.CommandType = CommandType.StoredProcedure;
		            cmd.CommandText = "AddNewLogEntry";

		            // ExecuteScalar returns object, so the procedure must return a 32-bit integer;
		            // a null or other type makes this cast throw, and the outer catch then
		            // converts that error too.
		            int newlyCreatedID = (Int32) cmd.ExecuteScalar();

		            logEntry = new AuditLogEntry(newlyCreatedID);
		        }
		        finally
		        {
		            // logEntry is assigned only when the procedure and cast succeed, so the return
		            // below is reached only with a valid entry.
		            cnn.Close();
                }

		        return logEntry;
		    }
		    catch (Exception ex)
		    {
		        throw ProcessException(ex);
		    }
		}

		public override AuditLogEntry CommitEntry(AuditLogEntry entry)
		{
            // Checked outside the try so the ArgumentNullException reaches the caller as is,
            // instead of being wrapped by ProcessException.
            if (entry == null) throw new ArgumentNullException("entry");

		    try
		    {
                IDbConnection cnn = DataAccess.ConnectionFactory.GetConnection(
                    mConnectionString, mDBType);
			    cnn.Open();

			    try
			    {
			        IDbCommand cmd = cnn.CreateCommand();
			        cmd.CommandType = CommandType.StoredProcedure;
			        cmd.CommandText = "CommitLogEntry";

			        // Each GetParameter call pairs the entry's value with a second argument of
			        // matching type: -1 for integers, string.Empty for text and Guid.Empty for the
			        // session ID.
			        cmd.Parameters.Add(DataAccess.ConnectionFactory.GetParameter(
			                               "@ID", entry.ID, -1, mDBType));
			        cmd.Parameters.Add(DataAccess.ConnectionFactory.GetParameter(
			                               "@ModuleID", entry.ModuleID, -1, mDBType));
			        cmd.Parameters.Add(DataAccess.ConnectionFactory.GetParameter(
			                               "@RecordFriendlyName", entry.RecordFriendlyName, string.Empty, mDBType));
			        cmd.Parameters.Add(DataAccess.ConnectionFactory.GetParameter(
			                               "@RecordID", entry.RecordID, -1, mDBType));
			        cmd.Parameters.Add(DataAccess.ConnectionFactory.GetParameter(
			                               "@SessionID", entry.SessionID, Guid.Empty, mDBType));
			        cmd.Parameters.Add(DataAccess.ConnectionFactory.GetParameter(
			                               "@UserID", entry.UserID, -1, mDBType));
			        cmd.Parameters.Add(DataAccess.ConnectionFactory.GetParameter(
			                               "@UserName", entry.UserName, string.Empty, mDBType));
	                cmd.Parameters.Add(DataAccess.ConnectionFactory.GetParameter(
	                                       "@NameOfUser", entry.NameOfUser, string.Empty, mDBType));
	                cmd.Parameters.Add(DataAccess.ConnectionFactory.GetParameter(
	                                       "@ActionType", entry.ActionType, -1, mDBType));
			        cmd.Parameters.Add(DataAccess.ConnectionFactory.GetParameter(
			                               "@ActionSubTypes", entry.ActionSubTypes, -1, mDBType));
			        cmd.Parameters.Add(DataAccess.ConnectionFactory.GetParameter(
			                               "@Details", entry.Details, string.Empty, mDBType));
			        // The procedure's @ClassType is filled from RecordClassType; the list reader
			        // selects this column back as ROAuditLogEntry.ClassType.
			        cmd.Parameters.Add(DataAccess.ConnectionFactory.GetParameter(
			                               "@ClassType", entry.RecordClassType, -1, mDBType));
			        cmd.Parameters.Add(DataAccess.ConnectionFactory.GetParameter(
			                               "@IPAddress", entry.IPAddress, -1, mDBType));

			        cmd.ExecuteNonQuery();

                    // Written only after ExecuteNonQuery returns, so a commit that fails leaves no
                    // trace lines here.
                    System.Diagnostics.Trace.WriteLine(string.Format("SessionID: {0}", entry.SessionID));
                    System.Diagnostics.Trace.WriteLine(string.Format("ModuleID: {0}", entry.ModuleID));
                    System.Diagnostics.Trace.WriteLine(string.Format("UserID: {0}", entry.UserID));
                    System.Diagnostics.Trace.WriteLine(string.Format("UserName: {0}", entry.UserName));
                    System.Diagnostics.Trace.WriteLine(string.Format("Name Of User: {0}", entry.NameOfUser));
                    System.Diagnostics.Trace.WriteLine(string.Format("RecordID: {0}", entry.RecordID));
                    System.Diagnostics.Trace.WriteLine(string.Format("FriendlyName: {0}", entry.RecordFriendlyName));
                    System.Diagnostics.Trace.WriteLine(string.Format("ActionType: {0}", entry.ActionType));
                    System.Diagnostics.Trace.WriteLine(string.Format("ActionSubTypes: {0}", entry.ActionSubTypes));
                    System.Diagnostics.Trace.WriteLine(string.Format("ClassType: {0}", entry.RecordClassType));
                    System.Diagnostics.Trace.WriteLine(string.Format("Details: {0}", entry.Details));
                    System.Diagnostics.Trace.WriteLine(string.Format("IP Address: {0}", entry.IPAddress));

			        // Returns the same instance that was passed in; nothing in this method changes
			        // it.
			        return entry;
			    }
			    finally
			    {
			        cnn.Close();
			    }
			}
			catch (Exception ex)
			{
                throw ProcessException(ex);
			}
		}

		public override void RollbackEntry(AuditLogEntry entry)
		{
            // Same early null check as CommitEntry, kept outside the try for the same reason.
            if (entry == null) throw new ArgumentNullException("entry");

		    try
		    {
                IDbConnection cnn = DataAccess.ConnectionFactory.GetConnection(
                    mConnectionString, mDBType);

			    cnn.Open();

			    try
			    {
			        IDbCommand cmd = cnn.CreateCommand();
			        cmd.CommandType = CommandType.StoredProcedure;
			        cmd.CommandText = "RollbackLogEntry";

			        // Rollback needs only the ID that BeginEntry obtained; no other field of the
			        // entry is sent.
			        cmd.Parameters.Add(
			            DataAccess.ConnectionFactory.GetParameter("@ID", entry.ID, -1, mDBType));

			        cmd.ExecuteNonQuery();
			    }
			    finally
			    {
			        cnn.Close();
			    }
			}
			catch (Exception ex)
			{
                throw ProcessException(ex);
			}
		}

		private BusinessObjects.CommonTypes.AuditLogException ProcessException(Exception ex)
		{
			// Builds the message as "resource text - friendly SQL text"; when GetFriendlySQLError
			// returns null, the SAuditLogErrorUnknown resource is used instead, and the original
			// exception is kept as the inner exception.
			SQLExceptionType exType = SQLExceptionHelper.GetSQLExceptionType(ex);
			string errorMessage = Strings.GetResourceString("SAuditLogError");
			string innerErrorMessage = SQLExceptionHelper.GetFriendlySQLError(exType);

			return new BusinessObjects.CommonTypes.AuditLogException(
				string.Format("{0} - {1}", errorMessage,
				innerErrorMessage ?? Strings.GetResourceString("SAuditLogErrorUnknown")), ex);

		}
	}

	#endregion

	#region LoginChecks

    /// <summary>
   /// Provides checks performed on the client as user logs in
   /// </summary>
	[Serializable]
	public class LoginChecks : BacchusReadOnlyBase
	{
		#region Members

		/// <summary>
		/// Both flags stay false until Fetch runs; Fetch fills the first from the audit log
		/// settings and sets the second only on a matching permission.
		/// </summary>
		private bool mIsLoggingFeatureInstalled;
		private bool mIsLogViewerPermissionApplied;
		#endregion

		#region Properties

		protected bool IsLoggingFeatureInstalled
		{
			get { return mIsLoggingFeatureInstalled; }
		}

		protected bool IsLogViewerPermissionApplied
		{
			get { return mIsLogViewerPermissionApplied; }
		}

		/// <summary>
		/// Determines if client can view audit log entries
		/// </summary>
		/// <returns>True if permission is applied to client and audit log feature is installed</returns>
		public bool CanViewLogEntries
		{
			// Example: feature installed but no ViewAuditLog permission gives true && false, so
			// the result is false.
			get { return IsLoggingFeatureInstalled && IsLogViewerPermissionApplied; }
		}

		#endregion

		#region Constructors

		private LoginChecks()
		{
		}

		#endregion
		
		#region Business Methods

		public static LoginChecks GetLoginChecks()
		{
			// The ID 0 in DefaultCriteria only satisfies the criteria type; Fetch ignores fetchID
			// and works from the current user's identity.
			return Session2.Instance().GetObject(new DefaultCriteria(0, typeof(LoginChecks))) as LoginChecks;
		}

		#endregion

		#region DataPortal

		/// <summary>
		/// Invoked by the server-side DataPortal when Fetching
		/// </summary>
		/// <param name="fetchID">The ID passed
		/// to the data source.</param>
		protected override void Fetch(int fetchID)
		{
			// GetAuditLogSettings returns these through out parameters, but LoginChecks uses only
			// the installed flag; the connection string and database type are discarded.
			string connectionString;
			string dbType;

			// Get Audit Log Settings			
			ServiceClient.ApplicationServerClientProxy.DefaultInstance().GetAuditLogSettings(IdentityUtils.GetCurrentUserConnectionID(),
					out mIsLoggingFeatureInstalled,
					out connectionString,
					out dbType);

			ServiceClient.SecurityClient wcfSecurityClient = ServiceClient.SecurityClient.GetInstance();
			SecurableCommandID[] nonInstanceSpecificPermissions =
				wcfSecurityClient.GetNonInstanceSpecificPermissions(IdentityUtils.GetCurrentUserSessionID(),
				IdentityUtils.GetCurrentUserID());

			// Stops at the first ViewAuditLog match; if the permissions contain none,
			// mIsLogViewerPermissionApplied keeps its default of false.
			foreach(SecurableCommandID commandId in nonInstanceSpecificPermissions)
			{
				if(commandId == SecurableCommandID.ViewAuditLog)
				{
					mIsLogViewerPermissionApplied = true;
					break;
				}
			}
		}

		#endregion
	}

	#endregion
}
