using System;
using System.Collections;
using OblaVo.Filters.Conditions;
using CSLA;
using CSLA.Data;
using OblaVo.CSLAUtils.Session;
using System.Data;
using GotDotNet.ApplicationBlocks.Data;

using OblaVo.QueryBuilder;
using System.Reflection;
using OblaVo.Bacchus.Traceability;

using OblaVo.Bacchus.BusinessObjects.Common;
using OblaVo.Bacchus.ServiceClient;

namespace OblaVo.Bacchus.BusinessObjects.AuditLogViewer
{
	/// <summary>
	/// Auditlogentry object
	/// </summary>
	
	[Serializable()]
	public class ROAuditLogEntry : BacchusReadOnlyBase
	{
		#region DataMembers of ROAuditLogEntry

		int  mModuleID ;
		string  mModuleName ;
		string  mRecordFriendlyName ;
		int  mRecordID ;
		Guid  mSessionID ;
		int  mUserID ;
		string  mUserName ;
		string  mNameOfUser ;
		SmartDate  mDate ;
		int  mActionType ;
		short  mClassType ;
		int  mActionSubTypes ;
		string  mIPAddress ;
		bool mIsSignature;
		string mEventName;

		/// <summary>
		/// Stays null until details are read, either in the same row as the entry or on first
		/// access through Details or EndGetDetailsField.
		/// </summary>
		ROAuditLogEntryDetails mLogEntryDetails = null;

		#endregion
		
		#region Constructors of ROAuditLogEntry

		/// <summary>
		/// Default constructor.
		/// </summary>
		private ROAuditLogEntry(){}

		#endregion
		
		#region Factory methods of ROAuditLogEntry

		/// <summary>
		/// gets an ROAuditLogEntry object by approriate condition
        /// </summary>
        /// <param name="condition">condition</param>
        /// <returns>The filled object</returns>
		///
		
		public static ROAuditLogEntry GetAuditLogEntry(Condition condition)
		{
			
			return (ROAuditLogEntry )OblaVo.CSLAUtils.Session.Session2.Instance().GetObject(
				new Criteria(condition)
				);
			
		}

		
		/// <summary>
		/// Builds an entry straight from a reader row laid out as in GetSelectFields; with no
		/// module list, every non-zero ModuleID gets an empty ModuleName.
		/// </summary>
		internal static ROAuditLogEntry GetAuditLogEntry( SafeDataReader reader, bool withDetails )
		{
			ROAuditLogEntry objectToReturn=new ROAuditLogEntry();
			objectToReturn.Fetch(reader,withDetails,null);

			return objectToReturn;
		}

		internal static ROAuditLogEntry GetAuditLogEntry( SafeDataReader reader,bool withDetails, ROModuleTypeList moduleList)
		{
			ROAuditLogEntry objectToReturn=new ROAuditLogEntry();
			objectToReturn.Fetch(reader,withDetails,moduleList);

			return objectToReturn;
		}
				
		#endregion

		# region ActionTypeList managing

		/// <summary>
		/// Load Enum Labels
		/// A reflecion-based way to get labels for a well defined enum type
		/// The function requires that label names must begin by <paramref name="resStringFormat"/> and end by 
		/// enum option name
		/// </summary>
		private static String[] LoadEnumLabels(Type enumType, System.Enum instance, string resStringFormat)
		{
			FieldInfo[] fields = enumType.GetFields();
			// GetFields on an enum returns the instance field value__ first, then one static field
			// per option, so the array has one slot less and the loop starts at 1.
			String[] labels = new String[fields.Length - 1];
			String key;
			for (int nIdx = 1; nIdx < fields.Length; nIdx++)
			{
				// With resStringFormat "ActionType{0}", formatting the boxed enum value gives the
				// option name, so an option named Create looks up key "ActionTypeCreate".
				key = String.Format(resStringFormat, fields[nIdx].GetValue(instance));
				labels[nIdx - 1] = Strings.GetResourceString(key); 
			}
			return labels;
		}
		private static ArrayList PopulateActionTypeList()
		{
			ArrayList actionList= new ArrayList();
			// Labels are added in enum field order, and Fetch indexes this list by the numeric
			// ActionType value, so those lookups only match while the options are numbered 0, 1, 2
			// and so on in declaration order.
			foreach (String str in LoadEnumLabels(typeof(ActionType), new ActionType(), "ActionType{0}"))
				actionList.Add(str);
			return actionList;
		}
		/// <summary>
		/// Built once per AppDomain from the culture current when the type first initializes, so
		/// EventName labels never follow a later culture change.
		/// </summary>
		private static ArrayList mActionList = PopulateActionTypeList();		
		#endregion
		#region Properties

