/*
 * Generic comparer interface that extends IComparer<T> and restates its Compare(x, y) method.
 */
namespace BraroVan.Document
{
    interface IMyComparer<T> : System.Collections.Generic.IComparer<T>
    {
        int Compare(T x, T y);
    }
}
