using System.Collections;

namespace BELSARIX.Infrastructure
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Any for the untyped lists INotifyDataErrorInfo.GetErrors returns.
        /// </summary>
        public static bool Any(this IEnumerable source) => source.GetEnumerator().MoveNext();
    }
}
