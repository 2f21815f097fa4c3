using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Cleaner.Lib.Helper
{
    public static class Reflect<T>
    {
        /// <summary>
        /// The property an expression such as x =&gt; x.Text selects; a boxing conversion around
        /// it is looked through.
        /// </summary>
        public static PropertyInfo GetProperty(Expression<Func<T, object>> expression)
        {
            var body = expression.Body;
            if (body is UnaryExpression unary)
                body = unary.Operand;
            var property = (body as MemberExpression)?.Member as PropertyInfo;
            if (property == null)
                throw new ArgumentException("The expression does not select a property.");
            return property;
        }
    }
}
