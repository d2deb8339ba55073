using System;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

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

        /// <summary>
        /// The text encrypted for the current user (DPAPI), as Base64, for keeping in the settings.
        /// </summary>
        public static string Protect(string text)
        {
            return string.IsNullOrEmpty(text) ? text
                : Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// The text that Protect encrypted. A value saved in plain text before is given back as it is.
        /// </summary>
        public static string Unprotect(string text)
        {
            try
            {
                return string.IsNullOrEmpty(text) ? text
                    : Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser));
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException)
            {
                return text;
            }
        }
    }
}
