using System;
using System.Reflection;

namespace OblaVo.CSLAUtils.TypeFactory
{
	/// <summary>
	/// Resolves business object types from their names.
	/// </summary>
	public sealed class ObjectTypeFactory
	{
		private static readonly ObjectTypeFactory mInstance = new ObjectTypeFactory();

		private ObjectTypeFactory()
		{
		}

		public static ObjectTypeFactory Instance
		{
			get { return mInstance; }
		}

		/// <summary>
		/// The type of that full name among the loaded assemblies, or null.
		/// </summary>
		public Type GetType(string typeName)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(typeName, false);
				if (type != null)
				{
					return type;
				}
			}
			return null;
		}
	}
}