		/// <summary>
		/// ModuleID
		/// </summary>
		public int ModuleID
		{
			get
			{
				return mModuleID;
			}
		} 

		/// <summary>
		/// ModuleName
		/// </summary>
		public string ModuleName
		{
			get
			{
				return mModuleName;
			}
		} 

		/// <summary>
		/// Identifier
		/// </summary>
		public string Identifier
		{
			get
			{
				return mRecordFriendlyName;
			}
		} 

		/// <summary>
		/// RecordID
		/// </summary>
		public int RecordID
		{
			get
			{
				return mRecordID;
			}
		} 

		/// <summary>
		/// SessionID
		/// </summary>
		public Guid SessionID
		{
			get
			{
				return mSessionID;
			}
		} 

		/// <summary>
		/// UserID
		/// </summary>
		public int UserID
		{
			get
			{
				return mUserID;
			}
		} 

		/// <summary>
		/// UserName
		/// </summary>
		public string UserName
		{
			get
			{
				return mUserName;
			}
		} 

		/// <summary>
		/// NameOfUser
		/// </summary>
		public string NameOfUser
		{
			get
			{
				return mNameOfUser;
			}
		} 

		/// <summary>
		/// Date
		/// </summary>
		public DateTime Date
		{
			get
			{
				return mDate.Date;
			}
		} 

		/// <summary>
		/// ActionType
		/// </summary>
		public int ActionType
		{
			get
			{
				return mActionType;
			}
		} 

		/// <summary>
		/// Details
		/// The type is CLOB that cannot be read in the basic query ; so we must go back to the server when we need it
		/// </summary>
		public string Details
		{
			get
			{
				if (mLogEntryDetails == null)
				{
					// Each first access costs a separate round trip to the audit database; later
					// reads reuse the cached object.
					mLogEntryDetails = ROAuditLogEntryDetails.GetLogEntryDetailsField(this.ID);
				}
				
				return mLogEntryDetails.Details ;
			}
		}

		/// <summary>
		/// BeginGetDetailsField
		/// </summary>
		/// <param name="completeCallback">the call back to call back upon complete</param>
		/// <param name="state">the state of the call back</param>
		/// <returns>an ansynhcronous method result</returns>
		/// <remarks>
		/// ROAuditLogEntry and ROAuditLogEntryDetails are two handy object types that must 
		/// be read together;
		/// We have then declared a BeginGetDetailsField() that can be caller by an ASynchronous process.
		/// </remarks>
		
		public IAsyncResult BeginGetDetailsField(AsyncCallback completeCallback, object state)
		{
			// Wrapping completeCallback.Invoke throws NullReferenceException right here when the
			// callback is null.
			return ROAuditLogEntryDetails.BeginGetLogEntryDetailsField(this.ID,
				new AsyncCallback(completeCallback.Invoke), state);
		}

		/// <summary>
		/// EndGetDetailsField 
		/// </summary>
		/// <param name="ar"></param>
		/// <returns>the detail</returns>
		/// <remarks>
		/// ROAuditLogEntry and ROAuditLogEntryDetails are two handy object types that must 
		/// be read together;
		/// We have then declared a BeginGetDetailsField() that can be caller by an ASynchronous process.
		/// </remarks>
		
		public string EndGetDetailsField(IAsyncResult ar)
		{
			// Replaces any details already cached for this entry with the asynchronously fetched
			// ones.
			mLogEntryDetails = ROAuditLogEntryDetails.EndGetLogEntryDetailsField(ar);
			
			return mLogEntryDetails.Details ;
		}

		/// <summary>
		/// ClassType
		/// </summary>
		public short ClassType
		{
			get
			{
				return mClassType;
			}
		} 

		/// <summary>
		/// ActionSubTypes
		/// </summary>
		public int ActionSubTypes
		{
			get
			{
				return mActionSubTypes;
			}
		} 

		/// <summary>
		/// IPAddress
		/// </summary>
		public string IPAddress
		{
			get
			{
				return mIPAddress;
			}
		}

