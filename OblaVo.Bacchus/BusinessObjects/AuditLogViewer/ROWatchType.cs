using System;

using CSLA;
using CSLA.Data;

using OblaVo.CSLAUtils.Session;
using GotDotNet.ApplicationBlocks.Data;
using OblaVo.Bacchus.BusinessObjects.Common;
using OblaVo.Bacchus.ServiceClient;
using System.Collections;
using OblaVo.Bacchus.Traceability;

namespace OblaVo.Bacchus.BusinessObjects.AuditLogViewer
{
	/// <summary>
	/// Reference item telling about a watch type
	/// </summary>
	
	[Serializable()]
	public class ROWatchType : ReferenceItem
	{
		#region DataMembers
		//ID,Name are inherited
		int mModuleID;
		int mEventID;
		ArrayList mActionSubTypes;
		#endregion
		
		#region Constructors

		/// <summary>
		/// constructor
		/// </summary>
		private ROWatchType():base(false)
		{
		}
		#endregion
		#region Properties
		/// <summary>
		/// module id
		/// </summary>
		public int ModuleID
		{
			get
			{
				return mModuleID;
			}
		}
		/// <summary>
		/// event id
		/// </summary>
		public int EventID
		{
			get
			{
				return mEventID;
			}
		}
		/// <summary>
		/// list of action sub types
		/// </summary>
		public ArrayList ActionSubTypes
		{
			get
			{
				// Returns the list this object holds, so changes made by the caller change this
				// watch type.
				return mActionSubTypes;
			}
		}
		#endregion
		#region Factory methods

		/// <summary>
		/// gets an ROWatchType object filled with the given values.
		/// </summary>
		/// <returns>the filled object</returns>
		public static ROWatchType GetWatchType(int ID, int moduleID,int eventID,
			                                   ArrayList actionSubTypes,
			                                   string name)
		{
			
			return (ROWatchType )Session2.Instance().GetObject(
				new Criteria(ID, moduleID, eventID, actionSubTypes,name) );
			
		}
		#endregion
		#region Criteria
		/// <summary>
		/// This class is used to pass data to the creteria object
		/// </summary>
		[Serializable()]
			class Criteria : CriteriaBase
		{
			public int ID ;
			public int ModuleID;
			public int EventID;
			public ArrayList ActionSubTypes;
			public string Name;

			public Criteria(int ID,int moduleID,int eventID,ArrayList actionSubTypes,
				            string name): base( typeof( ROWatchType) )
			{
				this.ID=ID;
				ModuleID=moduleID;
				EventID=eventID;
				ActionSubTypes=actionSubTypes;
				Name=name;
			}
		}
		#endregion 
		#region data access routines

		/// <summary>
		/// This overriden fetch to fill data ROWatchType specific fields
		/// </summary>
		/// <param name="criteria">Criteria that indicates what data should be fetched</param>
		protected override void DataPortal_Fetch(object criteria)
		{
			
			Criteria c = criteria as Criteria;
			base.SetID(c.ID);
			mModuleID = c.ModuleID;
			mEventID = c.EventID;
			// The list is copied because the caller clears and refills the same ArrayList for each
			// resource line. Sharing it would leave every watch type with the last line's sub
			// types.
			mActionSubTypes = new ArrayList(c.ActionSubTypes);
			mName=c.Name;
		
		}
		# endregion			
	}
}
