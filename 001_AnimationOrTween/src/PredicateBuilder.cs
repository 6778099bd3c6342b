using System;
using System.Linq.Expressions;
using System.Linq;

// Enables the efficient, dynamic composition of query predicates.
public static class PredicateBuilder
{
  // Creates a predicate that evaluates to true.
  public static Expression<Func<T, bool>> True <T> () { return f => true; }

  // Creates a predicate that evaluates to false.
  public static Expression<Func<T, bool>> False<T> () { return f => false; }

  // Combines the first predicate with the second using the logical "or".
  public static Expression<Func<T, bool>> Or<T> (this Expression<Func<T, bool>> expr1, Expression<Func<T, bool>> expr2)
  {
    // Invoke applies expr2 to expr1's parameters, so both share one parameter and the result stays
    // a single lambda.
    var invokedExpr = Expression.Invoke (expr2, expr1.Parameters.Cast <Expression> ());
    // OrElse short-circuits, so expr2 runs only when expr1 is false.
    return Expression.Lambda<Func<T, bool>> (Expression.OrElse (expr1.Body, invokedExpr), expr1.Parameters);
  }

  // Combines the first predicate with the second using the logical "and".
  public static Expression<Func<T, bool>> And<T> (this Expression<Func<T, bool>> expr1, Expression<Func<T, bool>> expr2)
  {
    var invokedExpr = Expression.Invoke (expr2, expr1.Parameters.Cast <Expression> ());
    // AndAlso short-circuits, so expr2 runs only when expr1 is true.
    return Expression.Lambda<Func<T, bool>> (Expression.AndAlso (expr1.Body, invokedExpr), expr1.Parameters);
  }
}
