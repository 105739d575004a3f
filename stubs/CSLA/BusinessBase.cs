// Stand-in for the CSLA .NET framework (a customised 1.x-style build, not served by any registry):
// the criteria, business object and caching types that the session layer and the audit log call.
using System;
using System.Collections;

namespace CSLA
{
	/// <summary>
	/// Names the business object type that the data portal creates for a request.
	/// </summary>
	[Serializable]
	public class CriteriaBase
	{
		private Type mObjectType;

		public CriteriaBase(Type type)
		{
			mObjectType = type;
		}

		public Type ObjectType
		{
			get { return mObjectType; }
		}
	}

	/// <summary>
	/// One object that a save changed elsewhere; the registry refreshes its cached copy.
	/// </summary>
	[Serializable]
	public class UpdatedObject
	{
		private Type mType;
		private string mTypeName;
		private int mID;

		public UpdatedObject(Type type, string typeName, int id)
		{
			mType = type;
			mTypeName = typeName;
			mID = id;
		}

		public Type Type
		{
			get { return mType; }
		}

		public string TypeName
		{
			get { return mTypeName; }
		}

		public int ID
		{
			get { return mID; }
		}
	}

	/// <summary>
	/// An editable business object: its ID and the objects its last save changed.
	/// </summary>
	[Serializable]
	public abstract class BusinessBase
	{
		public int mOID;

		private ArrayList mUpdatedList = new ArrayList();

		public ArrayList UpdatedList
		{
			get { return mUpdatedList; }
		}
	}

	/// <summary>
	/// A business object whose cached instance can be reloaded or take the values of a newer copy.
	/// </summary>
	public interface ICachable
	{
		void Refresh();

		void ApplyValues(BusinessBase obj);
	}
}
