/*
 * Keeps at most one cached object per type, stamped with the local time it was stored, and judges
 * its age against two limits measured in hours.
 */
using System;
using System.Collections.Generic;

namespace BELSARIX.Services
{
	public class CachedData<T>
	{
		DateTime _timeCached;
		public CachedData(T data)
		{
			Data = data;
			_timeCached = DateTime.Now;
		}

		public T Data { get; }

		public bool IsFresh(double cacheTime)
		{
			return DateTime.Now < _timeCached.AddHours(cacheTime);
		}

		public bool IsExpired(double cacheTime)
		{
			return _timeCached.AddHours(cacheTime) < DateTime.Now;
		}
	}

	public class DataCache
	{
		readonly Dictionary<Type, object> _internal;
		double _minCacheTime;
		double _maxCacheTime;

		public DataCache(double minCacheTime, double maxCacheTime)
		{
			_internal = new Dictionary<Type, object>();
			_minCacheTime = minCacheTime;
			_maxCacheTime = maxCacheTime;
		}

		public void Add<T>(T data) where T : class
		{
			if (_internal.ContainsKey(typeof(T)))
				_internal.Remove(typeof(T));
			_internal.Add(typeof(T), new CachedData<T>(data));
		}

		public void Clear()
		{
			_internal.Clear();
		}

		/// <summary>
		/// Sets data while the entry is younger than the max age, but returns true only while it is
		/// younger than the min age. For example, with min 1 and max 24 hours: at 3 hours data is
		/// set and false is returned; past 24 hours the entry is removed and data stays null.
		/// </summary>
		public bool TryGet<T>(ref T data) where T : class
		{
			data = default(T);
			bool fresh = false;
			var key = typeof(T);
			if (_internal.ContainsKey(key))
			{
				var cached = (CachedData<T>)_internal[key];
				if (cached.IsExpired(_maxCacheTime))
				{
					// throw away, too old
					_internal.Remove(key);
				}
				else
				{
					// got it
					data = cached.Data;
					fresh = cached.IsFresh(_minCacheTime);
				}
			}
			return fresh;
		}
	}
}
