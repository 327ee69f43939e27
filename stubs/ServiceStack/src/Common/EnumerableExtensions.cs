// Stand-in for ServiceStack, written from this project's callers (MailProcessingService): not
// ServiceStack's own code. ServiceStack.Text has no FirstNonDefault, so it is defined here.
using System.Collections.Generic;

namespace ServiceStack
{
    public static class EnumerableExtensions
    {
        /// <summary>The first item that is not the default value (null for references), else the default.</summary>
        public static T FirstNonDefault<T>(this IEnumerable<T> values)
        {
            if (values == null)
            {
                return default;
            }

            foreach (var value in values)
            {
                if (!EqualityComparer<T>.Default.Equals(value, default))
                {
                    return value;
                }
            }

            return default;
        }
    }
}
