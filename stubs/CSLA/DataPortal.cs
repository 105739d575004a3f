// Stand-in for the CSLA .NET framework: the data portal, run in this process. It makes the business
// object named by the criteria and calls its DataPortal_ methods, as the server end of the portal does.
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.Serialization;

namespace CSLA
{
	public sealed class DataPortal
	{
		private DataPortal()
		{
		}

		public static object Fetch(CriteriaBase criteria)
		{
			return CreateAndCall(criteria, "DataPortal_Fetch");
		}

		public static object Create(CriteriaBase criteria)
		{
			return CreateAndCall(criteria, "DataPortal_Create");
		}

		public static object Update(object obj)
		{
			CallMethod(obj, "DataPortal_Update");
			return obj;
		}

		/// <summary>
		/// Runs the deserialization callbacks of objects that reached the client without crossing a
		/// serialization boundary.
		/// </summary>
		public static void SetAsDeserialized(IList list)
		{
			if (list == null)
			{
				return;
			}
			foreach (object item in list)
			{
				IDeserializationCallback callback = item as IDeserializationCallback;
				if (callback != null)
				{
					callback.OnDeserialization(null);
				}
			}
		}

		/// <summary>
		/// Makes the object the criteria name through its non-public constructor and hands it the
		/// criteria.
		/// </summary>
		private static object CreateAndCall(CriteriaBase criteria, string methodName)
		{
			object obj = Activator.CreateInstance(criteria.ObjectType, true);
			CallMethod(obj, methodName, criteria);
			return obj;
		}

		private static void CallMethod(object obj, string methodName, params object[] args)
		{
			MethodInfo method = obj.GetType().GetMethod(methodName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null)
			{
				throw new NotSupportedException(obj.GetType().Name + " does not implement " + methodName);
			}
			try
			{
				method.Invoke(obj, args);
			}
			catch (TargetInvocationException ex)
			{
				throw new DataPortalException(methodName + " failed: " + ex.InnerException.Message,
					ex.InnerException, obj);
			}
		}
	}

	/// <summary>
	/// The client end of the remote data portal; this stand-in runs the portal in this process.
	/// </summary>
	public sealed class GenuineDataPortal
	{
		private GenuineDataPortal()
		{
		}

		public static object Fetch(CriteriaBase criteria)
		{
			return DataPortal.Fetch(criteria);
		}

		public static object Create(CriteriaBase criteria)
		{
			return DataPortal.Create(criteria);
		}

		public static object Update(object obj)
		{
			return DataPortal.Update(obj);
		}
	}

	/// <summary>
	/// Carries an exception thrown inside the portal, with the business object it was thrown from.
	/// </summary>
	[Serializable]
	public class DataPortalException : Exception
	{
		private object mBusinessObject;

		public DataPortalException(string message, Exception innerException, object businessObject)
			: base(message, innerException)
		{
			mBusinessObject = businessObject;
		}

		public object BusinessObject
		{
			get { return mBusinessObject; }
		}
	}

	/// <summary>
	/// The appSettings of the application's configuration file.
	/// </summary>
	public sealed class ConfigurationSettings
	{
		private ConfigurationSettings()
		{
		}

		public static System.Collections.Specialized.NameValueCollection AppSettings
		{
			get { return System.Configuration.ConfigurationManager.AppSettings; }
		}
	}
}
