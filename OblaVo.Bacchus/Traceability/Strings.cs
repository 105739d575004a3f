using System;
using System.Reflection;
using System.Resources;
using System.Globalization;

using OblaVo.Bacchus.BusinessObjects.Common;
namespace OblaVo.Bacchus.Traceability
{
	/// <summary>
	/// adapting access to resource files
	/// work in conjonction with resource file
	/// 
	/// in code :
	/// string label = Strings.GetResourceString("EventListLength");
	/// 
	/// </summary>
	public class Strings
	{
		#region Private Members
		public static ResourceManager rm = new ResourceManager("OblaVo.Bacchus.Traceability.Lists",System.Reflection.Assembly.GetExecutingAssembly());
		#endregion
		public Strings()
		{
		}
		/// <summary>
		/// getting resource string from localized language (add suffix to resource file)
		/// where suffix is a ISO language.
		/// </summary>
		public static string GetResourceString(String name)
		{
			// A new CultureInfo is built from the current user's culture name on every call, so an
			// unknown name throws CultureNotFoundException.
			System.Globalization.CultureInfo cInfo = new System.Globalization.CultureInfo(IdentityUtils.GetCurrentuserCulture());
			// Returns null for a missing key; ResourceManager falls back through the parent
			// cultures to the neutral resources.
			return rm.GetString(name,cInfo);
		}
	}
}
