using System;
using System.Text;

using CSLA;
using CSLA.Data;

using OblaVo.CSLAUtils.Session;
using GotDotNet.ApplicationBlocks.Data;
using OblaVo.Bacchus.BusinessObjects.Common;
using OblaVo.Bacchus.ServiceClient;
using System.Collections;
using System.Text.RegularExpressions;
using OblaVo.Bacchus.Traceability;

namespace OblaVo.Bacchus.BusinessObjects.AuditLogViewer
{
	/// <summary>
	/// collection of ROWatchType objects
	/// This is an "windows" type access to the reference table
	/// </summary>
	[Serializable()]
	public class ROWatchTypeList : BacchusReadOnlyCollectionBase
	{
		#region Criteria
		[Serializable()]
		class Criteria : CriteriaBase
		{
			public Criteria(bool isIncidentsLicenced): base(typeof(ROWatchTypeList))
			{
				IsIncidentsLicenced = isIncidentsLicenced;
			}
			public bool IsIncidentsLicenced { get; set; }
		}
		#endregion
		#region Contructors
		/// <summary>
		/// constructor
		/// </summary>
		private ROWatchTypeList()
		{
		}
		#endregion

		#region Factory methods

		/// <summary>
		/// Return a populated Watchlist. 
		/// </summary>
		public static ROWatchTypeList GetROWatchTypeList(bool isIncidentsLicenced)
		{
			return (ROWatchTypeList)Session2.Instance().GetList(
				new Criteria(isIncidentsLicenced)
				) ;
		}
		#endregion
		#region access to the actual object
		/// <summary>
		/// For bracket use.
		/// </summary>
		public ROWatchType this[int index]
		{
			get
			{
				return (ROWatchType)(List[index]);
			}
		}
		#endregion
		#region data access routines
		/// <summary>
		/// called by Session2::EndGetList() by the API caller
		/// </summary>
		/// <param name="criteria">an implemantation of CriteriaBase</param>
		/// <returns>a populated readonly list</returns>
		protected override void DataPortal_Fetch(object criteria)
		{
			// this class needs an instance of Strings class because it access to Resources
			// and Except af Asynch, this is the only way to do it.
			Criteria c = criteria as Criteria;
			StringBuilder str=new StringBuilder();
			int nIdx;
			// IDs are numbered in the order items are added, from 1 up. Skipped lines do not use
			// up a number, so IDs depend on licensing.
			int nextID=1;
			int watchListLength = int.Parse(Strings.GetResourceString("WatchListLength"));
			string[] watchList = new string[watchListLength];

			for (nIdx=1; nIdx<=watchListLength; nIdx++)
				watchList[nIdx-1] = Strings.GetResourceString("WatchList"+nIdx.ToString());
			string label,localString,key;
			int moduleID,eventID;
			string[] subTypes;
			ArrayList actionSubTypes = new ArrayList();
			
			// Parsing string of WatchList resource string (Name,ModuleID,EventID,ActionSubTypes)
			Regex r = new Regex("(.*?)\\x2C(.*?)\\x2C(\\d+?)\\x2C(.*)");
			Locked = false; // enable list editing 
			foreach(string s in watchList)
			{
				actionSubTypes.Clear();
				Match m = r.Match(s);
				if(m.Success)
				{
					nIdx=0;
					localString=m.Groups[1].Value;
					while ((nIdx<localString.Length) && ((nIdx = localString.IndexOf( '{',nIdx )) != -1) )
					{
						while (localString[nIdx]!='}')
							str.Append(localString[nIdx++]);
						str.Append(localString[nIdx]);
						key=str.ToString();
						ICustomizationServer customizationServer = ApplicationServerClientProxy.DefaultInstance().GetCustomizationServer();
							
						label=customizationServer.GetLabelNoSession(
							IdentityUtils.GetCurrentUserConnectionID(),
							new String(key.ToCharArray(),1,key.Length-2),
							IdentityUtils.GetCurrentuserCulture(),false);
							
						localString = localString.Replace( key, label );
						str.Remove(0,str.Length);

						nIdx=nIdx-key.Length+label.Length+1;
					}
						
					moduleID=int.Parse(m.Groups[2].Value);
					eventID=int.Parse(m.Groups[3].Value);

					// parsing action sub types (list of ints)
					nIdx=0;
					key=m.Groups[4].Value;
					// "[1-4-7]" gives the list 1, 4, 7, and "5" gives the list 5 alone. An empty
					// last field throws IndexOutOfRangeException.
					if (key[nIdx]=='[')
					{
						subTypes=new String(key.ToCharArray(),1,key.Length-2).Split('-');
						foreach(string subType in subTypes)
							actionSubTypes.Add(int.Parse(subType));
					}
					else 
						actionSubTypes.Add(int.Parse(key));
					if (! c.IsIncidentsLicenced)
					// special case to remove literals when incidents module is not licenced
						switch (moduleID)
						{
							case (int)ModuleType.Incidents:
							case (int)ModuleType.ERO:
							case (int)ModuleType.Order:
								break;
							default :
								// With no incidents licence, the Meta module is also left out,
								// along with Incidents, ERO and Order.
								if (moduleID != (int)ModuleType.Meta )
									List.Add(ROWatchType.GetWatchType(nextID++,moduleID,eventID,actionSubTypes,localString));
                                break;
						}
					else 
						List.Add(ROWatchType.GetWatchType(nextID++,moduleID,eventID,actionSubTypes,localString));
					
				}
			}
			Locked = true; // like before, the list must not be changed by cilent code
		}
		/// <summary>
		/// Matches when the sub types are equal one by one and in the same order, and the module ID
		/// is the same. So [1,2] does not match [2,1], and the first match in the list wins.
		/// </summary>
		public ROWatchType GetWatchType(int moduleID,ArrayList actionSubTypes)
		{
			int matchCount=0;
			bool found;
			// first we check the number of items found
			foreach (ROWatchType o in List)
			{
				if (o.ActionSubTypes.Count == actionSubTypes.Count)
				{
					found=false;
					matchCount=0;
					for (int i=0;i< o.ActionSubTypes.Count;i++)
					{
						if ((int)o.ActionSubTypes[i] == (int)actionSubTypes[i])
							matchCount++;
					}
					if (matchCount == o.ActionSubTypes.Count)
						found=true;
					if (found && (o.ModuleID == moduleID))
						return o;
				}
			}
			return null;
		}

		#endregion
	}
}
