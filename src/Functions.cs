using System;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Fendavex.EmailFile
{
    public static class Functions
    {
        /// <summary>
        /// The name of the member in an expression such as <code>o => o.FilePath</code>.
        /// </summary>
        public static string GetMemberName<T, TResult>(Expression<Func<T, TResult>> expression)
        {
            return ((MemberExpression)expression.Body).Member.Name;
        }

        /// <summary>
        /// The name of the property whose setter stands depth frames above this method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCallingPropertyName(int depth)
        {
            string methodName = new StackFrame(depth).GetMethod().Name;
            return methodName.StartsWith("set_", StringComparison.Ordinal) ? methodName.Substring(4) : methodName;
        }
    }
}
