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
	/// Reference item telling about a moduleType
	/// </summary>
	[Serializable()]
	public class ROModuleType : ReferenceItem
	{
		#region DataMembers
		//ID,Name are inherited
		int mCategoryID;
		#endregion
		
		#region Constructors

		/// <summary>
		/// constructor
		/// </summary>
		/// 
		private ROModuleType():base(false)
		{
			
		}
		/// <summary>
		/// Built directly, with no session round trip, since all its values come from the list
		/// resource.
		/// </summary>
		private ROModuleType(int id,string name,int categoryID) : base(false)
		{
			base.SetID(id);
			this.mName=name;
			this.mCategoryID=categoryID;
		}
		#endregion
		#region Properties
		public int CategoryID
		{
			get
			{
				return mCategoryID;
			}
		}
		#endregion
		#region Factory methods

		/// <summary>
		/// gets an ROModuleType object. Don't need interface ICRUDObject since this 
		/// an untouchable read-only object
		/// </summary>
		/// <returns>the new object</returns>
		public static ROModuleType GetROModuleType(int ID,string name, int categoryID)
		{
			return new ROModuleType(ID,name,categoryID);
		}
		#endregion
	}
}
