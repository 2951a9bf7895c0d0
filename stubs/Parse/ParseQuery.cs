// Stand-in for the Parse .NET SDK's Parse.ParseQuery<T> (cloud backend, not rebuilt): filters, sorts and limits the stored rows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseQuery<T> where T : ParseObject
	{
		readonly string className;
		readonly List<Func<ParseObject, bool>> filters = new List<Func<ParseObject, bool>>();
		string orderKey;
		int limit = 100;

		public ParseQuery(string className)
		{
			this.className = className;
		}

		ParseQuery<T> With(Func<ParseObject, bool> filter, string order, int max)
		{
			ParseQuery<T> q = new ParseQuery<T>(className);
			q.filters.AddRange(filters);
			if (filter != null) q.filters.Add(filter);
			q.orderKey = order;
			q.limit = max;
			return q;
		}

		public ParseQuery<T> WhereEqualTo(string key, object value)
		{
			return With(o => { object v; return o.Has(key, out v) && Compare(v, value) == 0; }, orderKey, limit);
		}

		public ParseQuery<T> WhereGreaterThan(string key, object value)
		{
			return With(o => { object v; return o.Has(key, out v) && v != null && Compare(v, value) > 0; }, orderKey, limit);
		}

		public ParseQuery<T> OrderByDescending(string key)
		{
			return With(null, key, limit);
		}

		public ParseQuery<T> Limit(int count)
		{
			return With(null, orderKey, count);
		}

		/// <summary>
		/// Filters the stored rows in memory and returns a task that is already complete, unlike
		/// the SDK, which sends the query to the Parse server and completes when the answer
		/// arrives.
		/// </summary>
		public Task<IEnumerable<T>> FindAsync()
		{
			IEnumerable<ParseObject> rows = ParseObject.Rows(className).Where(o => filters.All(f => f(o)));
			if (orderKey != null)
				rows = rows.OrderByDescending(o => { object v; o.Has(orderKey, out v); return v; }, Comparer<object>.Create(Compare));
			return Task.FromResult<IEnumerable<T>>(rows.Take(limit).Cast<T>().ToList());
		}

		static int Compare(object a, object b)
		{
			if (a == null || b == null) return (a == null ? 0 : 1) - (b == null ? 0 : 1);
			if (a is string || b is string) return string.CompareOrdinal(a.ToString(), b.ToString());
			return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
		}
	}
}
