using System;

using CSLA;
using CSLA.Data;

using OblaVo.CSLAUtils.Session;
using GotDotNet.ApplicationBlocks.Data;
using OblaVo.Bacchus.BusinessObjects.Common;
using OblaVo.Bacchus.ServiceClient;
using OblaVo.Bacchus.Traceability;

namespace OblaVo.Bacchus.BusinessObjects.AuditLogViewer
{
	/// <summary>
	/// Reference item telling about an eventType
	/// </summary>
	
	[Serializable()]
	public class ROEventType : ReferenceItem
	{
		#region DataMembers
		//ID,Name are inherited
		int mActionType;
		int mModuleID;
		int mActionSubType;
		short mClassType;
		int mCategoryID;
		#endregion
		
		#region Constructors

		/// <summary>
		/// constructor
		/// </summary>
		private ROEventType():base(false)
		{
		}
		#endregion
		#region Factory methods

		/// <summary>
		/// gets an ROEventType object filled with the given values.
		/// </summary>
		/// <returns>the filled object</returns>
		public static ROEventType GetROEventType(int ID,int actionType,string name,
			                                     short classType,int moduleID,int actionSubType,int categoryID)
		{
			
			return (ROEventType )Session2.Instance().GetObject(
				new Criteria(ID,actionType,name,classType,moduleID,actionSubType,categoryID)
				);
			
		}
		#endregion
		#region Properties
		/// <summary>
		/// Is it a read-only property number ActionType
		/// </summary>
		public int ActionType
		{
			get
			{
				return mActionType;
			}
		}
		/// <summary>
		/// Is it a read-only property number ClassType
		/// </summary>
		public short ClassType
		{
			get
			{
				return mClassType;
			}
		}
		/// <summary>
		/// Is it a read-only property number  ModuleID
		/// </summary>
		public int ModuleID
		{
			get
			{
				return mModuleID;
			}
		}
		/// <summary>
		/// Is it a read-only property number ActionSubType
		/// </summary>
		public int ActionSubType
		{
			get
			{
				return mActionSubType;
			}
		}
		/// <summary>
		/// Is it a read-only property number CategoryID
		/// </summary>
		public int CategoryID
		{
			get
			{
				return mCategoryID;
			}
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
			public int ActionType ;
			public short ClassType;
			public int ModuleID;
			public int ActionSubType;
			public int CategoryID;
			public string Name;

			public Criteria( int ID,int actionType,string name,
				short classType,int moduleID, int actionSubType, int categoryID): base( typeof( ROEventType ) )
			{
				this.ID=ID;
				ActionType=actionType;
				ClassType=classType;
				Name=name;
				ModuleID=moduleID;
				ActionSubType=actionSubType;
				CategoryID=categoryID;
			}
		}
		#endregion 
		#region data access routines

		/// <summary>
		/// This overriden fetch to fill asata ROEventType specific fildds
		/// </summary>
		/// <param name="criteria">Criteria that indicates what data should be fetched</param>
		protected override void DataPortal_Fetch(object criteria)
		{
			
			// A copy of the Criteria values; the name arrives already localized by
			// ROEventTypeList.
			Criteria c = criteria as Criteria;
			base.SetID(c.ID);
			mActionType = c.ActionType;
			mName = c.Name;
			mClassType = c.ClassType;
			mModuleID = c.ModuleID;
			mActionSubType = c.ActionSubType;
			mCategoryID=c.CategoryID;
		
				
		}
		# endregion			
	}
}
