using System;
using System.Text;

using CSLA;
using CSLA.Data;

using OblaVo.CSLAUtils.Session;
using GotDotNet.ApplicationBlocks.Data;
using OblaVo.Bacchus.BusinessObjects.Common;
using OblaVo.Bacchus.ServiceClient;
using System.ComponentModel;
using OblaVo.Bacchus.Traceability;

namespace OblaVo.Bacchus.BusinessObjects.AuditLogViewer
{
	/// <summary>
	/// collection of ROModuleType objects
	/// This uses the read-only list mechanism
	/// </summary>
	
	[Serializable()]
	public class ROModuleTypeList : BacchusReadOnlyCollectionBase
	{
		#region Criteria
		[Serializable()]
		class Criteria : CriteriaBase
		{
			public bool IsIncidentsLicenced { get; set; }
			public Criteria(bool isIncidentsLicenced): 
				base(typeof(ROModuleTypeList))
			{
				this.IsIncidentsLicenced = isIncidentsLicenced;
			}
		}
		#endregion
		#region Contructors
		/// <summary>
		/// constructor is disponible ; restricted visibility to this class and its inheritance
		/// </summary>
		private ROModuleTypeList()
		{
		    // Required for ApplySortOnName, which sorts through IBindingList.
		    AllowSort=true;
		}
		#endregion
		#region Factory methods

		/// <summary>
		/// Returns a deferred Module Type list.
		/// </summary>
		public static ROModuleTypeList GetModuleTypeList(bool isIncidentsLicenced)
		{

			return (ROModuleTypeList)Session2.Instance().GetList(
				new Criteria(isIncidentsLicenced)
				) ;
		}
		#endregion
		#region access to the actual object
		/// <summary>
		/// For bracket use.
		/// getter only, don't want to set from client
		/// </summary>
		public ROModuleType this[int index]
		{
			get
			{
				return (ROModuleType)(List[index]);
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
			StringBuilder str = new StringBuilder();
			int nIdx;
			// ModuleKeysLength has to equal the number of ModuleKeys1 to ModuleKeysN resource
			// strings.
			int moduleKeysLength = int.Parse(Strings.GetResourceString("ModuleKeysLength"));

			string[] moduleKeys = new string[moduleKeysLength];

			for (nIdx=1; nIdx<=moduleKeysLength; nIdx++)
				moduleKeys[nIdx-1] = Strings.GetResourceString("ModuleKeys"+nIdx.ToString());
		
			char[] separator={','};

			int moduleID,nProfile;
			string name,label,key;
			string[] fields;
			// parsing strings in resource ModuelKeys ; each item is composed of (Name,ID of Module)
			Locked = false; // enable list editing 
			foreach( string s in moduleKeys)
			{
				// dividing
				fields=s.Split(separator);
				name=fields[0];
				moduleID=int.Parse(fields[1]);
				nProfile=int.Parse(fields[2]); // whether the module is sharable between profiles, or not

				nIdx=0;
				// Restoring resx strings
				while ((nIdx<name.Length) && ((nIdx = name.IndexOf( '{',nIdx )) != -1) )
				{
					while (name[nIdx]!='}')
						str.Append(name[nIdx++]);
					str.Append(name[nIdx]);
					key=str.ToString();
					ICustomizationServer customizationServer = ApplicationServerClientProxy.DefaultInstance().GetCustomizationServer();
					label=customizationServer.GetLabelNoSession(
						IdentityUtils.GetCurrentUserConnectionID(),
						new String(key.ToCharArray(),1,key.Length-2),
						IdentityUtils.GetCurrentuserCulture(),false);
							
					name = name.Replace( key, label );
					str.Remove(0,str.Length);
					// Puts the scan just after the label that was substituted, so a brace inside
					// that label is searched too.
					nIdx=nIdx-key.Length+label.Length+1;
				}

				if (! c.IsIncidentsLicenced)
					// special case to remove literals when incidents module is not licenced
					switch (moduleID)
					{
						case (int)ModuleType.Incidents :
						case (int)ModuleType.ERO :
						case (int)ModuleType.Order:
							break;
						default :
						case (int)ModuleType.IncidentsHelp :
						case (int)ModuleType.CriticalityMatrix :
						case (int)ModuleType.Administration :
						case (int)ModuleType.Configuration:
						case (int)ModuleType.ConfigurationHelp :
						case (int)ModuleType.Measures : 
						case (int)ModuleType.ImprovementPlan : 
						case (int)ModuleType.Registry : 
						case (int)ModuleType.IncidentPlugin :
						case (int)ModuleType.ERODuplication:
						case (int)ModuleType.ERODPPlugin:
							// MetaSession is included a special profile ; see ModuleTypelist data list
							if (nProfile == 1) 
								List.Add( ROModuleType.GetROModuleType(moduleID,name,nProfile));
							break;
					}
				else 
					// standard handling
					List.Add( ROModuleType.GetROModuleType(moduleID,name,nProfile));
			}
			Locked = true; // like before, the list must not be changed by cilent code

		}

		#endregion

		#region apply sorting
		/// <summary>
		/// applys a sorting according to the Name property
		/// </summary>
		public void ApplySortOnName()
		{
			PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(typeof(ROModuleType));
			// Create array of DirectionComparer with PropertyDescriptor
			PropertyDescriptor pd = pdc.Find("Name",false);
			((IBindingList)this).ApplySort(pd,ListSortDirection.Ascending);
		}
		#endregion
		#region extra methods
		/// <summary>
		/// Return the item member of the array given the ID of the expected module
		/// Return null if unknown ID
		/// </summary>
		public ROModuleType GetObjectByID(int ID)
		{
			foreach (ROModuleType m in List)
			{
				// Linear search by ID; when IDs repeat, the first item in list order is returned.
				if (m.ID.Equals(ID))
					return m;
			}
			return null;
		}
		#endregion
	}

}
