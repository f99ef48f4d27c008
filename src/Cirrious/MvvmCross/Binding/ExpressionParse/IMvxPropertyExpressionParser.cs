/*
 * Turns a property-access lambda into a parsed expression that can print itself. The generic
 * overload takes a typed expression tree, and the other overload takes any lambda.
 */
using System;
using System.Linq.Expressions;

namespace Cirrious.MvvmCross.Binding.ExpressionParse
{
    public interface IMvxParsedExpression
    {
        string Print();
    }

    public interface IMvxPropertyExpressionParser
    {
        IMvxParsedExpression Parse<TObj, TRet>(Expression<Func<TObj, TRet>> propertyPath);
        IMvxParsedExpression Parse(LambdaExpression propertyPath);
    }
}
