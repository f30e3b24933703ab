/*
 * Keeps one static, writable table that maps a string name to an expression tree returning an int.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

public static class LeakTracker
{
    public static readonly IDictionary<string, Expression<Func<int>>> RegisteredLeakers = new Dictionary<string, Expression<Func<int>>>();
}
