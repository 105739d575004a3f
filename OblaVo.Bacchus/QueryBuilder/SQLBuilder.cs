using System;
using System.Collections.Generic;
using System.Globalization;
using OblaVo.Filters.Conditions;

namespace OblaVo.QueryBuilder
{
	/// <summary>
	/// The columns a query selects, in order.
	/// </summary>
	[Serializable]
	public class FieldCollection : List<string>
	{
	}

	/// <summary>
	/// Builds the text of a select on a view. Its callers run the text with no parameters, so it
	/// renders numeric values only and builds no string literals.
	/// </summary>
	public sealed class SQLBuilder
	{
		private SQLBuilder()
		{
		}

		/// <summary>
		/// SELECT &lt;fields&gt; FROM &lt;view&gt;, with a WHERE clause when the condition filters.
		/// </summary>
		public static string BuildSql(string viewName, Condition condition, FieldCollection fields)
		{
			string sql = "SELECT " + string.Join(", ", fields.ToArray()) + " FROM " + viewName;
			string where = Render(condition);
			return (where.Length == 0) ? sql : sql + " WHERE " + where;
		}

		/// <summary>
		/// The condition's SQL text; empty when it does not filter.
		/// </summary>
		private static string Render(Condition condition)
		{
			Conjunction conjunction = condition as Conjunction;
			if (conjunction != null)
			{
				List<string> parts = new List<string>();
				foreach (Condition inner in conjunction.Conditions)
				{
					string part = Render(inner);
					if (part.Length > 0)
					{
						parts.Add(part);
					}
				}
				return (parts.Count == 0) ? string.Empty
					: "(" + string.Join(" " + conjunction.Junction + " ", parts.ToArray()) + ")";
			}
			SimpleCondition simple = condition as SimpleCondition;
			if (simple == null || simple.Field == null)
			{
				return string.Empty;
			}
			List<string> tests = new List<string>();
			foreach (object value in simple.Values)
			{
				tests.Add(simple.Field + " = " + RenderNumber(value));
			}
			return (tests.Count == 1) ? tests[0] : "(" + string.Join(" OR ", tests.ToArray()) + ")";
		}

		private static string RenderNumber(object value)
		{
			switch (Convert.GetTypeCode(value))
			{
				case TypeCode.Byte:
				case TypeCode.SByte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Decimal:
				case TypeCode.Double:
				case TypeCode.Single:
					return Convert.ToString(value, CultureInfo.InvariantCulture);
				default:
					throw new NotSupportedException("Only numeric values can be rendered in a condition");
			}
		}
	}
}
