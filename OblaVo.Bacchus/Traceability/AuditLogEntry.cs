using System;

namespace OblaVo.Bacchus.Traceability
{
	/// <summary>
	/// What a user did; the labels are the resources ActionType&lt;Option&gt;.
	/// </summary>
	public enum ActionType
	{
		Create,
		Signature
	}

	/// <summary>
	/// Writes audit entries: BeginEntry reserves one, then CommitEntry fills it in or RollbackEntry
	/// discards it.
	/// </summary>
	public abstract class AuditLog
	{
		public abstract AuditLogEntry BeginEntry();

		public abstract AuditLogEntry CommitEntry(AuditLogEntry entry);

		public abstract void RollbackEntry(AuditLogEntry entry);
	}

	/// <summary>
	/// One audit entry, under the ID that BeginEntry reserved.
	/// </summary>
	[Serializable]
	public class AuditLogEntry
	{
		private int mID;
		private int mModuleID;
		private string mRecordFriendlyName;
		private int mRecordID;
		private Guid mSessionID;
		private int mUserID;
		private string mUserName;
		private string mNameOfUser;
		private int mActionType;
		private int mActionSubTypes;
		private string mDetails;
		private short mRecordClassType;
		private string mIPAddress;

		public AuditLogEntry(int id)
		{
			mID = id;
		}

		public int ID
		{
			get { return mID; }
		}

		public int ModuleID
		{
			get { return mModuleID; }
			set { mModuleID = value; }
		}

		public string RecordFriendlyName
		{
			get { return mRecordFriendlyName; }
			set { mRecordFriendlyName = value; }
		}

		public int RecordID
		{
			get { return mRecordID; }
			set { mRecordID = value; }
		}

		public Guid SessionID
		{
			get { return mSessionID; }
			set { mSessionID = value; }
		}

		public int UserID
		{
			get { return mUserID; }
			set { mUserID = value; }
		}

		public string UserName
		{
			get { return mUserName; }
			set { mUserName = value; }
		}

		public string NameOfUser
		{
			get { return mNameOfUser; }
			set { mNameOfUser = value; }
		}

		/// <summary>
		/// The numeric value of an ActionType option.
		/// </summary>
		public int ActionType
		{
			get { return mActionType; }
			set { mActionType = value; }
		}

		public int ActionSubTypes
		{
			get { return mActionSubTypes; }
			set { mActionSubTypes = value; }
		}

		public string Details
		{
			get { return mDetails; }
			set { mDetails = value; }
		}

		public short RecordClassType
		{
			get { return mRecordClassType; }
			set { mRecordClassType = value; }
		}

		public string IPAddress
		{
			get { return mIPAddress; }
			set { mIPAddress = value; }
		}
	}
}
