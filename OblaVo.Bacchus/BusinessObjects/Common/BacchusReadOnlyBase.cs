using System;
using CSLA;

namespace OblaVo.Bacchus.BusinessObjects.Common
{
	/// <summary>
	/// Base of the read-only business objects: an ID, and a fetch by the ID of a DefaultCriteria.
	/// </summary>
	[Serializable]
	public abstract class BacchusReadOnlyBase
	{
		private int mID;

		public int ID
		{
			get { return mID; }
		}

		protected void SetID(int id)
		{
			mID = id;
		}

		/// <summary>
		/// Invoked by the DataPortal; fetches by the ID of the DefaultCriteria.
		/// </summary>
		protected virtual void DataPortal_Fetch(object criteria)
		{
			Fetch(((DefaultCriteria)criteria).ID);
		}

		/// <summary>
		/// Loads the object of that ID; a type fetched by DefaultCriteria overrides it.
		/// </summary>
		protected virtual void Fetch(int id)
		{
			throw new NotSupportedException(GetType().Name + " cannot be fetched by ID");
		}
	}

	/// <summary>
	/// Base of the read-only lists, filled by the DataPortal.
	/// </summary>
	[Serializable]
	public abstract class BacchusReadOnlyCollectionBase : CSLA.ReadOnlyCollectionBase
	{
		/// <summary>
		/// Invoked by the DataPortal to fill the list.
		/// </summary>
		protected abstract void DataPortal_Fetch(object criteria);
	}

	/// <summary>
	/// A named item of a reference list.
	/// </summary>
	[Serializable]
	public abstract class ReferenceItem : BacchusReadOnlyBase
	{
		protected string mName = string.Empty;

		/// <summary>
		/// Reference items are read-only; the items of this assembly pass false.
		/// </summary>
		protected ReferenceItem(bool isEditable)
		{
		}

		public string Name
		{
			get { return mName; }
		}
	}

	/// <summary>
	/// Criteria naming an object of a type by its ID.
	/// </summary>
	[Serializable]
	public class DefaultCriteria : CriteriaBase
	{
		public int ID;

		public DefaultCriteria(int id, Type type)
			: base(type)
		{
			ID = id;
		}
	}
}
