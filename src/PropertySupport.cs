using System;
using System.Linq.Expressions;

namespace Agilent.Aria.SQLServerInstallWrapper
{
    /// <summary>
    /// Represents the property support.
    /// </summary>
    public static class PropertySupport
    {
        /// <summary>
        /// ExtractPropertyName
        /// </summary>
        /// <typeparam name="T">T</typeparam>
        /// <param name="propertyExpression">propertyExpression</param>
        /// <returns>the name of the property that the lambda reads</returns>
        public static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            return ((MemberExpression)propertyExpression.Body).Member.Name;
        }
    }
}
