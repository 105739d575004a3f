// Stand-in for the CSLA .NET framework: the read-only collection base. The list can only change while
// its owner has unlocked it, and it sorts through IBindingList when the owner allows it.
using System;
using System.Collections;
using System.ComponentModel;

namespace CSLA
{
	[Serializable]
	public abstract class ReadOnlyCollectionBase : CollectionBase, IBindingList
	{
		private bool mLocked = true;
		private bool mAllowSort;
		private bool mIsSorted;
		private ListSortDirection mSortDirection;
		[NonSerialized]
		private PropertyDescriptor mSortProperty;

		/// <summary>
		/// While true, every change to the list throws NotSupportedException.
		/// </summary>
		protected bool Locked
		{
			get { return mLocked; }
			set { mLocked = value; }
		}

		protected bool AllowSort
		{
			get { return mAllowSort; }
			set { mAllowSort = value; }
		}

		#region Locking

		private void CheckLocked()
		{
			if (mLocked)
			{
				throw new NotSupportedException("The collection is read only");
			}
		}

		protected override void OnInsert(int index, object value)
		{
			CheckLocked();
		}

		protected override void OnSet(int index, object oldValue, object newValue)
		{
			CheckLocked();
		}

		protected override void OnRemove(int index, object value)
		{
			CheckLocked();
		}

		protected override void OnClear()
		{
			CheckLocked();
		}

		#endregion

		#region IBindingList

		void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
			if (!mAllowSort)
			{
				throw new NotSupportedException("Sorting is not allowed on this collection");
			}
			InnerList.Sort(new PropertyComparer(property, direction));
			mSortProperty = property;
			mSortDirection = direction;
			mIsSorted = true;
		}

		bool IBindingList.SupportsSorting
		{
			get { return mAllowSort; }
		}

		bool IBindingList.IsSorted
		{
			get { return mIsSorted; }
		}

		PropertyDescriptor IBindingList.SortProperty
		{
			get { return mSortProperty; }
		}

		ListSortDirection IBindingList.SortDirection
		{
			get { return mSortDirection; }
		}

		void IBindingList.RemoveSort()
		{
			throw new NotSupportedException();
		}

		bool IBindingList.AllowNew
		{
			get { return false; }
		}

		bool IBindingList.AllowEdit
		{
			get { return false; }
		}

		bool IBindingList.AllowRemove
		{
			get { return false; }
		}

		bool IBindingList.SupportsChangeNotification
		{
			get { return false; }
		}

		bool IBindingList.SupportsSearching
		{
			get { return false; }
		}

		event ListChangedEventHandler IBindingList.ListChanged
		{
			add { }
			remove { }
		}

		object IBindingList.AddNew()
		{
			throw new NotSupportedException();
		}

		void IBindingList.AddIndex(PropertyDescriptor property)
		{
		}

		void IBindingList.RemoveIndex(PropertyDescriptor property)
		{
		}

		int IBindingList.Find(PropertyDescriptor property, object key)
		{
			throw new NotSupportedException();
		}

		#endregion

		private class PropertyComparer : IComparer
		{
			private PropertyDescriptor mProperty;
			private int mSign;

			public PropertyComparer(PropertyDescriptor property, ListSortDirection direction)
			{
				mProperty = property;
				mSign = (direction == ListSortDirection.Ascending) ? 1 : -1;
			}

			public int Compare(object x, object y)
			{
				return mSign * Comparer.Default.Compare(mProperty.GetValue(x), mProperty.GetValue(y));
			}
		}
	}
}
