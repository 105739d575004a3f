using System;
using System.Collections;

namespace OblaVo.Filters.Conditions
{
	public enum Junction
	{
		AND,
		OR
	}

	public enum Operator
	{
		Equal
	}

	/// <summary>
	/// A filter on the rows of a query.
	/// </summary>
	[Serializable]
	public abstract class Condition
	{
	}

	/// <summary>
	/// A test of one field against values; the parameterless form does not filter.
	/// </summary>
	[Serializable]
	public class SimpleCondition : Condition
	{
		private string mField;
		private Operator mOperator;
		private object[] mValues = new object[0];

		public SimpleCondition()
		{
		}

		public SimpleCondition(string field, Operator op, object[] values)
		{
			mField = field;
			mOperator = op;
			mValues = values;
		}

		public string Field
		{
			get { return mField; }
		}

		public Operator Operator
		{
			get { return mOperator; }
		}

		public object[] Values
		{
			get { return mValues; }
		}
	}

	/// <summary>
	/// Conditions joined by AND or OR.
	/// </summary>
	[Serializable]
	public class Conjunction : Condition
	{
		private Junction mJunction = Junction.AND;
		private ArrayList mConditions = new ArrayList();

		public Junction Junction
		{
			get { return mJunction; }
			set { mJunction = value; }
		}

		public IList Conditions
		{
			get { return mConditions; }
		}

		public void Add(Condition condition)
		{
			mConditions.Add(condition);
		}
	}
}
