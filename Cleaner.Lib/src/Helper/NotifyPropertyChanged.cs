/*
 * Base class that raises PropertyChanged with a property name read from a lambda such as () =>
 * Name, by walking the lambda's expression tree.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Security.AccessControl;

namespace Cleaner.Lib.Helper
{
    public class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nothing is built when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(Expression<Func<Object>> property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(GetMemberName(property.Body)));
            }
        }

        /// <summary>
        /// For () =&gt; Count on an int property, the body is a Convert node around a member access
        /// on the constant this, which gives "Count". A chained access such as () =&gt; Item.Name
        /// gives "Item.Name", a call gives only the method name, and any other node throws.
        /// </summary>
        private static string GetMemberName(Expression expression)
        {
           switch (expression.NodeType)
              {
                 case ExpressionType.MemberAccess:
                    {
                       var memberExpression = (MemberExpression)expression;
                       var parentName = GetMemberName(memberExpression.Expression);
                       if (string.IsNullOrEmpty(parentName))
                          return memberExpression.Member.Name;
                       else
                          return parentName + '.' + memberExpression.Member.Name;
                    }
                 case ExpressionType.Call:
                    return ((MethodCallExpression)expression).Method.Name;
                 case ExpressionType.Convert:
                    return GetMemberName(((UnaryExpression)expression).Operand);
                 case ExpressionType.Parameter:
                 case ExpressionType.Constant:
                    return string.Empty;
                 default:
                    throw new ArgumentException("The expression is not a member access or method call expression");
              }
        }
    }
}
