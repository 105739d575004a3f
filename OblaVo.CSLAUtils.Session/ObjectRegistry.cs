using System;
using System.Collections;

namespace OblaVo.CSLAUtils.Session
{
	// this is informed by others for changed items
	// is queried on Fetch

	/// <summary>
	/// Summary description for ObjectRegistry.
	/// </summary>
	public sealed class ObjectRegistry
	{
		internal delegate void MergeDelegate(CSLA.BusinessBase obj);

        private Hashtable mCacheList;

        // so we can merge dirty objects
        private ArrayList mLiveRecords;
        /// <summary>
        /// Target is set to 1 after a compaction or a skipped pass. Once that boxed value has been
        /// collected, IsAlive goes false, which signals that a garbage collection has run since.
        /// </summary>
        private WeakReference gcIndicator;
		
		public ObjectRegistry()
		{
            mCacheList = Hashtable.Synchronized(new Hashtable());
            mLiveRecords = ArrayList.Synchronized(new ArrayList());
            // The target is a fresh boxed 0 with no other reference, so the first CompactCache
            // call usually sees it dead.
            gcIndicator = new WeakReference(0);
		}

        public void Clear()
        {
            mCacheList.Clear();
            mLiveRecords.Clear();
            // Replaced rather than reset so the next CompactCache behaves as it does on a new
            // registry.
            gcIndicator = new WeakReference(0);
        }


        /// <summary>
        /// Merge the object into the registry.
        /// </summary>
        public void Merge(CSLA.BusinessBase obj)
        {
            Add(obj);
            // Must run after Add so entries the saved object reports as changed are refreshed,
            // while the object itself is already in place.
            ProcessUpdatedObjectList(obj);

            //clear the zombies.

            CompactCache();

        }

        /// <summary>
        /// Only lists whose first element is CSLA.ICachable are merged. Elements are replaced in
        /// place with the instances the registry now holds, so callers keep one instance per ID.
        /// </summary>
        public void Merge(IList list)
        {
            if (list == null)
                throw new ArgumentNullException("list");

            if (list.Count > 0)
            {
                if (list[0] is CSLA.ICachable)
                {
                    CSLA.BusinessBase busObj = null;
                    for (int x = 0; x < list.Count; x++)
                    {
                        busObj = list[x] as CSLA.BusinessBase;
                        if (busObj != null)
                        {
                            list[x] = Add(busObj);
                            ProcessUpdatedObjectList(busObj);
                        }
                    }
                }

            }

            CompactCache();
            //clear the zombies.
        }


		
		/// <summary>
		/// Does nothing if the type name does not resolve, or if that type or ID is not cached.
		/// </summary>
		public void RefreshItem(string updatedTypeName, int objectKey)
		{
		    Type t = TypeFactory.ObjectTypeFactory.Instance.GetType(updatedTypeName);
			if (t != null)
				Add(t, objectKey);

		}

		/// <summary>
		/// Usefull for identifying the objects that 
		/// need to be refreshed.
		/// </summary>
		/// <param name="busObj"></param>
		private void ProcessUpdatedObjectList(CSLA.BusinessBase busObj)
		{
			if (busObj.UpdatedList.Count > 0)
            {
				foreach (CSLA.UpdatedObject ud in busObj.UpdatedList)
				{
                    Type t = ud.Type;
                    if (t == null)
                        t = TypeFactory.ObjectTypeFactory.Instance.GetType(ud.TypeName);

				    if (t != null)
					{
						Add(t, ud.ID);
					}
				}
				// Cleared so the same changes are not refreshed again on a later merge.
				busObj.UpdatedList.Clear();
			}

		}

