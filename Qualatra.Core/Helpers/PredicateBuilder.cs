/*
 * Builds chainable boolean expression trees over a type T. True and False give constant seed
 * lambdas. And and Or join two lambdas by invoking the second one with the first one's parameter,
 * so the result always keeps a single parameter.
 */
using System;
using System.Linq.Expressions;

namespace Qualatra.Core.Helpers
{
	public static class PredicateBuilder
	{
		public static Expression<Func<T, bool>> True<T>()
		{
			ParameterExpression paramerterExpr = Expression.Parameter(typeof(T), "o");
			// The body ignores the parameter. A True seed suits a chain of And calls and a False
			// seed suits a chain of Or calls, because neither seed changes the combined result.
			return Expression.Lambda<Func<T, bool>>(Expression.Constant(value: true), new ParameterExpression[1] { paramerterExpr });
		}

		public static Expression<Func<T, bool>> False<T>()
		{
			ParameterExpression paramerterExpr = Expression.Parameter(typeof(T), "o");
			return Expression.Lambda<Func<T, bool>>(Expression.Constant(value: false), new ParameterExpression[1] { paramerterExpr });
		}

		public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> expr1, Expression<Func<T, bool>> expr2)
		{
			// Expression.Invoke binds expr2 to expr1's parameter without rewriting expr2's body,
			// so the two lambdas need not share ParameterExpression objects.
			InvocationExpression invokeExpr = Expression.Invoke(expr2, expr1.Parameters);
			return Expression.Lambda<Func<T, bool>>(Expression.OrElse(expr1.Body, invokeExpr), expr1.Parameters);
		}

		public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> expr1, Expression<Func<T, bool>> expr2)
		{
			InvocationExpression invokeExpr = Expression.Invoke(expr2, expr1.Parameters);
			// AndAlso short-circuits, so expr2 is only evaluated when expr1's body is true.
			return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(expr1.Body, invokeExpr), expr1.Parameters);
		}
	}
}
