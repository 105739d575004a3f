using System;
using System.Text;

using CSLA;
using CSLA.Data;

using OblaVo.CSLAUtils.Session;
using GotDotNet.ApplicationBlocks.Data;
using OblaVo.Bacchus.BusinessObjects.Common;
using OblaVo.Bacchus.ServiceClient;
using System.Text.RegularExpressions;
using OblaVo.Bacchus.Traceability;

namespace OblaVo.Bacchus.BusinessObjects.AuditLogViewer
{
	/// <summary>
	/// collection of ROEventType objects
	/// This is an "windows" type access to the reference table
	///
    /// Note the GetEvent() family for quick usage:
	/// In below example, _userInFocus is aROUser
	///
	///		mEventType = mEventTypeArray.GetEventType(_userInFocus.ModuleID,
	///          (int)ActionType.Create, _userInFocus.ClassType,(int)UserSubAction.None);
	///		if (mEventType == null) return;
	///		this.mCommentText.Text += "\nEvent: " + mEventType.Name;;
	///	
	/// </summary>
	[Serializable()]
	public class ROEventTypeList : BacchusReadOnlyCollectionBase
	{
		#region Criteria
		[Serializable()]
		class Criteria : CriteriaBase
		{
			public bool IsIncidentsLicenced { get; set; }
			
			public Criteria(bool isIncidentsLicenced): base(typeof(ROEventTypeList))
			{
				this.IsIncidentsLicenced = isIncidentsLicenced;
			}
		}
		#endregion
		#region Contructors
		/// <summary>
		/// constructor
		/// </summary>
		private ROEventTypeList(){}
		#endregion
		#region Factory methods

		/// <summary>
		/// Return a populated Eventlist. 
		/// This is a non-deferred Eventlist
		/// </summary>
		public static ROEventTypeList GetROEventTypeList(bool isIncidentsLicenced)
		{
			return (ROEventTypeList)Session2.Instance().GetList(
				new Criteria(isIncidentsLicenced)
				) ;
		}
		#endregion
		#region access to the actual object
		/// <summary>
		/// For bracket use.
		/// </summary>
		public ROEventType this[int index]
		{
			get
			{
				return (ROEventType)(List[index]);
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
			// EventListLength must parse as an integer and equal the count of keys EventList1 to
			// EventListN; a key with no resource string gives a null entry and Match then throws.
			int eventListLength = int.Parse(Strings.GetResourceString("EventListLength"));
			string[] eventList = new string[eventListLength];

			for (nIdx=1; nIdx<=eventListLength; nIdx++)
				eventList[nIdx-1] = Strings.GetResourceString("EventList"+nIdx.ToString());
			

			
			string label,localString,key;
			short classType;
			
			// Parsing string of EventList resource string (ID,Name,ActionType,ModuleID,ActionSubType,ClassType,CategoryID)
			Regex r = new Regex("(\\d+?)\\x2C(.*?)\\x2C(\\d+?)\\x2C(\\d+?)\\x2C(\\d+?)\\x2C(\\d+?)\\x2C(\\d+)");
			// The base list stays writable only while it is being filled; leaving Locked false
			// after an exception keeps it editable.
			Locked = false; // enable list editing 
			foreach(string s in eventList)
			{
				Match m = r.Match(s);
				// Strings that do not fit the format are skipped without warning.
				if(m.Success)
				{
					int eventID = int.Parse(m.Groups[1].Value);
					localString=m.Groups[2].Value;
					int actionType =int.Parse(m.Groups[3].Value);
					int moduleID=int.Parse(m.Groups[4].Value);
					int actionSubType=int.Parse(m.Groups[5].Value);
					classType = short.Parse(m.Groups[6].Value);
					int categoryID = int.Parse(m.Groups[7].Value);
					nIdx=0;
					// Each {key} in the name is replaced by the label the customization server
					// returns for key without its braces. Example: "Create {User}" with label
					// "Utilisateur" becomes "Create Utilisateur".
					while ((nIdx<localString.Length) && ((nIdx = localString.IndexOf( '{',nIdx )) != -1) )
					{
						// An opening brace with no closing brace runs past the end of the string
						// and throws IndexOutOfRangeException.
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

						// Moves past the inserted label. For "{A}" at index 0 replaced by "xy",
						// nIdx is 2 after the key is read, so 2-3+2+1 = 2, the end of the new
						// text.
						nIdx=nIdx-key.Length+label.Length+1;
					}


					// When incidents are not licensed, events of the Incidents, ERO and Order
					// modules are left out of the list.
					if (! c.IsIncidentsLicenced)
					// special case to remove literals when incidents module is not licenced
						switch (moduleID)
						{
							case (int)ModuleType.Incidents:
							case (int)ModuleType.ERO:
							case (int)ModuleType.Order:
								break;
							default :
								List.Add(ROEventType.GetROEventType(eventID,actionType,localString,
									classType,moduleID,actionSubType,categoryID));
								break;
						}
					else
						List.Add(ROEventType.GetROEventType(eventID,actionType,localString,
							   classType,moduleID,actionSubType,categoryID));
					
				}
			}
			Locked = true; // like before, the list must not be changed by cilent code
		}
		
		
		#endregion
		#region extra method
		/// <summary>
		/// returns the event label from the unique eventID
		/// </summary> 
		/// <param name="eventID">the unique identifier of this event type</param>
		/// <returns>null if eventID does not exist</returns>
		public ROEventType GetEventType(int eventID)
		{
			
			foreach (ROEventType et in List)
				if (et.ID == eventID)
					return et;
			return null;
		}
		/// <summary>
		/// Returns a set of events that describe the given parameters
		/// </summary>
		public ROEventType GetEventType(int moduleID,int actionType,short classType,int actionSubTypes)
		{
			foreach (ROEventType et in List)
			{
				// The item needs the same action type, a matching module and class, where 0 in
				// either one matches any value, and sub type 0 or the queried sub type. The first
				// match in list order is returned.
				if ((( et.ModuleID == moduleID)||(et.ModuleID==0))
					/* Action performed on a given module (ModuleID) or in general)*/
					&&
					((et.ActionType == actionType)
					&&
					((et.ClassType == classType)||(et.ClassType==0))
					/* Same performed on a given class type (ClassType) or to all class type*/
					&&((et.ActionSubType==0)
					||(et.ActionSubType==actionSubTypes))))
					/*Or additional attribute value defining the event, then return it*/
					return et;
			}
			return null;
		}
		/// <summary>
		/// Matches signature events on module, or module 0, and on at least one common sub type
		/// bit. For example, sub type 6 against a query of 2 matches because 6 &amp; 2 is 2.
		/// </summary>
		public ROEventType GetSignatureEventType(int moduleID,int actionSubTypes)
		{
			foreach (ROEventType et in List)
			{
				if ((( et.ModuleID == moduleID)||(et.ModuleID==0)) && (et.ActionType == (int)ActionType.Signature))
				{
					if ((et.ActionSubType & actionSubTypes) > 0)
						return et;
				}
			}
			return null;

		}
		#endregion
	}
}