		/// <summary>
		/// Refreshes the cached entry for this cache key and ID, if one exists. It never creates an
		/// entry.
		/// </summary>
		public void Add(Object cacheKey, int objectKey)
		{
			Hashtable cache = null;
            bool hashMonitorAcquired = false;
            do
            {
			    lock (mCacheList.SyncRoot)
			    {
				    if (mCacheList.Contains(cacheKey))
				    {
					    cache = (Hashtable)mCacheList[cacheKey];
				    }
				    else
				    {
					    return;
				    }

                    // TryEnter is used inside the outer lock, and the loop retries outside it, so
                    // this thread never blocks on an inner table while holding the outer lock.
                    hashMonitorAcquired = System.Threading.Monitor.TryEnter(cache);
			    }

                if (!hashMonitorAcquired)
                {
                    // wait a few ms for the marshaller to be initialised
                    System.Threading.Thread.Sleep(0);
                }
            } while (!hashMonitorAcquired);

            try
			{
				CachedObject value = null;
                bool cacheMonitorAcquired = false;

                do
                {
			        lock (cache.SyncRoot)
				    {
					    if (cache.Contains(objectKey))
					    {
						    value = (CachedObject)cache[objectKey];
					    }
					    else
					    {
						    return ;
					    }

					    cacheMonitorAcquired = System.Threading.Monitor.TryEnter(value);
				    }

                    if (!cacheMonitorAcquired)
                    {
                        // wait a few ms for the marshaller to be initialised
                        System.Threading.Thread.Sleep(0);
                    }
                } while (!cacheMonitorAcquired);

                try
				{
					try
					{  
						value.Refresh();
					}
					catch
					{
						// An entry whose refresh failed is dropped so later fetches reload it, and
						// the exception still propagates.
						cache.Remove(objectKey);
						throw;
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(value);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(cache);
			}

		}

		
		public object Add(CSLA.BusinessBase value)
		{
			if (value == null) 
				throw new ArgumentNullException("value");

            object cacheKey = value.GetType();
			return Add(cacheKey, value);
		}

		/// <summary>
		/// Inserts or replaces the entry keyed by value.mOID and returns the instance the cache now
		/// references, which callers should use in place of their own.
		/// </summary>
		public object Add(object cacheKey , CSLA.BusinessBase value)
		{
			if (value == null) 
				throw new ArgumentNullException("value");
			if (cacheKey == null) 
				throw new ArgumentNullException("cacheKey");
			Hashtable cache = null;
            bool hashMonitorAcquired = false;
            do
            {
			    lock (mCacheList.SyncRoot)
			    {
				    if (!mCacheList.Contains(cacheKey))
				    {
					    cache = new Hashtable();
					    mCacheList[cacheKey] = cache;
				    }
				    else
				    {
					    cache = (Hashtable)mCacheList[cacheKey];
				    }

                    hashMonitorAcquired = System.Threading.Monitor.TryEnter(cache);
			    }

                if (!hashMonitorAcquired)
                {
                    // wait a few ms for the marshaller to be initialised
                    System.Threading.Thread.Sleep(0);
                }
            } while (!hashMonitorAcquired);

            try
            {

                CachedObject wr = null;
                bool cacheMonitorAcquired = false;
                do
                {
                    lock (cache.SyncRoot)
                    {
                        if (!cache.Contains(value.mOID))
                        {
                            //create a cachedOject value that is not actually attached to a value.
                            // this CachedObject is a reference holder only.
                            wr = new CachedObject(null);
                            // add the new object that actually points to nothing.
                            cache[value.mOID] = wr;
                        }
                        else
                        {
                            wr = (CachedObject)cache[value.mOID];
                        }

                        cacheMonitorAcquired = System.Threading.Monitor.TryEnter(wr);
                    }

                    if (!cacheMonitorAcquired)
                    {
                        // wait a few ms for the marshaller to be initialised
                        System.Threading.Thread.Sleep(0);
                    }
                } while (!cacheMonitorAcquired);

                try
                {
                    // The same CachedObject can be added more than once. The count only feeds
                    // CompactCache's every-tenth-call rule, and compaction rebuilds the list
                    // without duplicates.
                    mLiveRecords.Add(wr);
                    //by this stage the item is either the old value or a newly created reference
                    // regardless, we just need to replace the value and return the value in the value field.
                    //replace the value AND the cached version.
                    wr.Replace(value);
                    cache[value.mOID] = wr;

                    return wr.ReferencedObject;
                }
                catch
                {
                    // On failure the entry, including a just-created placeholder, is removed so no
                    // half-filled entry stays cached.
                    cache.Remove(value.mOID);
                    throw;
                }
                finally
                {
                    System.Threading.Monitor.Exit(wr);
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(cache);
            }
	
		}

		
		/// <summary>
		/// Returns null when the ID is absent or the object has been collected. Unlike
		/// Add(cacheKey, objectKey), it creates an empty inner table for an unknown cache key.
		/// </summary>
		public object GetData(object cacheKey , int key)
		{
			Hashtable cache = null;
            bool hashMonitorAcquired = false;
            do
            {
			    lock (mCacheList.SyncRoot)
			    {
				    if (!mCacheList.Contains(cacheKey))
				    {
					    cache = new Hashtable();
					    mCacheList[cacheKey] = cache;
				    }
				    else
				    {
					    cache = (Hashtable)mCacheList[cacheKey];
				    }

                    hashMonitorAcquired = System.Threading.Monitor.TryEnter(cache);
                }

                if (!hashMonitorAcquired)
                {
                    // wait a few ms for the marshaller to be initialised
                    System.Threading.Thread.Sleep(0);
                }
            } while (!hashMonitorAcquired);

            try
            {
                CachedObject value = null;
                bool cacheMonitorAcquired = false;
                do
                {

                    lock (cache.SyncRoot)
                    {
                        value = (CachedObject)cache[key];

                        // could do while here but that would hold a full lock on the cache which is bad
                        if (IsMissingFromCache(value))
                            return null;

                        cacheMonitorAcquired = System.Threading.Monitor.TryEnter(value);
                    }

                    if (!cacheMonitorAcquired)
                    {
                        // wait a few ms for the marshaller to be initialised
                        System.Threading.Thread.Sleep(0);
                    }
                } while (!cacheMonitorAcquired);

                try
                {
                    if (!value.IsAlive)
                    {
                        // Collected entries are removed as soon as they are seen.
                        cache.Remove(key);
                        return null;
                    }

                    return value.ReferencedObject;
                }
                finally
                {
                    System.Threading.Monitor.Exit(value);
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(cache);
            }
		}

        private static bool IsMissingFromCache(CachedObject cacheItemBeforeLock)
        {
            return cacheItemBeforeLock == null;
        }


		private void CompactCache()
		{
			lock (gcIndicator) 
			{
                // we don't want to compact the cache every time.
                // So we wait for the garbage collector to have been run.
                // Creating garbage by reloading objects and compacting before
                // the GC has run is pointless.
                // 
                // If by the time this method is next run the GC has still not run
                // we will compact it, but this COULD be very late.
                if (gcIndicator.IsAlive && mLiveRecords.Count % 10 != 0)
                {
                    gcIndicator.Target = 1;

                    return;
                }
			}
			ArrayList newList = new ArrayList() ;
            ArrayList dead = new ArrayList() ;
            
            CachedObject wr = null;
			lock (mCacheList.SyncRoot)
			{
                // this is very important. It prevents an object being requested
                // while it is being cleaned/compacted.
                // This can cause "invalid cast exceptions" and "Key not found exceptions"

			    foreach (Object key in mCacheList.Keys)
				{
                    bool hashMonitorAcquired = false;
                    Hashtable cache = (Hashtable)mCacheList[key];

                    try
                    {
                        // This spins with no sleep. It is safe to spin only because the outer lock
                        // is held, which blocks Add and GetData from taking this inner table.
                        while (!hashMonitorAcquired)
                        {
                            cache = (Hashtable)mCacheList[key];

                            hashMonitorAcquired = System.Threading.Monitor.TryEnter(cache);
                        }

                        // we MUST keep the hash locked while we check all the object references
                        // otherwise the hash is changed by another thread while
                        // we are trying to iterate it.

                        foreach (object oId in cache.Keys)
                        {
                            wr = null;

                            bool cacheMonitorAcquired = false;
                            do
                            {
                                lock (cache.SyncRoot)
                                {
                                    // very important. It prevents an object being requested while it is being cleaned/compacted
                                    // which could cause "invalid cast exceptions" and "Key not found exceptions"
                                    if (cache.Contains(oId))
                                    {
                                        wr = (CachedObject)cache[oId];
                                    }

                                    // If another thread removed oId since enumeration began, wr is
                                    // null here and TryEnter throws.
                                    cacheMonitorAcquired = System.Threading.Monitor.TryEnter(wr);
                                }

                                if (!cacheMonitorAcquired)
                                {
                                    // wait a few ms for the marshaller to be initialised
                                    System.Threading.Thread.Sleep(0);
                                }
                            } while (!cacheMonitorAcquired);
						
                            try
                            {
                                mLiveRecords.Add(wr);

                                if (!wr.IsAlive)
                                {
                                    dead.Add(wr.ID);
                                }
                                else
                                {
                                    newList.Add(wr);
                                }
                            }
                            catch
                            {
                                cache.Remove(oId);
                                throw;
                            }
                            finally
                            {
                                System.Threading.Monitor.Exit(wr);
                            }
                        }

                        // Removed after enumeration because a Hashtable cannot be changed while
                        // its keys are being enumerated.
                        foreach (int i in dead)
                        {
                            cache.Remove(i);
                        }
                        dead.Clear();

                    }
                    finally
                    {
                        if (hashMonitorAcquired)
                            System.Threading.Monitor.Exit(cache);
                    }
				}
			}

            // we need to replace the hash lest a new item be added or removed at the same
            // time as we reiterate it
            mLiveRecords = ArrayList.Synchronized(newList);

            // now declare that the compaction has been performed.
            lock (gcIndicator)
            {
                gcIndicator.Target = 1;
            }
		}
	}
}