		/// <summary>
		/// This is a Boolean value.
		/// </summary>
		public bool IsSignature
		{
			get
			{
				return mIsSignature;
			}
		}

		/// <summary>
		/// Gets the string representation of the ActionType.
		/// </summary>
		public string EventName
		{
			get
			{
				return mEventName;
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// The order of these columns fixes the ordinals Fetch reads: 0 ID up to 12 IPAddress and
		/// 13 Details.
		/// </summary>
		FieldCollection GetSelectFields()
		{
			FieldCollection fields = new FieldCollection();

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

		private void Fetch(SafeDataReader reader, bool withDetails,ROModuleTypeList moduleList)
		{
			this.SetID(reader.GetInt32(0));
			mModuleID = reader.GetInt32(1);
			// A ModuleID of 0 has no row in the module list, so it gets the fixed name "General"
			// and skips the lookup.
			if (mModuleID == 0)
				// Meta Session Opening log 
				mModuleName = "General";
			else
			{
				string moduleName = String.Empty;
				if (moduleList != null)
				{
					ROModuleType moduleType = moduleList.GetObjectByID(mModuleID);
					if (moduleType != null)
						moduleName = moduleType.Name;
				}
				// Stays empty when no list is given or the ID is not in it, for example because
				// unlicensed modules were left out of it.
				mModuleName = moduleName;
			}
			mRecordFriendlyName = reader.GetString(2);
			mRecordID = reader.GetInt32(3);
			mSessionID = reader.GetGuid(4);
			mUserID = reader.GetInt32(5);
			mUserName = reader.GetString(6);
			mNameOfUser = reader.GetString(7);
			mDate = reader.GetSmartDate(8);
			mActionType = reader.GetInt32(9);
			mClassType = reader.GetInt16(10);
			mActionSubTypes = reader.GetInt32(11);
			mIPAddress = reader.GetString(12);

			if (withDetails)
			{
				// Column 13 is only read when asked for, since the Details column may be large.
				mLogEntryDetails = ROAuditLogEntryDetails.GetLogEntryDetailsField(reader,13);
			}
			// An ActionType that is negative or beyond the label list gives an empty EventName and
			// does not throw.
			if (mActionType >= 0 && mActionList.Count > mActionType)
				mEventName = (mActionList[mActionType] == null) ? String.Empty : mActionList[mActionType].ToString();
			else
				mEventName = String.Empty;
			// IsSignature depends only on ActionType, whatever the sub types or class type.
			mIsSignature = (mActionType == (int)OblaVo.Bacchus.Traceability.ActionType.Signature);
		}

		#endregion
		
		#region Criteria
		/// <summary>
		/// This class is used to pass the filter condition when asking for an audit log entry
		/// </summary>
		[Serializable()]
		class Criteria : CriteriaBase
		{
			public Condition Condition;

			public Criteria( Condition condition): base( typeof( ROAuditLogEntry ) )
			{
				Condition=condition;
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

			Criteria c = criteria as Criteria;
			// The entry view is queried through SQLBuilder with the caller's condition, so every
			// column in GetSelectFields has to exist in it.
			string sql = SQLBuilder.BuildSql("ROAuditLogEntry",c.Condition, this.GetSelectFields());

			// The connection string and provider for the audit database come from the application
			// server for each fetch, not from the local configuration.
			ServiceClient.ApplicationServerClientProxy.DefaultInstance().GetAuditLogSettings(
				IdentityUtils.GetCurrentUserConnectionID(), out isLoggingFeatureInstalled,out connectionString,out providerName);



			using (IDbConnection conn = DataAccess.ConnectionFactory.GetConnection(connectionString,providerName))
			{
				conn.Open();
			
				AdoHelper helper = AdoHelper.CreateHelper(providerName);
				using (SafeDataReader reader = 
						   new SafeDataReader(helper.ExecuteReader(conn, CommandType.Text, sql)))
				{
					// Only the first matching row is read; when nothing matches, all fields keep
					// their defaults and ID is never set.
					if (reader.Read())
					{
						// a null moduleList is passed to the reader fetch() to avoid a round-round and
						// and we privilege performance
						// because this only condition criteria provider---Rather use ID
						Fetch(reader,false,null);
					}
				}
			}
		}

		#endregion
	}

}
