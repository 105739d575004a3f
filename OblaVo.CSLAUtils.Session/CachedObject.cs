using System;
using CSLA;

namespace OblaVo.CSLAUtils.Session
{
	/// <summary>
	/// This type may be used to maintain references in the server side cache
	/// </summary>
	internal class CachedObject
	{
		/// <summary>
		/// Weak so the cache never keeps a business object alive; the object may be collected at
		/// any time.
		/// </summary>
		System.WeakReference reference;

		/// <summary>
		/// Keeps the mOID captured when tracking started, so it survives after the target is
		/// collected.
		/// </summary>
		int id;

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="businessObject"></param>
		internal CachedObject(BusinessBase businessObject)
		{
			// A null object leaves reference null and ID zero, so IsAlive is false and
			// ReferencedObject is null.
			if (businessObject != null)
			{
				this.reference = new WeakReference(businessObject);
				this.id = businessObject.mOID;
			}
		}

		internal object ReferencedObject
		{
			get
			{
				if (this.reference == null)
				{
					return null;
				}
				else
				{
					return this.reference.Target; 
				}
			}
			set
			{
				if (value != null)
				{
					this.reference = new WeakReference(value);

					// only way to set this is to hope it's one we know...
					if (value is BusinessBase)
					{
						// A non-BusinessBase value keeps the previous ID, which may then belong to
						// another object.
						this.id = ((BusinessBase)value).mOID;
					}
				}
				else
				{
					// releasing the reference
					if (this.reference != null)
					{
						// Clears the target but keeps the WeakReference and the old ID.
						this.reference.Target = value;
					}
				}
			}

		}
		
		internal bool IsAlive
		{
			get
			{
				if (this.reference == null)
				{
					return false;
				}
				else
				{
					return this.reference.IsAlive;
				}
			}
		}

		internal int ID { get {return this.id; } }

		/// <summary>
		/// Refreshes the referenced object if it supports caching.
		/// </summary>
		public void Refresh()
		{
			// Held in a local so the target cannot be collected between the check and the lock.
			object target = this.ReferencedObject;
			if (target != null)
			{
				// Locks on the target so Refresh and Replace on the same cached object do not
				// interleave.
				lock (target)
				{
					if (target is ICachable)
					{
						((ICachable)target).Refresh();
					}
				}
			}
		}

		/// <summary>
		/// Applies the values from the supplied businessObject parameter to the ReferencedObject if the latter supports
		/// caching. If there is no ReferencedObject, the WeakReference object is configured to track the given parameter.
		/// </summary>
		/// <param name="obj"></param>
		public void Replace(BusinessBase obj)
		{
			// When the target has been collected, the new object becomes the tracked one instead
			// of being copied. The local keeps the target alive between the check and the lock.
			object target = this.ReferencedObject;
			if (target != null)
			{
				lock (target)
				{
					if (obj != null)
					{
						ICachable referencedICachable = (target as ICachable);

						if (referencedICachable != null)
						{
							referencedICachable.ApplyValues(obj);
						}
					}
				}
			}
			else
			{
				this.ReferencedObject = obj;
			}
		}
	}
}
